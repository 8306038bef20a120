using System.Security.Cryptography;
using libInterface;
using libPCSC;
using libSmartCard;
using libSmartCard.Utility;

namespace libPKCS15.classes
{
    /// <summary>
    /// A key or certificate entry of the PKCS#15 configuration. Besides the KeyInfo data it holds
    /// the card's key number (QUANEVIOId), the DF path below the MF, and the card, from which
    /// SubjectKeyHash reads the public key.
    /// </summary>
    public class PKCS15KeyInfo : KeyInfo
    {
        SmartCard myCard;

        public PKCS15KeyInfo(SmartCard card)
            : this(false, card)
        {
        }

        public PKCS15KeyInfo(bool bRecord, SmartCard card)
            : base(bRecord)
        {
            myCard = card;
        }

        public string QUANEVIOId { get; set; }

        /// <summary>
        /// The DF path below 3F00 in which the key files lie, e.g. DF08.
        /// </summary>
        public byte[] ApplicationPathBytes { get; set; }

        /// <summary>
        /// SHA-1 of the DER RSAPublicKey (modulus, exponent) read from the public key file, the
        /// value an X.509 subject key identifier carries. Null when the card holds no readable
        /// RSA public key there.
        /// </summary>
        public byte[] SubjectKeyHash
        {
            get
            {
                if (myCard == null || string.IsNullOrEmpty(PublicKeyFile))
                    return null;
                try
                {
                    myCard.BeginTransaction();
                    if (!myCard.SelectMF().Success)
                        return null;
                    if (ApplicationPathBytes != null && ApplicationPathBytes.Length > 0 &&
                        !myCard.SelectFilePath(ApplicationPathBytes, eFileInfo.fiNone).Success)
                        return null;
                    byte[] bPublic = KeyManager.ReadPublicKeyData(myCard, PublicKeyFile, KeyType, "", PublicKeyRecord ?? "", false);
                    if (bPublic == null || bPublic.Length < 2 || bPublic[0] != 0x7F || bPublic[1] != 0x49)
                        return null;
                    TLVObject pub = new TLVObject(bPublic);
                    if (!pub.hasSubObject(0x81) || !pub.hasSubObject(0x82))
                        return null;
                    byte[] rsaPublicKey = TLVObject.generateTLVObject((byte)0x30, SBConvert.Combine(
                        TLVObject.generateTLVObject((byte)0x02, pub.getSubObject(0x81).Value),
                        TLVObject.generateTLVObject((byte)0x02, pub.getSubObject(0x82).Value)));
                    using (SHA1 sha = SHA1.Create())
                        return sha.ComputeHash(rsaPublicKey);
                }
                catch (System.Exception)
                {
                    return null;
                }
                finally
                {
                    myCard.EndTransaction();
                }
            }
        }
    }
}
