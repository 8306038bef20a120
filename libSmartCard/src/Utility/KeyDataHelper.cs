using ASN1_Tools;
using libPCSC;
using libSmartCard.SmartCards;
using System;
using System.Linq;
using System.Numerics;
using System.Security.Cryptography;

namespace libSmartCard.Utility
{
    /// <summary>
    /// Holds the card it works on and the BCrypt key blob magic numbers.
    /// </summary>
    public class KeyManager
    {
        SmartCard MyCard;
        static pcscLogging MyLogger;

        public KeyManager(SmartCard card)
        {
            MyCard = card;
        }

        /// <summary>
        /// Each value is four ASCII bytes read little-endian, for example ECS1 gives 0x31534345;
        /// the last byte selects curve size and public or private.
        /// </summary>
        internal enum KeyBlobMagicNumber
        {
            BCRYPT_ECDH_PUBLIC_P256_MAGIC = 0x314B4345, //'ECK1'
            BCRYPT_ECDH_PRIVATE_P256_MAGIC = 0x324B4345, //'ECK2'
            BCRYPT_ECDH_PUBLIC_P384_MAGIC = 0x334B4345,  //'ECK3'
            BCRYPT_ECDH_PRIVATE_P384_MAGIC = 0x344B4345, //'ECK4'
            BCRYPT_ECDH_PUBLIC_P521_MAGIC = 0x354B4345,  //'ECK5'
            BCRYPT_ECDH_PRIVATE_P521_MAGIC = 0x364B4345, //'ECK6'
            BCRYPT_ECDSA_PUBLIC_P256_MAGIC = 0x31534345, //'ECS1'
            BCRYPT_ECDSA_PRIVATE_P256_MAGIC = 0x32534345,//'ECS2'
            BCRYPT_ECDSA_PUBLIC_P384_MAGIC = 0x33534345, //'ECS3'
            BCRYPT_ECDSA_PRIVATE_P384_MAGIC = 0x34534345,//'ECS4'
            BCRYPT_ECDSA_PUBLIC_P521_MAGIC = 0x35534345, //'ECS5'
            BCRYPT_ECDSA_PRIVATE_P521_MAGIC = 0x36534345,//'ECS6'
        }
    }

    /// <summary>
    /// Raw RSA key components as byte arrays, exported for writing to a card.
    /// </summary>
    public struct RSAKeyData
    {
        public byte[] M;
        public byte[] P;
        public byte[] Q;
        public byte[] DP;
        public byte[] DQ;
        public byte[] InvQ;
        public byte[] PubExponent;
        public int KeySizeInBits;

