/*
 * Describes one key held on a smart card: the files or records for its private key, public key and
 * certificate, its PIN references, its key sizes and flags saying which parts are present. Callers
 * set the presence flags, and KeyType derives the key's kind from them, while isRSA and
 * OnlyCertificate use the file IDs. Several checks read the Name of Info to decide card-specific
 * behaviour. Hex-string properties such as Id, CertificateFile and PublicKeyRecord have byte views
 * that convert them on each read.
 */
using System;
using static libSmartCard.SmartCards.QUANEVIO;
using static libSmartCard.SmartCards.QUANEVIO.QUANEVIO2;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Linq;
using libSmartCard.SmartCards;

namespace libSmartCard.Utility
{
    public partial class KeyInfo
    {
        #region Public Members
        /// <summary>
        /// These are the strings KeyType returns; DUAL holds the text BOTH, not DUAL.
        /// </summary>
        public static string ECC = "ECC";
        public static string RSA = "RSA";
        public static string DUAL = "BOTH";
        public static string secp256r1 = "secp256r1";
        public static string ID_CERT = "ACOS5_ID";
        /// <summary>
        /// A file ID containing this text makes PrivateKeyFileValid false.
        /// </summary>
        public static string InvalidFileID = "FFFF";
        public byte BundleID;
        #endregion

        #region Private Members
        private string keydFile;
        private string certFile;
        private string certificateRecord;
        private int keysizeinBitsRSA;
        private int keysizeinBitsECC;
        private bool deletable;
        private bool decrypt;
        private bool signature;
        private bool privateFileThere;
        private bool publicFileThere;
        private bool certthere;
        private bool keyfileEmpty;
        private string appName;
        private string name;
        private string id;
        private string pintouse;
        private string privateKeyFile;
        private string privateKeyRecordOffset;
        private string publicKeyFile;
        private string publicKeyRecord;
        private string nullPinString;
        /// <summary>
        /// Card and reset PIN references; the constructor defaults them to 0x00 and 0x01, and they
        /// have setters only.
        /// </summary>
        private byte primaryCardPin;
        private byte primaryResetPin;
        private bool recordOriented;
        private bool certDeletable;
        private string aid;
        private int rank;
        private string displayNameCert;        
        #endregion

