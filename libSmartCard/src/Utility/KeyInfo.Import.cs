using System.Linq;
using System.Security.Cryptography.X509Certificates;
using libPCSC;

namespace libSmartCard.Utility
{
    public partial class KeyInfo
    {
        /// <summary>
        /// True when the certificate brings its private key and the key fits this slot: an RSA key
        /// of the slot's RSA size for an RSA slot, any other key only where the card takes ECC.
        /// </summary>
        public bool Importable(X509Certificate2 Cert)
        {
            if (Cert == null || !Cert.HasPrivateKey)
                return false;
            if (Cert.GetKeyAlgorithm() == "1.2.840.113549.1.1.1")
                return isRSA && Cert.PublicKey.Key.KeySize == KeysizeinBitsRSA;
            return canECC;
        }

        /// <summary>
        /// The key description record of an RSA key, A0 { 83 01 Id, the file based record }, with
        /// the length of the public exponent in the record's last byte.
        /// </summary>
        public byte[] KeyDRecord(int iLenExp)
        {
            byte[] bRecord = GenericKeyDRecord;
            bRecord[7] = (byte)iLenExp;
            return TLVObject.generateTLVObject(0xA0, new byte[] { 0x83, 0x01, IdByte }.Concat(bRecord).ToArray());
        }
    }
}
