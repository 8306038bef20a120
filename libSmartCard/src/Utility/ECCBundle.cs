/*
 * Carries the raw bytes of an elliptic-curve key pair in public fields, and optionally a
 * certificate and a PKCS#12 file with its password. The two-argument constructor leaves the
 * certificate, the P12 file and the password null, and CertThere then reports false.
 */
using libSmartCard.SmartCards;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace libSmartCard.Utility
{
    public class ECCBundle
    {
        public byte[] bPrivateKey;
        public byte[] bPublicKey;
        public byte[] bCertificate;
        public byte[] P12File;
        public string P12Password;

        public ECCBundle(byte[] bprivate, byte[] bpublic, byte[] cert, byte[] p12, string p12PWD)
        {
            this.bPrivateKey = bprivate;
            this.bPublicKey = bpublic;
            bCertificate = cert;
            P12File = p12;
            P12Password = p12PWD;
        }

        public ECCBundle(byte[] bprivate, byte[] bpublic)
        {
            this.bPrivateKey = bprivate;
            this.bPublicKey = bpublic;            
        }
     
        /// <summary>
        /// True whenever a certificate array was supplied; an empty array still counts as present.
        /// </summary>
        public bool CertThere
        {
            get { return bCertificate != null; }            
        }

        public int KeySizeInBits
        {
            // Counts raw private key bytes times eight, for example 32 bytes gives 256.
            get { return bPrivateKey.Length * 8;}
        }
    }
}