        #region Constructors
        /// <summary>
        /// Only the certificate record is set to an empty string. The other string fields, such as
        /// Id and PrivateKeyFile, stay null until assigned, so their byte views need them set
        /// first.
        /// </summary>
        public KeyInfo(bool bRecord = false)
        {
            certificateRecord = "";
            BundleID = 0xFF;
            recordOriented = bRecord;
            primaryCardPin = 0x00; // Default
            primaryResetPin = 0x01; // Default

            keysizeinBitsRSA = 2048;
            keysizeinBitsECC = 256;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Each get builds a new array, here and in the two static records below, so a caller may
        /// change the returned bytes without affecting later reads.
        /// </summary>
        public byte[] KeyDRecordECC
        {
            get { return new byte[8] { 0x85, 0x06, 0x01, 0xFE, 0x10, 0x00, 0x0A, 0x0A }; }
        }

        public static byte[] GenericKeyDRecord
        {
            get { return new byte[8] { 0x04, 0x06, 0x01, 0xC0, 0x10, 0x00, 0x09, 0x0A}; } // File based
        }

        public static byte[] GenericKeyDRecordECC
        {
            get { return new byte[8] { 0x85, 0x06, 0x01, 0xC0, 0x10, 0x00, 0x0A, 0x0A }; } // File based
        }

        /// <summary>
        /// Checks the flags in order. A private file together with a public file or a certificate
        /// gives BOTH. Otherwise a certificate or a public file gives RSA, a private file alone
        /// gives BOTH, and nothing set gives an empty string. For example, a certificate with a
        /// public file but no private file gives RSA.
        /// </summary>
        public string KeyType
        {
            get
            {
                if (this.privateFileThere && this.publicFileThere)
                    return DUAL;
                if (this.privateFileThere && this.certthere)
                    return DUAL;
                if (this.certthere || this.publicFileThere)
                    return RSA;
                if (this.privateFileThere)
                    return DUAL; // Probably
                else
                    return "";
            }
        }
        /// <summary>
        /// False when the Name of Info contains Rescue or Default, otherwise true; String.Contains
        /// matches case-sensitively.
        /// </summary>
        public bool Local
        {
            get
            {
                if (Info.Name.Contains("Rescue") || Info.Name.Contains("Default"))
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// True only for names containing DF05 Default, a narrower match than the Default check in
        /// Local.
        /// </summary>
        public bool SetMSEAlgoID
        {
            get
            {
                // Declared or defined as private 
                // to achieve failure on Set-Command.
                // It is not to be used on the card!
                if (Info.Name.Contains("DF05 Default"))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Converts the whole Id as hex; IdLocal, by contrast, uses only its third and fourth
        /// characters.
        /// </summary>
        public byte IdByte
        {
            get { return Tools.Hex_to_Byte(Id); }
        }
        /// <summary>
        /// Takes the third and fourth characters of Id, so for Id 4A01 it converts 01 to 0x01. An
        /// Id shorter than four characters makes Substring throw.
        /// </summary>
        public byte IdLocal
        {
            get { return Tools.Hex_to_Byte(Id.Substring(2, 2)); }
        }

        /// <summary>
        /// False for a null or empty file ID, or for any ID containing FFFF, such as AFFFF0.
        /// </summary>
        public bool PrivateKeyFileValid
        {
            get { return !(string.IsNullOrEmpty(PrivateKeyFile) || PrivateKeyFile.Contains(InvalidFileID)); }
        }
        public byte[] PublicKeyFileBytes
        {
            get { return Tools.Hex_to_ByteArray(PublicKeyFile); }
        }

        public string KeyDFile
        {
            get { return keydFile; }
            set { keydFile = value; }
        }
        public string CertificateFile
        {
            get { return certFile; }
            set { certFile = value; }
        }

        public byte[] CertificateFileBytes
        {
            get { return Tools.Hex_to_ByteArray(certFile); }
        }

        // record based
        public string CertificateRecord
        {
            get { return certificateRecord; }
            set { certificateRecord = value; }
        }
        public byte CertificateRecordByte
        {
            get { return Tools.Hex_to_Byte(certificateRecord); }
        }

        public bool CertDeletable
        {
            get { return certDeletable; }
            set { certDeletable = value; }
        }

        #region Record oriented QUANEVIO 3
        public bool RecordOriented
        {
            get { return recordOriented; }
            set { recordOriented = value; }
        }
        #endregion

        #region QUANEVIO 4
        public string Aid
        {
            get { return aid; }
            set { aid = value; }
        }
        #endregion

        public bool KeyfileEmpty
        {
            get { return keyfileEmpty; }
            set { keyfileEmpty = value; }
        }

        /// <summary>
        /// Certthere, PublicFileThere and PrivateFileThere have no getters; their values are read
        /// only by KeyType.
        /// </summary>
        public bool Certthere
        {
            set { certthere = value; }
        }

        public bool PublicFileThere
        {
            set { publicFileThere = value; }
        }
        public bool PrivateFileThere
        {
            set { privateFileThere = value; }
        }
        public bool Signature
        {
            set { signature = value; }
        }
        public bool Decrypt
        {
            set { decrypt = value; }
        }
        public bool Deletable
        {
            set { deletable = value; }
        }

        public string PintoUse
        {
            get { return pintouse; }
            set { pintouse = value; }
        }
        public string Application
        {
            set { appName = value; }
        }
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        public string PrivateKeyFile
        {
            get { return privateKeyFile; }
            set { privateKeyFile = value; }
        }
        public string PublicKeyFile
        {
            get { return publicKeyFile; }
            set { publicKeyFile = value; }
        }

        public string PublicKeyRecord
        {
            get { return publicKeyRecord; }
            set { publicKeyRecord = value; }
        }
        public byte PublicKeyRecordByte
        {
            get { return Tools.Hex_to_Byte(publicKeyRecord); }
        }

        public string NullPinString
        {
            set { nullPinString = value; }
        }
        public string PrivateKeyRecordOffset
        {
            get { return privateKeyRecordOffset; }
            set { privateKeyRecordOffset = value; }
        }

        public byte PrimaryCardPin
        {
            set { primaryCardPin = value; }
        }

        public byte PrimaryResetPin
        {
            set { primaryResetPin = value; }
        }

        /// <summary>
        /// Any value other than 384 or 521 is stored as 256, so an unsupported size such as 512
        /// silently becomes 256.
        /// </summary>
        public int KeysizeinBitsECC
        {
            get { return keysizeinBitsECC; }
            set
            {
                if (value == 384)
                    keysizeinBitsECC = 384;
                else if (value == 521)
                    keysizeinBitsECC = 521;
                else
                    keysizeinBitsECC = 256;
            }
        }

        /// <summary>
        /// Any value other than 3072 or 4096 is stored as 2048; for example, 1024 becomes 2048.
        /// </summary>
        public int KeysizeinBitsRSA
        {
            get { return keysizeinBitsRSA; }
            set
            {
                if (value == 3072)
                    keysizeinBitsRSA = 3072;
                else if (value == 4096)
                    keysizeinBitsRSA = 4096;
                else
                    keysizeinBitsRSA = 2048;
            }
        }

        public string DisplayNameCert
        {
            set { displayNameCert = value; }
        }

        /// <summary>
        /// True only when isRSA holds and KeyfileEmpty was set true.
        /// </summary>
        public bool OnlyCertificate
        {
            get { return isRSA && KeyfileEmpty; }
        }
        public bool canECC
        {
            // ECC is allowed for SetCOS Default, NetKey Basic or a QUANEVIO 3 card.
            get { return Info.Name.Contains("SetCOS Default") || Info.Name.Contains("NetKey Basic") || Cos == QUANEVIO_Version.Version_3; ; }
        }
        /// <summary>
        /// Based on file IDs, not on the presence flags. A valid private key file or any non-empty
        /// public key file makes it true, so a key with only a certificate file is not RSA here.
        /// </summary>
        public bool isRSA
        {
            get { return PrivateKeyFileValid || !string.IsNullOrEmpty(PublicKeyFile); }
        }
        /// <summary>
        /// Set by callers and read through CertCache.Rank.
        /// </summary>
        public int Rank
        {
            get { return rank; }
            set { rank = value; }
        }
        #endregion
    }

}