        /// <summary>
        /// Builds 7F49 with a modulus element followed by the exponent element, behind a five-byte
        /// header of the tag and the body length.
        /// </summary>
        public byte[]? PublicTLV
        {
            get
            {
                byte[] publicExp = PubExponent;
                // Each element is its tag (81 modulus, 82 exponent) and its length; from 0x80 bytes
                // on the length takes the 82 form, so a 2048-bit modulus of 256 bytes gives
                // 81 82 01 00.
                byte[] ExpTL = new byte[4] { (byte)0x82, (byte)0x82, (byte)(publicExp.Length >> 8), (byte)publicExp.Length };
                if (publicExp.Length < 0x80)
                {
                    ExpTL = new byte[2] { (byte)0x82, (byte)publicExp.Length };
                }

                byte[] ModTL = new byte[4] { (byte)0x81, (byte)0x82, (byte)(M.Length >> 8), (byte)M.Length };
                if (M.Length < 0x80)
                {
                    ModTL = new byte[2] { (byte)0x81, (byte)M.Length };
                }
                // Build Public TLV 7F49 L (81 L N) (82 L E)
                byte[] TLV_E = new byte[5 + ExpTL.Length + ModTL.Length + publicExp.Length + M.Length];
                int pos = 5;
                Buffer.BlockCopy(ModTL, 0, TLV_E, pos, ModTL.Length); pos += ModTL.Length;
                Buffer.BlockCopy(M, 0, TLV_E, pos, M.Length); pos += M.Length;
                Buffer.BlockCopy(ExpTL, 0, TLV_E, pos, ExpTL.Length); pos += ExpTL.Length;
                Buffer.BlockCopy(publicExp, 0, TLV_E, pos, publicExp.Length);
                TLV_E[0] = 0x7F; TLV_E[1] = 0x49;
                // Bytes 2 to 4 hold the body length in the 82 form, high byte first, so a body
                // over 255 bytes keeps its length.
                TLV_E[2] = 0x82; TLV_E[4] = (byte)(TLV_E.Length - 5);
                TLV_E[3] = (byte)((TLV_E.Length - 5) >> 8);

                return TLV_E;
            }
        }
        /// <summary>
        /// Variant that puts only the modulus in 7F49 and gives no length after the tag.
        /// </summary>
        public byte[]? PublicTLVTCOS4
        {
            get
            {
                byte[] publicExp = PubExponent;

                byte[] ModTL = new byte[4] { (byte)0x81, (byte)0x82, (byte)(M.Length >> 8), (byte)M.Length };
                if (M.Length < 0x80)
                {
                    ModTL = new byte[2] { (byte)0x81, (byte)M.Length };
                }
                // Build Public TLV E5 L -> 7F49 L (81 L E) (82 L N)
                byte[] TLV_E = new byte[2 + ModTL.Length + M.Length];
                int pos = 2;
                Buffer.BlockCopy(ModTL, 0, TLV_E, pos, ModTL.Length); pos += ModTL.Length;
                Buffer.BlockCopy(M, 0, TLV_E, pos, M.Length);
                TLV_E[0] = 0x7F; TLV_E[1] = 0x49;

                return TLV_E;
            }
        }
    }

    public struct ECCKeyData
    {
        public byte[] PrivateKey;
        public byte[] PublicKey;
        public ECCurve Curve;
        public int KeySizeInBits;
        public string CurveOIDHex;

        /// <summary>
        /// Builds a 7F49 block of 80 L curve OID then 81 L public point, after a seven-byte header.
        /// </summary>
        public byte[]? PublicTLV
        {
            get
            {
                // PublicKey is taken as one prefix byte then X and Y, so for a 65-byte P-256 point
                // X and Y are each 32 bytes; publicX and publicY are never used after this.
                var publicX = PublicKey.Skip(1).Take(PublicKey.Length / 2).ToArray();
                var publicY = PublicKey.Skip(1 + PublicKey.Length / 2).Take(PublicKey.Length / 2).ToArray();

                // The OID arrives as hex text, so its byte length is half the string length.
                byte[] Curve_TL = new byte[2] { 0x80, (byte)(CurveOIDHex.Length / 2) };
                byte[] Curve_Value = Tools.Hex_to_ByteArray(CurveOIDHex);
                byte[] Pub_TL = new byte[2] { 0x81, (byte)PublicKey.Length };

                int totalLength = 7 + Curve_TL.Length + Curve_Value.Length + Pub_TL.Length + PublicKey.Length;
                byte[] tlvblock = new byte[totalLength];
                // E5L7F49L | 80 L CURVEOID | 81 L Publickey
                int pos = 7;
                Buffer.BlockCopy(Curve_TL, 0, tlvblock, pos, Curve_TL.Length);
                pos += Curve_TL.Length;
                Buffer.BlockCopy(Curve_Value, 0, tlvblock, pos, Curve_Value.Length);
                pos += Curve_Value.Length;
                Buffer.BlockCopy(Pub_TL, 0, tlvblock, pos, Pub_TL.Length);
                pos += Pub_TL.Length;
                Buffer.BlockCopy(PublicKey, 0, tlvblock, pos, PublicKey.Length);
                // Total Length
                pos = 5;
                int totalLengthwithoutE5 = totalLength - pos;
                // Byte 0 is never set and stays zero.
                tlvblock[1] = (byte)(totalLengthwithoutE5 + 2);
                tlvblock[2] = 2; tlvblock[3] = (byte)(totalLengthwithoutE5 - 1);

                return tlvblock;
            }
        }
    }
}
