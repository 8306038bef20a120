/*
 * Moves RSA and elliptic-curve key pairs and certificates from host-side sources onto the smart
 * card held in myCard, and reads public keys back off the card. Key material comes from an
 * X509Certificate2 (RSA through its XML export, EC through a PKCS#8 export), from a PKCS#12 file
 * split into temporary files by an external OpenSSL process, or from keys generated in process. It
 * is carried in RSAKeyData, ECCKeyData or ECCBundle. The write paths select the KeyInfo's
 * application by AID, write the certificate, private-key and public-key files or records, and then
 * add or update the key's entry in the KeyD file, found by searching for tag 83 with the key ID.
 * Card work is bracketed by BeginTransaction/EndTransaction, and each card command acts on the
 * file chosen by the SelectFilebyID call before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Formats.Asn1;
using System.Text;
using System.IO;
using System.Diagnostics;

using libSmartCard.Utility;
using libSmartCard.Types;
using libSmartCard;
using libSmartCard.UI;
using libPCSC;
using libASN1std;

namespace libInterface
{
    /// <summary>
    /// Instance methods act on the card passed to the constructor. The static methods either take
    /// the card as a parameter or need no card at all.
    /// </summary>
    public class KeyManager
    {
        /// <summary>
        /// Only stores both values. No card command is sent until a method is called.
        /// </summary>
        public KeyManager(libSmartCard.SmartCard Card, Languages l)
        {
            myCard = Card;
            myLanguage = l;
        }

        private void test(string[] args)
        {

        }

        /// <summary>
        /// The card every instance method talks to. Each call selects applications and files on it,
        /// so every method leaves the card's current file changed for the next caller.
        /// </summary>
        private SmartCard myCard;
        private Languages myLanguage;
        public Languages MyLanguage { get => myLanguage; set => myLanguage = value; }   //Switch between English and German.

        /// <summary>
        /// Returns a default ECCKeyData, with keySizeInBits 0, when the certificate has no private
        /// key or the key cannot be exported. writeKeyData tests exactly that field to stop. On
        /// success, privateKey is the raw scalar and publicKey is the certificate's whole
        /// SubjectPublicKeyInfo DER. The curve is chosen from the certificate's key algorithm
        /// parameters by DetectECCCurve(string).
        /// </summary>
        public static ECCKeyData getSecretfromCertificateECC(X509Certificate2 Cert, string password)
        {
            if (!Cert.HasPrivateKey) 
                return default(ECCKeyData);
            // net48 reads no ECDH private key from a certificate, so an ECDH-only certificate
            // counts as unreadable below.
            AsymmetricAlgorithm ECCKey = Cert.GetECDsaPrivateKey();
            // The SubjectPublicKeyInfo is the certificate's own: the fifth SEQUENCE of the TBS
            // part (after signature, issuer, validity and subject).
            byte[] publicKey = new TLVObject(Cert.RawData).getSubObjects()[0].getSubObjects(0x30)[4].TLV;

            // Stays null when the export below throws; the check after the try turns that into the
            // empty result.
            byte[] keyData = null;           
            // A key can refuse plaintext PKCS#8 export (net48 has no encrypted export to fall
            // back on); the exception is swallowed and the key counts as unreadable.
            try
            {
                // A null key from GetECDsaPrivateKey also ends in the catch, because dereferencing
                // it throws. So does any key object that is not ECDsaCng, because the cast throws.
                keyData = ((ECDsaCng)ECCKey).Key.Export(CngKeyBlobFormat.Pkcs8PrivateBlob);
            }
            catch (Exception)
            {

            }

            // Null here covers every failure of the export, so callers see one empty result for
            // all of them.
            if (keyData == null)
                return default(ECCKeyData);

            // The PKCS#8 PrivateKeyInfo holds the EC key in its OCTET STRING.
            var pkInfo = new TLVObject(keyData).getSubObject(0x04).Value;
            // keySizeInBits comes from the algorithm object, for example 256 for a P-256 or
            // brainpoolP256r1 key. Callers treat 0 as "no key".
            ECCKeyData eccExport = new ECCKeyData { 
                privateKey = DecodePrivateKey(pkInfo),
                publicKey = publicKey,
                keySizeInBits = ECCKey.KeySize
            };
            // GetKeyAlgorithmParametersString returns the parameters as a hex string. Any string
            // that DetectECCCurve does not recognise gives nistP256.
            eccExport.curve = DetectECCCurve(Cert.GetKeyAlgorithmParametersString());
            return eccExport;
        }

        /// <summary>
        /// Reads the EC private key SEQUENCE. It steps over the version INTEGER and returns the
        /// OCTET STRING that follows, leaving any later optional fields unread. DER that does not
        /// fit this shape makes AsnReader throw.
        /// </summary>
        private static byte[] DecodePrivateKey(byte[] encodedPrivateKey)
        {
            var reader = new AsnReader(encodedPrivateKey, AsnEncodingRules.DER);
            // ReadSequence returns a reader positioned inside the SEQUENCE, so the following reads
            // walk its fields in order.
            reader = reader.ReadSequence();
            // The version is read only to move past it; its value is not checked.
            reader.ReadInteger();
            byte[] privateKey = reader.ReadOctetString();
            return privateKey;
        }

        internal enum KeyBlobMagicNumber
        {
            BCRYPT_ECDH_PUBLIC_P256_MAGIC = 0x314B4345,
            BCRYPT_ECDH_PRIVATE_P256_MAGIC = 0x324B4345,
            BCRYPT_ECDH_PUBLIC_P384_MAGIC = 0x334B4345,
            BCRYPT_ECDH_PRIVATE_P384_MAGIC = 0x344B4345,
            BCRYPT_ECDH_PUBLIC_P521_MAGIC = 0x354B4345,
            BCRYPT_ECDH_PRIVATE_P521_MAGIC = 0x364B4345,
            BCRYPT_ECDSA_PUBLIC_P256_MAGIC = 0x31534345,
            BCRYPT_ECDSA_PRIVATE_P256_MAGIC = 0x32534345,
            BCRYPT_ECDSA_PUBLIC_P384_MAGIC = 0x33534345,
            BCRYPT_ECDSA_PRIVATE_P384_MAGIC = 0x34534345,
            BCRYPT_ECDSA_PUBLIC_P521_MAGIC = 0x35534345,
            BCRYPT_ECDSA_PRIVATE_P521_MAGIC = 0x36534345
        }

        /// <summary>
        /// Holds the RSA components as big-endian byte arrays, filled by getSecretfromPrivateKey
        /// from the key's XML export: m is the modulus, p and q are the primes, dP/dQ are the CRT
        /// exponents, and invQ is the CRT coefficient. The card-writing methods store the private
        /// parts in the order q, p, invQ, dQ, dP, exponent.
        /// </summary>
        public struct RSAKeyData
        {
            public byte[] m;
            public byte[] p;
            public byte[] q;
            public byte[] dP;
            public byte[] dQ;
            public byte[] invQ;
            public byte[] pubExponent;
            /// <summary>
            /// Copied from AsymmetricAlgorithm.KeySize, for example 2048.
            /// </summary>
            public int keySizeInBits;
            /// <summary>
            /// Builds 7F49 { 81 modulus, 82 exponent }, the form updateKeys writes into a
            /// transparent public-key file. For example, exponent 01 00 01 becomes 82 03 01 00 01
            /// inside the template.
            /// </summary>
            public byte[] PublicTLV
            {
                get
                {
                    var tlvM = TLVObject.generateTLVObject(0x81, m);
                    var tlvE = TLVObject.generateTLVObject(0x82, pubExponent);
                    return TLVObject.generateTLVObject(0x7f49, SBConvert.Combine(tlvM, tlvE));
                }
            }
            /// <summary>
            /// Builds SEQUENCE { 02 modulus, 02 exponent }, modulus first. This is the same layout
            /// getQUANEVIO4PublicFromPublicKey produces; writeKeysStructuredFileNEW stores it in
            /// the public-key record.
            /// </summary>
            public byte[] PublicTLVTCOS4
            {
                get
                {
                    var tlvM = TLVObject.generateTLVObject(0x02, m);    // QUANEVIO 4 expects INTEGER tags (02) here, not 81
                    var tlvE = TLVObject.generateTLVObject(0x02, pubExponent);
                    return TLVObject.generateTLVObject(0x30, SBConvert.Combine(tlvM, tlvE));
                }
            }
        }

        /// <summary>
        /// privateKey is the raw scalar. publicKey is either the certificate's whole
        /// SubjectPublicKeyInfo or, after decodePublicKey, the bare point bytes. The default value,
        /// with keySizeInBits 0, stands for "no key".
        /// </summary>
        public struct ECCKeyData
        {
            public byte[] privateKey;
            public byte[] publicKey;
            public ECCurve curve;
            public int keySizeInBits;
            public byte[] PublicTLV
            {
                get
                {
                    List<byte> bPublicKey = new List<byte>();
                    bPublicKey.AddRange(publicKey.Reverse());
                    bPublicKey.AddRange(publicKey.Reverse());
                    return TLVObject.generateTLVObject(0x7F49, bPublicKey.ToArray());
                }
            }
        }
        /// <summary>
        /// Goes through the certificate's PrivateKey property. A missing private key, or one that
        /// cannot be exported with its private parameters, surfaces as an exception from
        /// getSecretfromPrivateKey; importP12 catches it.
        /// </summary>
        public static RSAKeyData getSecretfromCertificate(X509Certificate2 Cert)
        {
            return getSecretfromPrivateKey(Cert.PrivateKey);
        }

        /// <summary>
        /// Round-trips the key through its XML form and base64-decodes each element into the
        /// matching field. Every element must be present: for a missing one, tags.Item(0) is null
        /// and the InnerText access throws.
        /// </summary>
        public static RSAKeyData getSecretfromPrivateKey(AsymmetricAlgorithm PrivateKey)
        {
            var rsaKey = PrivateKey;
            RSAKeyData rsaExport = new RSAKeyData();
            XmlNodeList tags;
            XmlDocument documentKey = new XmlDocument();
            // Passing true asks for the private parameters, so a public-only key fails here.
            documentKey.LoadXml(rsaKey.ToXmlString(true));
            tags = documentKey.GetElementsByTagName("Modulus");
            rsaExport.keySizeInBits = rsaKey.KeySize;
            rsaExport.m = Convert.FromBase64String(tags.Item(0).InnerText);
            tags = documentKey.GetElementsByTagName("Exponent");
            rsaExport.pubExponent = Convert.FromBase64String(tags.Item(0).InnerText);
            tags = documentKey.GetElementsByTagName("P");
            rsaExport.p = Convert.FromBase64String(tags.Item(0).InnerText);
            tags = documentKey.GetElementsByTagName("Q");
            rsaExport.q = Convert.FromBase64String(tags.Item(0).InnerText);
            tags = documentKey.GetElementsByTagName("DP");
            rsaExport.dP = Convert.FromBase64String(tags.Item(0).InnerText);
            tags = documentKey.GetElementsByTagName("DQ");
            rsaExport.dQ = Convert.FromBase64String(tags.Item(0).InnerText);
            tags = documentKey.GetElementsByTagName("InverseQ");
            rsaExport.invQ = Convert.FromBase64String(tags.Item(0).InnerText);
            return rsaExport;
        }

        /// <summary>
        /// Extracts an EC key pair and certificate from a PKCS#12 file. It runs the OpenSSL command
        /// line through OpenSSLManager and reads back the temporary files it writes. An empty file
        /// name or password opens a dialog first. Null is returned whenever a step fails or throws,
        /// and the password environment variable is cleared on both paths.
        /// </summary>
        public static ECCBundle LoadP12ECC(string fileName, string p12password)
        {
            try
            {
                ECCBundle eccBundle = null;

                // If the dialog is cancelled, fileName stays empty, so the OpenSSL commands below
                // run on an empty path.
                if (fileName == "")
                {
                    OpenFileDialog OpenP12 = new OpenFileDialog();
                    OpenP12.Multiselect = false;
                    OpenP12.Title = "Zertifikat auswählen";
                    OpenP12.Filter = "Zertifikatsfiles|*.p12|Zertifikatsfiles|*.pfx|Alle Dateien|*.*";
                    if (OpenP12.ShowDialog() == DialogResult.OK)
                    {
                        fileName = OpenP12.FileName;
                    }
                }
                // If this dialog is cancelled, the password stays empty and the commands below
                // take the "pass:" source.
                if (p12password == "")
                {
                    PasswordEnter MyPWEnter = new PasswordEnter("Geben Sie ihr PKCS#12 Passwort ein:");
                    if (MyPWEnter.ShowDialog() == DialogResult.OK)
                    {
                        p12password = MyPWEnter.MyPasswordAsString;
                    }
                }

                // The password reaches OpenSSL through an environment variable referenced as
                // env:P12_IMPORT_PASSWORD, so it does not appear on the command line. An empty
                // password is passed as "pass:" with nothing after it.
                Environment.SetEnvironmentVariable("P12_IMPORT_PASSWORD", p12password);
                string passSource = string.IsNullOrEmpty(p12password) ? "pass:" : "env:P12_IMPORT_PASSWORD";
                // command1 writes the private key to PEM without encryption (-nodes). command2
                // converts that PEM to DER. command3 extracts the certificate to PEM and command4
                // converts it to DER. command5 derives the public key from the PEM key. command2,
                // command4 and command5 read files written by earlier commands, so the order below
                // matters.
                string command1 = "pkcs12 -in \"" + fileName + "\" -nocerts -nodes -out \"" + OpenSSLManager.TempPath + "privateKey.pem\" -passin " + passSource + " -passout " + passSource;
                string command2 = "ec -inform PEM -in \"" + OpenSSLManager.TempPath + "privateKey.pem\" -outform DER -out \"" + OpenSSLManager.TempPath + "private.key\" -passin " + passSource;
                string command3 = "pkcs12 -in \"" + fileName + "\" -nokeys -out \"" + OpenSSLManager.TempPath + "publicCert.pem\" -passin " + passSource;
                string command4 = "x509 -in \"" + OpenSSLManager.TempPath + "publicCert.pem\" -inform PEM -out \"" + OpenSSLManager.TempPath + "publicCert.crt\" -outform DER";
                // The public key goes to a file of its own, as the binary DER would not survive a
                // trip through stdout's text.
                string command5 = "ec -in \"" + OpenSSLManager.TempPath + "privateKey.pem\" -pubout -outform DER -out \"" + OpenSSLManager.TempPath + "publicKey.der\"";

                // An empty OpenSSLPath lets the user pick the executable before checkSSL tests it.
                if (OpenSSLManager.OpenSSLPath == "")
                {
                    OpenSSLManager.SelectOpenSSLEXE();
                }

                if (OpenSSLManager.checkSSL(OpenSSLManager.openSSLPath))
                {
                    OpenSSLManager.startSSL("version");
                    // Each step counts as successful only with exit code 0. For the certificate
                    // steps, the output file must also exist, because OpenSSL can return 0 without
                    // producing it.
                    if (OpenSSLManager.startSSL(command1) == 0)
                    {
                        if (OpenSSLManager.startSSL(command2) == 0)
                        {
                            if (OpenSSLManager.startSSL(command3) == 0
                                && File.Exists(OpenSSLManager.TempPath + "publicCert.pem")
                                )
                            {
                                // The public-key file from command5 is produced here even when the
                                // private key already carries the public key, so both branches
                                // below have their input.
                                if (OpenSSLManager.startSSL(command4) == 0
                                    && File.Exists(OpenSSLManager.TempPath + "publicCert.crt")
                                    && OpenSSLManager.startSSL(command5) == 0)
                                {
                                    // publicKey.der is read back only when the private key carries
                                    // no [1] public key.
                                    byte[] priKey = File.ReadAllBytes(OpenSSLManager.TempPath + "private.key");
                                    //ecc_privKey structure https://datatracker.ietf.org/doc/html/rfc5915
                                    TLVObject tlvPrivateKey = new TLVObject(priKey);
                                    // The OCTET STRING (tag 04) of the EC private key holds the
                                    // raw private scalar, which is what the card receives.
                                    byte[] rawPrivateKeyValue = tlvPrivateKey.getSubObject(0x04).Value;

                                    byte[] rawPublicKeyValue;
                                    // The [1] element (tag A1) holds the public key as a BIT
                                    // STRING whose first value byte is the unused-bits count; the
                                    // copy loop drops that byte. Example: a 66-byte value 00 04 X
                                    // Y gives the 65-byte uncompressed point 04 X Y.
                                    if (tlvPrivateKey.getSubObject(0xA1) != null)
                                    {
                                        byte[] ecc_pubKey = tlvPrivateKey.getSubObject(0xA1).getSubObject(0x03).Value;
                                        rawPublicKeyValue = new byte[(ecc_pubKey).Length - 1];
                                        for (int i = 0; i < rawPublicKeyValue.Length; i++) //rawPublicKeyValue[0] differs
                                        {
                                            rawPublicKeyValue[i] = ecc_pubKey[i + 1];
                                        }
                                    } else
                                    {
                                        byte[] ecc_publikKey_only = File.ReadAllBytes(OpenSSLManager.TempPath + "publicKey.der");
                                        TLVObject tlvPublicKey = new TLVObject(ecc_publikKey_only);
                                        // The SubjectPublicKeyInfo's BIT STRING without its
                                        // unused-bits byte: the same point as above.
                                        rawPublicKeyValue = tlvPublicKey.getSubObject(0x03).Value.Skip(1).ToArray(); 
                                       
                                    }
                                    // The certificate is the DER file from command4. The bundle is
                                    // also handed the whole PKCS#12 file bytes and the password.
                                    byte[] certificate = File.ReadAllBytes(OpenSSLManager.TempPath + "publicCert.crt");
                                    byte[] p12File = System.IO.File.ReadAllBytes(fileName);
                                    eccBundle = new ECCBundle(rawPrivateKeyValue, rawPublicKeyValue, certificate, p12File, p12password);
                                }
                            }
                            else
                            {
                                OpenSSLManager.Log("Fehler beim Laden des Zertifikats.");
                            }
                        }
                    }
                    else
                    {
                        OpenSSLManager.Log("Fehler beim extrahieren der Schlüssel aus dem PKCS#12");
                    }
                }

                // Cleanup runs whether or not a bundle was built. File.Delete does nothing for a
                // file that does not exist, so a step that stopped early does not break cleanup.
                Environment.SetEnvironmentVariable("P12_IMPORT_PASSWORD", null);
                File.Delete(OpenSSLManager.TempPath + "privateKey.pem");
                File.Delete(OpenSSLManager.TempPath + "publicKey.der");
                File.Delete(OpenSSLManager.TempPath + "private.key");
                File.Delete(OpenSSLManager.TempPath + "publicCert.pem");
                File.Delete(OpenSSLManager.TempPath + "publicCert.crt");

                // Still null here if any step above failed, without distinguishing which one.
                return eccBundle;
            }
            catch (Exception)
            {
                // On an exception, the variable is cleared, the temporary files listed here are
                // removed, and null is returned below.
                Environment.SetEnvironmentVariable("P12_IMPORT_PASSWORD", null);
                File.Delete(OpenSSLManager.TempPath + "privateKey.pem");
                File.Delete(OpenSSLManager.TempPath + "private.key");
                File.Delete(OpenSSLManager.TempPath + "publicCert.pem");
                File.Delete(OpenSSLManager.TempPath + "publicCert.crt");
            }
            return null;
        }
        
        /// <summary>
        /// Writes an EC key pair into the KeyInfo's application in one transaction. The order is:
        /// the certificate, if the bundle has one, zero-padded to 2048 bytes; then the public key;
        /// then the private key; then the KeyD record, except on IsSignatureCard2 and
        /// IsSignatureCard3 cards. It returns false at the first failing step. bOID is handed to
        /// the card as the curve identifier; when it is null, it is derived from the public key or
        /// defaulted by curve name.
        /// </summary>
        public bool importECC(KeyInfo myKeyInfo, ECCBundle pKeyData, ECCurve ECCAlgo, byte[] bOID = null, bool bV3 = false)
        {
            bool blnRet = false;
            if (pKeyData == null)
                return blnRet;

            // Lookup order for the curve identifier: first getCurveIDTCOSPublicKey on the bundle's
            // public key, whose exceptions are swallowed. Then a fallback by FriendlyName:
            // nistP256 maps to secp256r1, and any other curve maps to brainpoolP256r1.
            if (bOID == null)
            {
                try
                {
                    bOID = getCurveIDTCOSPublicKey(pKeyData.bPublicKey, myKeyInfo);   //ReadPublicKeyData, because FCI is not correct for ECC-Keys (F0 FF Bytes)
                }
                catch (Exception)
                {

                }

                if (bOID == null)
                {
                    if (ECCAlgo.Oid.FriendlyName == "nistP256")
                        bOID = libSmartCard.Utility.ECParams.secp256r1.OID;
                    else
                        bOID = libSmartCard.Utility.ECParams.brainpoolP256r1.OID;
                }
            }
            // The transaction starts after the curve lookup, so the early return for a null bundle
            // never leaves a transaction open.
            myCard.BeginTransaction();
            if (myCard.SelectApplicationbyAppID(myKeyInfo.Aid).Success) 
            {
                // write Certificate
                if (pKeyData.CertThere)
                {
                    // Each failure path ends the transaction before returning false, leaving later
                    // steps unattempted.
                    if (!myCard.SelectFilebyID(myKeyInfo.CertificateFileBytes).Success)
                    {
                        myCard.EndTransaction();
                        return false;
                    }
                    // The certificate is copied into a zero-filled 2048-byte buffer, and the whole
                    // buffer is written. A certificate longer than 2048 bytes makes CopyTo throw
                    // ArgumentException.
                    byte[] CertBinary = new byte[2048];
                    pKeyData.bCertificate.CopyTo(CertBinary, 0);
                    if (!myCard.writeBinaryFile(CertBinary).Success)
                    {
                        myCard.EndTransaction();
                        return false;
                    }                    
                }

                // write Public-Key Data
                if (!myCard.SelectFilebyID(myKeyInfo.PublicKeyFileBytes).Success)
                {
                    myCard.EndTransaction();
                    return false;
                }

                // The curve is told by its OID value: ECCurve's Equals compares its Oid objects by
                // reference, so two nistP256 curves never compare equal.
                ECParams curveParams = ECCAlgo.Oid.Value == ECCurve.NamedCurves.nistP256.Oid.Value ? libSmartCard.Utility.ECParams.secp256r1 : libSmartCard.Utility.ECParams.brainpoolP256r1;
                // The public key goes first; the private key is imported only if that succeeded.
                // curveParams is chosen from the curve OID value, independently of the bOID passed
                // to the card.
                blnRet = myCard.ImportPublicKeyData(bOID, pKeyData.bPublicKey, curveParams, myKeyInfo.PublicKeyRecord).Success;
                if (blnRet)
                {
                    // write Private-Key Data
                    blnRet = myCard.ImportKeyData(myKeyInfo.IdByte, bOID, pKeyData.bPrivateKey, curveParams, myKeyInfo.PrivateKeyRecordOffset).Success;
                }
                // update key information in DF.Key
                if (blnRet && !myCard.IsSignatureCard2 && !myCard.IsSignatureCard3)
                {
                    if (setKeyDRecordECC(myKeyInfo, ECCAlgo))
                        blnRet = true;
                    else
                        blnRet = false;
                }
            }
            // Reached both on success and after a failed select of the application, which leaves
            // blnRet false.
            myCard.EndTransaction();
            return blnRet;
        }

        /// <summary>
        /// Writes only the certificate, zero-padded to 2048 bytes, into the KeyInfo's certificate
        /// file. Unlike importECC, it begins no transaction. It returns false for a null
        /// certificate or when any select or write fails.
        /// </summary>
        public bool importCertificateECC(KeyInfo myKeyInfo, X509Certificate2 pCertData)
        {
            if (pCertData == null)
                return false;
            // write Certificate
            
            if (myCard.SelectApplicationbyAppID(myKeyInfo.Aid).Success)
            {
                if (myCard.SelectFilebyID(myKeyInfo.CertificateFileBytes).Success)
                {
                    byte[] CertBinary = new byte[2048];
                    pCertData.RawData.CopyTo(CertBinary, 0);
                    if (myCard.writeBinaryFile(CertBinary).Success)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// For a deletable certificate slot, it creates a new file sized to the certificate and
        /// falls back to writing into the existing file. For other slots, it writes in place: as a
        /// record when RecordOriented, otherwise into the transparent file. It returns true only
        /// when one of these writes succeeds.
        /// </summary>
        private bool writeCertificate(KeyInfo k, X509Certificate2 myP12)
        {
            bool blnRet = false;
            if (k.CertDeletable)
            {
                // The new certificate file is sized to the exact DER length. Its ACL set depends
                // on the card's major version: 2 gets QUANEVIO2_ALL, otherwise QUANEVIO3_ALL.
                FCP fcpCertificate = myCard.createBinaryFCP((short)myP12.RawData.Length, (ushort)SBConvert.HexStringToInt(k.CertificateFile), 0, LifeCycleStatus.Activated, InternalFileType.EFKeyDF, false, false,
                    myCard.getMajorVersion() == 2 ? ACL.QUANEVIO2_ALL : ACL.QUANEVIO3_ALL);
                // The FCP built above goes to the new-file write. If that write fails, writing
                // into the existing file is tried as a second attempt.
                CardResponse crWrite = CertificateManager.writeCertificateToNewFile(myP12, myCard, k.Aid, k.CertificateFile, fcpCertificate);
                if (crWrite.Success)
                {
                    myLogger.Log("Writing Certificate successful.", LogLevel.Information);
                    blnRet = true;
                }
                else
                {
                    myLogger.Log("Writing Certificate to new file failed. Trying existing file...", LogLevel.Error);
                    crWrite = CertificateManager.writeCertificateToExistingFile(myP12, myCard, k.Aid, k.CertificateFile);
                    if (crWrite.Success)
                    {
                        myLogger.Log("Writing Certificate successful.", LogLevel.Information);
                        blnRet = true;
                    }
                    else
                    {
                        blnRet = false;
                    }
                }
            }
            else
            {
                CardResponse crWrite;
                // CertificateRecord is used only for record-oriented slots; transparent slots
                // ignore it.
                if (k.RecordOriented)
                    crWrite = CertificateManager.writeCertificateToExistingRecord(myP12, myCard, k.Aid, k.CertificateFile, k.CertificateRecord);
                else
                    crWrite = CertificateManager.writeCertificateToExistingFile(myP12, myCard, k.Aid, k.CertificateFile);
                if (crWrite.Success)
                {
                    myLogger.Log("Writing Certificate successful.", LogLevel.Information);
                    blnRet = true;
                }
                else
                {
                    myLogger.Log("Wrinting Certificate failed.", LogLevel.Error);
                }
            }
            return blnRet;
        }

        /// <summary>
        /// Chooses the key path from the KeyInfo. RSA keys go to existing records or to newly
        /// created files. EC keys go to records; to importECC on signature cards, with a fixed or
        /// certificate-derived curve identifier; or to transparent files. A failed RSA write and a
        /// failed transparent EC write both delete the certificate that writeCertificate just
        /// stored.
        /// </summary>
        private bool writeKeyData(KeyInfo k, X509Certificate2 myP12, string password)
        {
            bool blnRet = false;
            CardResponse crWrite;
            if (k.isRSA)
            {
                // Throws if the certificate's private key cannot be exported; importP12 catches
                // that.
                RSAKeyData rsaKey = getSecretfromCertificate(myP12);
                if (k.RecordOriented)
                    crWrite = writeKeysStructuredFile(k, rsaKey, default(ECCKeyData), myP12.PublicKey);
                else
                    crWrite = writeKeysNewFile(k, rsaKey);
                if (crWrite.Success)
                {
                    myLogger.Log("Writing Keys successful.", LogLevel.Information);
                    blnRet = true;
                }
                else
                {
                    myLogger.Log("Writing Keys failed.", LogLevel.Error);
                    deleteCertificate(k);
                }
            }
            else
            {
                ECCKeyData eccKey = getSecretfromCertificateECC(myP12, password);
                // keySizeInBits 0 is the empty result of getSecretfromCertificateECC: either no
                // private key or none that could be exported.
                if (eccKey.keySizeInBits == 0)
                    return false;
                // Only non-QUANEVIO4 cards get the SubjectPublicKeyInfo stripped down to the bare
                // point. QUANEVIO4 keeps the full SPKI DER.
                if (!myCard.IsQUANEVIO4Card)
                    eccKey.publicKey = decodePublicKey(eccKey.publicKey, k, eccKey.curve);
                // The bundle is built from the key pair alone; the certificate is already on the
                // card from writeCertificate.
                ECCBundle eccBundle = new ECCBundle(eccKey.privateKey, eccKey.publicKey);
                if (k.RecordOriented)
                {
                    // The record-oriented path keeps the certificate when the key write fails; it
                    // only skips the success log.
                    crWrite = writeKeysStructuredFile(k, default(RSAKeyData), eccKey, null);
                    if (crWrite.Success)
                    {
                        myLogger.Log("Writing Keys successful.", LogLevel.Information);
                        blnRet = true;
                    }
                }
                else if (myCard.IsSignatureCard2)
                {
                    // IsSignatureCard2 cards get a fixed curve identifier instead of one read from
                    // the key data or the certificate.
                    if (importECC(k, eccBundle, eccKey.curve, SBConvert.HexStringToByte("04007F00070101020201"), false))
                        blnRet = true;
                }
                else if (myCard.IsSignatureCard3)
                {
                    // IsSignatureCard3 cards take the curve identifier from the certificate's key
                    // algorithm parameters, converted from hex.
                    if (importECC(k, eccBundle, eccKey.curve, HelperClass.HexStringToByte(myP12.GetKeyAlgorithmParametersString()), true))
                        blnRet = true;
                }
                else
                {
                    // All other cards get the private scalar and public key written into
                    // transparent files by writeKeysStructuredFileECC.
                    crWrite = writeKeysStructuredFileECC(k, eccKey);
                    if (!crWrite.Success)
                    {
                        myLogger.Log("Writing Keys failed.", LogLevel.Error);
                        deleteCertificate(k);
                        blnRet = false;
                    }
                    else
                    {
                        blnRet = true;
                    }
                }
            }
            return blnRet;
        }

        /// <summary>
        /// Entry point for importing a certificate together with its key. It checks
        /// KeyInfo.Importable, writes the certificate, and then writes the key data, all inside one
        /// card transaction that the finally block always ends. Any exception is logged and
        /// reported as false.
        /// </summary>
        public bool importP12(KeyInfo k, X509Certificate2 myP12, string password)
        {
            if (k == null || myP12 == null)
            {
                myLogger.Log("KeyInfo/myP12 to import is NULL", LogLevel.Warning);
                return false;
            }
            bool blnRet = false;
            try
            {
                myCard.BeginTransaction();
                // Version 3.4 only changes the log message; both branches continue in the same
                // way.
                if (myCard.getMajorVersion() == 3 && myCard.getMinorVersion() == 4)
                    myLogger.Log("QUANEVIO Signature Card detected.", LogLevel.Notice);
                else
                    myLogger.Log("Compatible QUANEVIO Card detected.", LogLevel.Information);
                myLogger.Log("Starting import.", LogLevel.Information);
                // A KeyInfo that rejects this certificate makes the import return false without
                // writing anything.
                if (k.Importable(myP12))
                {
                    blnRet = writeCertificate(k, myP12);
                    if (blnRet)
                        blnRet = writeKeyData(k, myP12, password);
                }
            }
            catch (Exception ex)
            {
                myLogger.Log("Exception while importing P12: " + ex.Message, LogLevel.Error);
                blnRet = false;
            }
            finally
            {
                // Runs on success, on failure and after an exception, so the transaction begun
                // above is always ended.
                myCard.EndTransaction();
            }
            return blnRet;
        }

        public static byte[] GenerateKeyPair(int length)
        {
            CspParameters cspParams = new CspParameters(1);
            cspParams.KeyContainerName = "KeyContainer";
            cspParams.Flags = CspProviderFlags.UseMachineKeyStore;
            cspParams.ProviderName = "Microsoft Strong Cryptographic Provider";
            RSA RSAalg = new RSACryptoServiceProvider(cspParams);
            string PrivKey = RSAalg.ToXmlString(true);
            string PublicKey = RSAalg.ToXmlString(false);
            KeyInfo genInfo = new KeyInfo(false);
            return null;
        }

        /// <summary>
        /// Generates an RSA key on the host, with KeySize or, when that is 0, the KeyInfo's
        /// KeysizeinBitsRSA. It writes the key into existing records through
        /// writeKeysStructuredFileNEW when the KeyInfo is record oriented, and otherwise into
        /// freshly created files through writeKeysNewFile. No certificate is written.
        /// </summary>
        public bool GenerateAndInsertRSA(KeyInfo kTarget, int KeySize = 0)
        {
            KeyManager myKeyManager = new KeyManager(myCard, myLanguage);

                // A size the provider does not support makes this constructor throw
                // CryptographicException, which this method does not catch.
                RSACryptoServiceProvider rsaGen = new RSACryptoServiceProvider(KeySize == 0 ? kTarget.KeysizeinBitsRSA : KeySize);
                RSAKeyData RSAKey = getSecretfromPrivateKey(rsaGen);
            bool retVal = false;
            // write Keys
            CardResponse writeKeyResponse = kTarget.RecordOriented ? writeKeysStructuredFileNEW(kTarget, RSAKey) : writeKeysNewFile(kTarget, RSAKey);
            // Only the write result is reported; the generated key exists nowhere else after this
            // method returns.
            if (writeKeyResponse.Success)
                {
                    myLogger.Log("Writing Keys successful." , LogLevel.Information);
                    retVal = true;
                }
                else
                {
                    myLogger.Log("Writing Keys failed." , LogLevel.Error);
                }
            return retVal;
        }

        /// <summary>
        /// skip the first 8 bytes, append 0x04 and reverse the byte order
        /// </summary>
        private byte[] MakeQUANEVIOKeyFormat(byte[]rawBytes)
        {
            // Example: input bytes b0..b9 keep b8 b9, get 04 appended, and after reversal give 04
            // b9 b8. The result is always one byte longer than the input minus its first eight
            // bytes.
            byte[] tlv = rawBytes;

            List<byte> bListMacOS = new List<byte>();
            bListMacOS.AddRange(tlv.Skip(8));   //Skip first 8 Bytes - 00 is prepended; rawHexbytes[8] to rawHexbytes.Length
            bListMacOS.Add(0x04);
            
            tlv = bListMacOS.ToArray();
            Array.Reverse(tlv);

            return tlv;
        }
        /// <summary>
        /// Identifies a curve from public-key data that carries explicit curve parameters,
        /// comparing them through EqualCurve with the secp256r1 and brainpoolP256r1 sets. Data that
        /// lacks one of the tags, or matches neither set, returns nistP256.
        /// </summary>
        public static ECCurve DetectECCCurve(byte[] bKeyData)
        {
            var curve = ECCurve.NamedCurves.nistP256;
            var tlvPRTagPublic = new TLVObject(bKeyData);
            if (tlvPRTagPublic == null)
                return curve;
            // Tags 81–85 and 87 are the curve parameters: prime, a, b, G, order and cofactor. The
            // parameter at tag 86 is not part of the comparison.
            if (tlvPRTagPublic.hasSubObject(0x81) && tlvPRTagPublic.hasSubObject(0x82) && tlvPRTagPublic.hasSubObject(0x83) && tlvPRTagPublic.hasSubObject(0x84) && tlvPRTagPublic.hasSubObject(0x85) && tlvPRTagPublic.hasSubObject(0x87))
            {
                // Only the value bytes are compared, so differences in the TLV length encoding do
                // not matter.
                var subPrime = tlvPRTagPublic.getSubObject(0x81).Value;
                var subA = tlvPRTagPublic.getSubObject(0x82).Value;
                var subB = tlvPRTagPublic.getSubObject(0x83).Value;
                var subG = tlvPRTagPublic.getSubObject(0x84).Value;
                var subOrder = tlvPRTagPublic.getSubObject(0x85).Value;
                var subCof = tlvPRTagPublic.getSubObject(0x87).Value;
                // look for known parameter set
                if (ECParams.secp256r1.EqualCurve(subPrime, subA, subB, subG, subOrder, subCof))
                    return ECCurve.NamedCurves.nistP256;
                // brainpoolP256r1 is checked only after secp256r1 fails to match.
                if (ECParams.brainpoolP256r1.EqualCurve(subPrime, subA, subB, subG, subOrder, subCof))
                    return ECCurve.NamedCurves.brainpoolP256r1;
            }
            return curve;
        }

        /// <summary>
        /// Compares the lowercased hex parameter string with six fixed hex strings named after
        /// curves. Two of them map to nistP256 and the other four to the brainpool curve of the
        /// matching name. Only exact matches count; any other string, including one with extra
        /// bytes, gives nistP256.
        /// </summary>
        public static ECCurve DetectECCCurve(string ParameterString)
        {
            // Lowercasing both sides makes the match case-insensitive. A null string throws here.
            ParameterString = ParameterString.ToLower();
            var Prime256v1 = "06082A8648CE3D030107".ToLower();
            var NistP256 = "060904007F000701010401".ToLower();
            var BrainPoolP256r1 = "06092b2403030208010107".ToLower();
            var BrainPoolP320r1 = "06092B2403030208010109".ToLower();
            var BrainPoolP384r1 = "06092B240303020801010B".ToLower();
            var BrainPoolP512r1 = "06092B240303020801010D".ToLower();
            
            if (ParameterString == Prime256v1)
                return ECCurve.NamedCurves.nistP256;
            if (ParameterString == NistP256)
                return ECCurve.NamedCurves.nistP256;
            if (ParameterString == BrainPoolP256r1)
                return ECCurve.NamedCurves.brainpoolP256r1;
            if (ParameterString == BrainPoolP320r1)
                return ECCurve.NamedCurves.brainpoolP320r1;
            if (ParameterString == BrainPoolP384r1)
                return ECCurve.NamedCurves.brainpoolP384r1;
            if (ParameterString == BrainPoolP512r1)
                return ECCurve.NamedCurves.brainpoolP512r1;
            return ECCurve.NamedCurves.nistP256;
        }
        /// <summary>
        /// Creates an EC key on the host for the given curve and builds a SubjectPublicKeyInfo from
        /// its point. decodePublicKey reduces that to the bare point, and scalar and point go to
        /// importECC. The curve identifier handed to the card is the curve's encoded OID without
        /// its first two bytes, the tag and the length. Any exception, from generation or from the
        /// card, yields false.
        /// </summary>
        public bool GenerateAndInsertECC(KeyInfo kTarget, ECCurve ECCAlgo)
        {
            try
            {
                var ecdsa = ECDsa.Create();
                ecdsa.KeySize = 256;
                ecdsa.GenerateKey(ECCAlgo);
                // net48 exports the private scalar and the point, not their DER forms. The card takes
                // the raw scalar, as importECC gets it from a PKCS#12 or a certificate; the
                // SubjectPublicKeyInfo is built from the point.
                ECParameters ecp = ecdsa.ExportParameters(true);
                byte[] PrivateKey = ecp.D;

                // Layout: SEQUENCE { SEQUENCE { algorithm OID, curve OID }, BIT STRING 00 04 X Y
                // }. Here 00 is the unused-bits count and 04 marks an uncompressed point. For a
                // 256-bit curve, X and Y are 32 bytes each, so the BIT STRING value is 66 bytes.
                byte[] PublicKey = TLVObject.generateTLVObject(0x30, SBConvert.Combine(TLVObject.generateTLVObject(0x30, SBConvert.Combine(CryptoConfig.EncodeOID("1.2.840.10045.2.1"), CryptoConfig.EncodeOID(ECCAlgo.Oid.Value))), TLVObject.generateTLVObject(0x03, SBConvert.Combine(new byte[] { 0x00, 0x04 }, ecp.Q.X, ecp.Q.Y))));
                // This strips the outer SEQUENCE and the BIT STRING's leading 00, leaving 04 X Y:
                // 65 bytes for a 256-bit curve.
                PublicKey = decodePublicKey(PublicKey, kTarget, ECCAlgo);

                ECCBundle myKeyPair = new ECCBundle(PrivateKey, PublicKey);
                // Example: an OID encoding 06 09 followed by nine content bytes passes only the
                // nine content bytes, as Skip(2) drops tag and length.
                return importECC(kTarget, myKeyPair, ECCAlgo, CryptoConfig.EncodeOID(ECCAlgo.Oid.Value).Skip(2).ToArray());

            }
            catch (Exception)
            {
                return false;
            }
        }
        
        /// <summary>
        /// Takes a SubjectPublicKeyInfo and returns the value of its second child, the BIT STRING,
        /// without a leading 00 unused-bits byte when one is present. Example: value 00 04 X Y
        /// gives 04 X Y, while a value already starting with 04 is returned whole. Data with fewer
        /// than two children makes the index throw.
        /// </summary>
        private byte[] decodePublicKey(byte[] bKeyData, KeyInfo kInfo, ECCurve ECCAlgo)
        {
            List<byte> bSubkeyData = new List<byte>();
            TLVObject tlvEncode = new TLVObject(bKeyData);
            var subObjects = tlvEncode.getSubObjects();
            if (subObjects[1].Value[0] == 0x00)
            {
                bSubkeyData.AddRange(subObjects[1].Value.Skip(0x01).ToArray());
            }
            else
            {
                bSubkeyData.AddRange(subObjects[1].Value.ToArray());
            }

            return bSubkeyData.ToArray();
        }

        

        /// <summary>
        /// Deletes the public-key, private-key and certificate files, in that order, and returns a
        /// German status text for display. A failed delete still counts as done when the file can
        /// no longer be selected. Only a file that is still selectable stops the method with an
        /// error text.
        /// </summary>
        public string deleteComplete(KeyInfo k)
        {
            if(k == null)
                return "Kein Schlüsselbund ausgewählt!";
            myCard.BeginTransaction();
            // A failed application select ends the transaction at once, before any file is
            // touched.
            if (!myCard.SelectApplicationbyAppID(k.Aid).Success)
            {
                myCard.EndTransaction();
                return "Konnte die Applikation " + k.Aid + " nicht selektieren!";
            }
            if (!myCard.deleteFile(k.PublicKeyFile).Success)
            {
                if (myCard.SelectFilebyID(k.PublicKeyFile).Success)
                {
                    myCard.EndTransaction();
                    return "Konnte das KeyFile " + k.PublicKeyFile + " nicht löschen!";
                }
            }
            if (!myCard.deleteFile(k.PrivateKeyFile).Success)
            {
                if (myCard.SelectFilebyID(k.PrivateKeyFile).Success)
                {
                    myCard.EndTransaction();
                    return "Konnte das KeyFile " + k.PrivateKeyFile + " nicht löschen!";
                }
            }
            // The certificate goes last, so a failure here leaves the key files already deleted.
            if (!myCard.deleteFile(k.CertificateFile).Success)
            {
                if (myCard.SelectFilebyID(k.CertificateFile).Success)
                {
                    myCard.EndTransaction();
                    return "Konnte das Zertifikatsfile " + k.CertificateFile + " nicht löschen!";
                }
            }
            myCard.EndTransaction();
            return "Schlüsselbund erfolgreich gelöscht !";
        }

        /// <summary>
        /// Applies the same delete-then-check rule as deleteComplete, to the certificate file
        /// alone. writeKeyData calls it to undo a certificate after a failed key write, and ignores
        /// the text it returns.
        /// </summary>
        public string deleteCertificate(KeyInfo k)
        {
            myCard.BeginTransaction();
            if (k == null)
            {
                myCard.EndTransaction();
                return "Kein Schlüsselbund ausgewählt!";
            }
            if (!myCard.SelectApplicationbyAppID(k.Aid).Success)
            {
                myCard.EndTransaction();
                return "Konnte die Applikation " + k.Aid + " nicht selektieren!";
            }
            if (!myCard.deleteFile(k.CertificateFile).Success)
            {
                if (myCard.SelectFilebyID(k.CertificateFile).Success)
                {
                    myCard.EndTransaction();
                    return "Konnte das Zertifikatsfile " + k.CertificateFile + " nicht löschen!";
                }
            }
            myCard.EndTransaction();
            return "Zertifikat erfolgreich gelöscht !";
        }

        /// <summary>
        /// Removes the key's KeyD entry first, then either overwrites its records or deletes its
        /// files. For record-oriented keys, the public record and the six private records from
        /// PrivateKeyRecordOffset are overwritten with a single zero byte. Six is the number of
        /// records the RSA writers fill.
        /// </summary>
        public static string deleteKeys(SmartCard myCard, KeyInfo k)
        {
            if (k == null)
                return "Kein Schlüsselbund ausgewählt!";
            byte[] bUpdateInvalidArray = new byte[1];
            // Example: an offset of "3" gets records 3 to 8 overwritten, one record per
            // updateRecord call. A non-numeric offset throws here, before the transaction starts.
            int curRecNr = Convert.ToInt32(k.PrivateKeyRecordOffset);
            myCard.BeginTransaction();
            // delete Keydata        
            deleteKeyDRecord(myCard, k);
            if (!myCard.SelectApplicationbyAppID(k.Aid).Success)
            {
                myCard.EndTransaction();
                return "Konnte die Applikation " + k.Aid + " nicht selektieren!";
            }

            // All seven record updates must succeed; any failure falls through to the generic
            // error text.
            if (k.RecordOriented)
            {
                if(myCard.SelectFilebyID(k.PublicKeyFile).Success)
                {
                    if (myCard.updateRecordIntNr(k.PublicKeyRecord, bUpdateInvalidArray).Success)
                    {
                        if (myCard.SelectFilebyID(k.PrivateKeyFile).Success)
                        {
                            if (myCard.updateRecord(curRecNr++, bUpdateInvalidArray).Success)
                            {
                                if (myCard.updateRecord(curRecNr++, bUpdateInvalidArray).Success)
                                {
                                    if (myCard.updateRecord(curRecNr++, bUpdateInvalidArray).Success)
                                    {
                                        if (myCard.updateRecord(curRecNr++, bUpdateInvalidArray).Success)
                                        {
                                            if (myCard.updateRecord(curRecNr++, bUpdateInvalidArray).Success)
                                            {
                                                if (myCard.updateRecord(curRecNr++, bUpdateInvalidArray).Success)
                                                {
                                                    myCard.EndTransaction();
                                                    return "Schlüsseldateien erfolgreich gelöscht !";
                                                }
                                                    
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                myCard.EndTransaction();
                return "Fehler beim Löschen der Schlüssel !";
            }
            else
            {
                // Transparent key files are deleted outright. When that fails, emptyFile is still
                // sent on every card, but only IsSignatureCard2 cards then return success, without
                // going on to the private-key file.
                if (!myCard.deleteFile(k.PublicKeyFile).Success)
                {
                    // Workarround for signature-cards
                    if (myCard.emptyFile(k.PublicKeyFile).Success && myCard.IsSignatureCard2)
                    {
                        myCard.EndTransaction();
                        return "Schlüsseldateien erfolgreich gelöscht !";
                    }
                    else
                    {
                        // As for the private key below: a file that is already gone counts as
                        // deleted.
                        if (myCard.SelectFilebyID(k.PublicKeyFile).Success)
                        {
                            myCard.EndTransaction();
                            return "Konnte das KeyFile " + k.PublicKeyFile + " nicht löschen!";
                        }
                    }

                }
                // The private-key file gets the same rule: it counts as deleted once it can no
                // longer be selected.
                if (!myCard.deleteFile(k.PrivateKeyFile).Success)
                {
                    if (myCard.SelectFilebyID(k.PrivateKeyFile).Success)
                    {
                        myCard.EndTransaction();
                        return "Konnte das KeyFile " + k.PrivateKeyFile + " nicht löschen!";
                    }

                }
                myCard.EndTransaction();
                return "Schlüsseldateien erfolgreich gelöscht !";
            }

        }

        /// <summary>
        /// Instance wrapper that passes this manager's card to the static deleteKeys.
        /// </summary>
        public string deleteKeys(KeyInfo k)
        {
            return deleteKeys(myCard, k);
        }

        /// <summary>
        /// Finds the key's KeyD entry by searching for tag 83 with the one-byte key ID and
        /// overwrites it with A0 03 83 01 FE. setKeyDRecord later looks for that marker to reuse
        /// the record. Returns false when the file select, the search or the match fails.
        /// </summary>
        private static bool deleteKeyDRecord(SmartCard myCard, KeyInfo k)
        {
            myCard.BeginTransaction();
            if (!myCard.SelectFilebyID(k.KeyDFile).Success)
            {
                myCard.EndTransaction();
                return false;
            }
            // Only the first byte of the hex Id is used. For example, Id "02" searches for 83 01
            // 02.
            byte bID = SBConvert.HexStringToByte(k.Id)[0];
            byte[] bSearchArray = {0x83, 1, bID};
            CardResponse crSearch;
            // The search runs in the KeyD file just selected. It does not select the application
            // first, unlike setKeyDRecordECC.
            crSearch = myCard.searchRecord(bSearchArray);
            if (!crSearch.Success)
            {
                myCard.EndTransaction();
                return false;
            }
            // A null Response means no record matched. Otherwise its first byte is the record
            // number to overwrite.
            if (crSearch.Response != null)
            {
                bool blnRet = myCard.updateRecord(crSearch.Response[0], new byte[] { 0xa0, 0x03, 0x83, 0x01, 0xFE }).Success;
                myCard.EndTransaction();
                return blnRet;
            }
            myCard.EndTransaction();
            return false;
        }

        /// <summary>
        /// Writes the RSA KeyD entry built by KeyInfo.KeyDRecord. It overwrites the record that
        /// already holds this key ID; failing that, it reuses the first record carrying the marker
        /// written by deleteKeyDRecord; failing that, it appends a new record. The search and the
        /// write both act on the KeyD file selected first.
        /// </summary>
        private bool setKeyDRecord(KeyInfo k, int iLenExp, int KeySizeinBits)
        {
            myCard.BeginTransaction();
            if (!myCard.SelectFilebyID(k.KeyDFile).Success)
            {
                myCard.EndTransaction();
                return false;
            }
            byte bID = SBConvert.HexStringToByte(k.Id)[0];
            // Every caller passes Math.Max(exponent length, 8) as iLenExp, so it is at least 8
            // even for the common 3-byte exponent 01 00 01.
            byte[] bKeyRecord = k.KeyDRecord(iLenExp);
            byte[] bSearchArray = { 0x83, 1, bID };
            CardResponse crSearch;
            crSearch = myCard.searchRecord(bSearchArray);
            if (!crSearch.Success)
            {
                myCard.EndTransaction();
                return false;
            }
            // No entry holds this ID yet, so a free record is looked for before the file grows.
            if (crSearch.Response == null)
            {
                // search invalid records
                bSearchArray = new byte[] { 0xa0, 0x03, 0x83, 0x01, 0xFE };
                crSearch = myCard.searchRecord(bSearchArray);
                // Reuse needs status 9000 and at least one response byte. Otherwise the record is
                // appended, so free slots are filled before the file grows.
                if (crSearch.Success && (crSearch.SW & 0xFFFF) == 0x9000 && crSearch.Response.Length>=1 )
                {
                    bool blnRet = myCard.updateRecord(crSearch.Response[0], bKeyRecord).Success;
                    myCard.EndTransaction();
                    return blnRet;
                }
                // no empty "holes" - add record
                bool blnAppended = myCard.appendRecord(bKeyRecord).Success;
                myCard.EndTransaction();
                return blnAppended;
            }
            // An existing entry for this ID is overwritten in place, so a re-import never adds a
            // second entry.
            bool blnUpdated = myCard.updateRecord(crSearch.Response[0], bKeyRecord).Success;
            myCard.EndTransaction();
            return blnUpdated;
        }
        /// <summary>
        /// Writes the EC KeyD entry from KeyInfo.KeyDRecordECC, after setting bytes 12 and 13 for
        /// the curve. It updates the record that already holds this key ID or appends a new one.
        /// Unlike setKeyDRecord, it does not reuse records carrying the invalid marker, and it
        /// selects the application itself first.
        /// </summary>
        public bool setKeyDRecordECC(KeyInfo k, ECCurve ECCAlgo)
        {
            // access applictation
            myCard.BeginTransaction();
            if (!myCard.SelectApplicationbyAppID(k.Aid).Success)
            {
                myCard.EndTransaction();
                return false;
            }
            if (!myCard.SelectFilebyID(k.KeyDFile).Success)
            {
                myCard.EndTransaction();
                return false;
            }
            // IdByte is used directly here, where the RSA path parses the first byte of the hex
            // Id.
            byte bID = k.IdByte;
            byte[] bKeyRecord = k.KeyDRecordECC;
            // brainpoolP256r1 differs from nistP256 only by setting byte 13 to 04. Other curves
            // keep the bytes as KeyDRecordECC returns them.
            if (ECCAlgo.Equals(ECCurve.NamedCurves.nistP256))
            {
                bKeyRecord[12] = 0x00; // (DP)
            }
            else if (ECCAlgo.Equals(ECCurve.NamedCurves.brainpoolP256r1))
            {
                bKeyRecord[12] = 0x00; // (DP)
                bKeyRecord[13] = 0x04; // (Flags)
            }

            byte[] bSearchArray = { 0x83, 1, bID };
            CardResponse crSearch;
            crSearch = myCard.searchRecord(bSearchArray);
            if (!crSearch.Success)
            {
                myCard.EndTransaction();
                return false;
            }
            // Without a matching entry, the record is appended even if marked records are free.
            if (crSearch.Response == null)
            {
                // no empty "holes" - add record
                bool blnAppended = myCard.appendRecord(bKeyRecord).Success;
                myCard.EndTransaction();
                return blnAppended;
            }
            bool blnUpdated = myCard.updateRecord(crSearch.Response[0], bKeyRecord).Success;
            myCard.EndTransaction();
            return blnUpdated;
        }
        /// <param name="r">Key-Data</param>
        /// <param name="bPublicTransparent">True: schreibe Public-Key in transparente Datei. False: schreibe in strukturierte Datei</param>
        public CardResponse updateKeys(KeyInfo k, RSAKeyData r, bool bPublicTransparent)
        {
            // Appends the six private-key records (q, p, invQ, dQ, dP, then the exponent after
            // LeftPad to 8) to the existing private-key file and activates it. Then it writes the
            // public key, either as a 7F49 blob into a transparent file or as modulus and exponent
            // records. The nested ifs stop at the first failure, and crRet carries that step's
            // response out.
            myCard.BeginTransaction();
            CardResponse crRet;
            if ((crRet = myCard.SelectApplicationbyAppID(k.Aid)).Success)
            {
                if ((crRet = myCard.SelectFilebyID(k.PublicKeyFile)).Success)
                {
                    if ((crRet = myCard.SelectFilebyID(k.PrivateKeyFile)).Success)
                    {
                        if ((crRet = myCard.SelectFilebyID(k.PrivateKeyFile)).Success)
                        {
                            if ((crRet = myCard.appendRecord(r.q)).Success)
                            {
                                if ((crRet = myCard.appendRecord(r.p)).Success)
                                {
                                    if ((crRet = myCard.appendRecord(r.invQ)).Success)
                                    {
                                        if ((crRet = myCard.appendRecord(r.dQ)).Success)
                                        {
                                            if ((crRet = myCard.appendRecord(r.dP)).Success)
                                            {
                                                if ((crRet = myCard.appendRecord(HelperClass.LeftPad(r.pubExponent, 8, 0))).Success)
                                                {
                                                    if ((crRet = myCard.activateFile()).Success)
                                                    {
                                                        if ((crRet = myCard.SelectFilebyID(k.PublicKeyFile)).Success)
                                                        {
                                                            if (bPublicTransparent)
                                                                crRet = myCard.writeBinaryFile(r.PublicTLV);
                                                            else
                                                            {
                                                                if ((crRet = myCard.appendRecord(r.m)).Success)
                                                                    crRet = myCard.appendRecord(r.pubExponent);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Every branch of the nested ifs ends here, so the transaction is closed whatever step
            // failed.
            myCard.EndTransaction();
            return crRet;
        }
        /// <summary>
        /// Replaces the key's files. It deletes the existing public-key and private-key files and
        /// writes the KeyD entry. It then creates a record file for the private key, fills it with
        /// q, p, invQ, dQ, dP and the padded exponent, and activates it. Finally it does the same
        /// for the public key with modulus and padded exponent. The first failing step ends the
        /// transaction, and its response is returned.
        /// </summary>
        private CardResponse writeKeysNewFile(KeyInfo k, RSAKeyData r)
        {
            // A null KeyInfo returns a failure response before any card command is sent.
            if (k == null)
                return new CardResponse(0, 0, null, "Invalid parameters!", "writeCertificateToNewFile");
            myCard.BeginTransaction();
            CardResponse crRet;
            // access application
            if (!(crRet = myCard.SelectApplicationbyAppID(k.Aid)).Success)
            {
                myCard.EndTransaction();
                return crRet;
            }
            // Delete PublicKey
            if ((crRet = myCard.SelectFilebyID(k.PublicKeyFile)).Success)
            {
                if (!(crRet = myCard.deleteFile()).Success)
                {
                    myCard.EndTransaction();
                    return crRet;
                }
            }
            // Delete PrivateKey
            if ((crRet = myCard.SelectFilebyID(k.PrivateKeyFile)).Success)
            {
                if (!(crRet = myCard.deleteFile()).Success)
                {
                    myCard.EndTransaction();
                    return crRet; 
                }
            }
            // create KeyD Records
            if (!setKeyDRecord(k, Math.Max(r.pubExponent.Length, 8), r.keySizeInBits))
            {
                var crResponse = new CardResponse(0, 0, null, "Konnte KeyD-Record nicht anlegen !", "writeKeys");
                    myCard.EndTransaction();
                return crResponse;
            }
                // create Private-Key File
            FCP fcpPrivateKeys = myCard.createRecordFCP(1552, (ushort)SBConvert.HexStringToInt(k.PrivateKeyFile), 128, 6, 0, FileDescriptor.StructuredVariableLength,
            LifeCycleStatus.Initialisation, InternalFileType.EFKeyDF, true, false, new ACL(0x84, 1, 0xE4, 0x90, 0));
            if (!(crRet=myCard.createFile(fcpPrivateKeys)).Success)
            {
                myCard.EndTransaction();
                return crRet;
            }
            // write Private-Key File
            if (!(crRet=myCard.SelectFilebyID(k.PrivateKeyFile)).Success)
            {
                myCard.EndTransaction();
                return crRet;
            }
            // q, p, invQ, dQ, dP, exponent is the same record order used by updateKeys,
            // writeKeysStructuredFile and writeKeysStructuredFileNEW. deleteKeys clears six
            // records starting from the same offset.
            if (!(crRet = myCard.appendRecord(r.q)).Success)
            {
                myCard.EndTransaction();
                return crRet;
            }
            if (!(crRet = myCard.appendRecord(r.p)).Success)
            {
                myCard.EndTransaction();
                return crRet;
            }
            if (!(crRet = myCard.appendRecord(r.invQ)).Success)
            {
                myCard.EndTransaction();
                return crRet;
            }
            if (!(crRet = myCard.appendRecord(r.dQ)).Success)
            {
                myCard.EndTransaction();
                return crRet;
            }
            if (!(crRet = myCard.appendRecord(r.dP)).Success)
            {
                myCard.EndTransaction();
                return crRet;
            }
            if (!(crRet = myCard.appendRecord(HelperClass.LeftPad(r.pubExponent, 8, 0))).Success)
            {
                myCard.EndTransaction();
                return crRet;

            }
            if (!(crRet = myCard.activateFile()).Success)
            {
                myCard.EndTransaction();
                return crRet;
            }
            // create Public-Key File
            FCP fcpPublicKey = myCard.createRecordFCP(528, (ushort)SBConvert.HexStringToInt(k.PublicKeyFile), 0x0102, 6, 0, FileDescriptor.StructuredVariableLength, LifeCycleStatus.Initialisation, InternalFileType.EFKeyDF, false, false,
                new ACL(0x84, 1, 0xB2, 0x84, 1, 0xB3, 0x84, 1, 0xE4, 0x90, 0));
            if (!(crRet = myCard.createFile(fcpPublicKey)).Success)
            {
                myCard.EndTransaction();
                return crRet;
            }
            // write Public-Key File
            if (!(crRet = myCard.SelectFilebyID(k.PublicKeyFile)).Success)
            {
                myCard.EndTransaction();
                return crRet;
            }
            if (!(crRet = myCard.appendRecord(r.m)).Success)
            {
                myCard.EndTransaction();
                return crRet;
            }
            if (!(crRet = myCard.appendRecord(HelperClass.LeftPad(r.pubExponent, 8, 0))).Success)
            {
                myCard.EndTransaction();
                return crRet;
            }
            // activateFile's response becomes the method's result after the transaction is ended.
            crRet = myCard.activateFile();
            myCard.EndTransaction();
            return crRet;
        }


        /// <summary>
        /// A null key or encoded value gives null. Otherwise the DER of the encoded key value goes
        /// to the byte overload.
        /// </summary>
        public static byte[] getQUANEVIOPublicFromPublicKey(PublicKey KeyPublic)
        {
            if (KeyPublic != null && KeyPublic.EncodedKeyValue != null)
                return getQUANEVIOPublicFromPublicKey(KeyPublic.EncodedKeyValue.RawData);
            return null;
        }
        /// <summary>
        /// Rewrites a two-element DER SEQUENCE, such as { modulus, exponent }, into 7F49 { 81
        /// modulus, 82 exponent }. Each child TLV is copied and only its tag byte is replaced, so
        /// the length bytes and any leading 00 stay. Example: 02 03 01 00 01 becomes 82 03 01 00
        /// 01. Any other child count returns null.
        /// </summary>
        public static byte[] getQUANEVIOPublicFromPublicKey(byte[] bKeyPublicRawData)
        {
            if (bKeyPublicRawData != null)
            {
                List<byte> bPublicKEy = new List<byte>();
                TLVObject TLV = new TLVObject(bKeyPublicRawData);
                TLVObject[] subObj = TLV.getSubObjects();
                if (subObj.Length == 2)
                {
                    bPublicKEy.Add(0x7F);
                    bPublicKEy.Add(0x49);
                    // The 7F49 length is the sum of both complete child TLVs, because each child
                    // keeps its own tag and length.
                    bPublicKEy.AddRange(TLVObject.generateTLVLength(subObj[0].LenTLV + subObj[1].LenTLV));
                    byte[] SubTLV;
                    SubTLV = (byte[])subObj[0].TLV.Clone();
                    SubTLV[0] = 0x81;
                    bPublicKEy.AddRange(SubTLV);
                    SubTLV = (byte[])subObj[1].TLV.Clone();
                    SubTLV[0] = 0x82;
                    bPublicKEy.AddRange(SubTLV);
                        return bPublicKEy.ToArray();
                }
            }
            return null;
        }
        /// <summary>
        /// Takes the exponent first and the modulus second, but emits SEQUENCE { INTEGER modulus,
        /// INTEGER exponent }, modulus first.
        /// </summary>
        public static byte[] getQUANEVIO4PublicFromPublicKey(byte[] pubExpo, byte[] pubModulus)
        {
            List<byte> bPublicKEy = new List<byte>();
            byte[] pubExp = TLVObject.generateTLVObject(0x02, pubExpo);
            byte[] pubMod = TLVObject.generateTLVObject(0x02, pubModulus);
            byte[] CompleteKey = TLVObject.generateTLVObject(0x30, pubMod.Concat(pubExp).ToArray());
            return CompleteKey;
        }

        /// <summary>
        /// Turns public-key data read from the card into a plain form. For EC keys it is the point,
        /// taken from a BIT STRING or from tag 86. For RSA it is a DER SEQUENCE of modulus and
        /// exponent, built from tags 81 and 82. Data matching neither comes back unchanged, as a
        /// copy. With bWithPaddingIndikator set, a 00 byte is prepended to a converted result.
        /// </summary>
        public static byte[] getPublicFromQUANEVIOPublicKey(byte[] bKeyData, KeyInfo kInfo, bool bWithPaddingIndikator, bool isQUANEVIO4)
        {
            // Working on a clone keeps the caller's array unchanged, including on the unconverted
            // return path.
            byte[] bPublicKEy = (byte[])bKeyData.Clone();
            TLVObject TLV;
            // detect QUANEVIO 4 RSA-Key
            if (bKeyData[0] == 0x30 && bKeyData[2] == 0x30 )
            {
                if (kInfo.canECC)
                {
                    TLV = new TLVObject(bPublicKEy);
                    // C2-Reader has issues with reading raw-TLV-Format for public key  
                    if (TLV.hasSubObject(0x03))
                    {
                        byte[] bTemp = TLV.getSubObject(0x03).Value;
                        if (bTemp[0] == 0x00)
                        {
                            //Presumambly padding 
                            return bTemp.Skip(1).ToArray();
                        }
                        else
                        {
                            //C2-Reader STUFF
                            return bTemp;
                        }
                    }
                } else
                {
                    // RSA - QUANEVIO 4.0 or EMS-Karte
                    TLV = new TLVObject(bPublicKEy.Skip(0x02).ToArray());
                }
            }
            else
            {
                // Any other data is parsed as a plain TLV, such as the 7F49 template
                // ReadPublicKeyData builds from records.
                TLV = new TLVObject(bPublicKEy);
            }
            if (TLV == null)
                return null;
            if (kInfo.canECC && TLV.hasSubObject(0x86))     //Public TLV hat keinen Header.
            {
                // Tag 86 holds the point itself, and its value is taken as is.
                bPublicKEy = TLV.getSubObject(0x86).Value;
            }
            else if (TLV.hasSubObject(0x81) && TLV.hasSubObject(0x82))
            {
                // RSA:
                var bModulus = TLV.getSubObject(0x81).Value;
                var bExponent = TLV.getSubObject(0x82).Value;
                // The modulus and exponent values are wrapped as INTEGERs, and asArray gives the
                // encoded SEQUENCE that is returned.
                asn1Sequence asnPublicKey = new asn1Sequence(new asn1Integer(bModulus), new asn1Integer(bExponent));

                bPublicKEy = (byte[])asnPublicKey.asArray.Clone();
                
               
            }
            else
            {
                // Unrecognised data also skips the padding step and comes back unchanged.
                return bPublicKEy;
            }
            if (!bWithPaddingIndikator)
                return bPublicKEy;
            if (bPublicKEy == null)
                throw new Exception("Fehler beim Lesen des Public Key");
            {
                // Example: a 65-byte point 04 X Y becomes 66 bytes 00 04 X Y, the shape of a BIT
                // STRING value with zero unused bits.
                var temp = bPublicKEy;
                bPublicKEy = new byte[temp.Length + 1];
                bPublicKEy[0] = 0;
                temp.CopyTo(bPublicKEy, 1);
            }
                return bPublicKEy;
        }

        /// <summary>
        /// Returns a curve identifier for EC key data, or null. Explicit parameters (tags 81 to 85
        /// and 87) are matched against secp256r1 and brainpoolP256r1, and the matching set's OID is
        /// returned. Otherwise the value of an OID element (tag 06) is returned: from the first
        /// child when the data has two children with a BIT STRING second, or else directly from the
        /// outer TLV. A KeyInfo without canECC always gives null.
        /// </summary>
        public static byte[] getCurveIDTCOSPublicKey(byte[] bKeyData, KeyInfo kInfo)
        {
            TLVObject TLV = new TLVObject(bKeyData);
            if (TLV == null)
                return null;
            if (kInfo.canECC && TLV.hasSubObject(0x81) && TLV.hasSubObject(0x82) && TLV.hasSubObject(0x83) && TLV.hasSubObject(0x84) && TLV.hasSubObject(0x85) && TLV.hasSubObject(0x87))
            {
                var subPrime = TLV.getSubObject(0x81).Value;
                var subA = TLV.getSubObject(0x82).Value;
                var subB = TLV.getSubObject(0x83).Value;
                var subG = TLV.getSubObject(0x84).Value;
                var subOrder = TLV.getSubObject(0x85).Value;
                var subCof = TLV.getSubObject(0x87).Value;
                if (libSmartCard.Utility.ECParams.secp256r1.EqualCurve(subPrime, subA, subB, subG, subOrder, subCof))
                    return libSmartCard.Utility.ECParams.secp256r1.OID;
                if (libSmartCard.Utility.ECParams.brainpoolP256r1.EqualCurve(subPrime, subA, subB, subG, subOrder, subCof))
                    return libSmartCard.Utility.ECParams.brainpoolP256r1.OID;
            }
            else
            if (kInfo.canECC)
            {
                TLVObject[] subObj = TLV.getSubObjects();

                if (subObj.Count() == 2 && subObj[1].Tag == 0x03)//C2-Reader Specials
                {
                    // When the algorithm SEQUENCE holds two OIDs, the second one is returned as
                    // the curve; with a single OID, that one is returned.
                    if (subObj[0].getSubObjects(0x06).Count() == 2)
                        return subObj[0].getSubObjects(0x06)[1].Value;
                    else
                        return subObj[0].getSubObject(0x06).Value;
                }
                else
                {
                    // Covers data such as 7F49 templates where the OID sits directly under the
                    // outer tag.
                    if (TLV.hasSubObject(0x06))
                        return TLV.getSubObject(0x06).Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the public key from the card, selecting the application, and converts it.
        /// IsQUANEVIO4Card cards, and RSA keys on other cards, go through
        /// getPublicFromQUANEVIOPublicKey. EC keys on other cards go through the private 7F49
        /// walker. A failed read, or one shorter than 2 bytes, gives null.
        /// </summary>
        public static byte[] getPublicKeyData(SmartCard myCard, KeyInfo kInfo, bool bWithPaddingIndikator = true)
        {
            byte[] bPublic = ReadPublicKeyData(myCard, kInfo, true);
            if (bPublic == null || bPublic.Length < 2)
                return null;

            if (myCard.IsQUANEVIO4Card)
            { 
                return getPublicFromQUANEVIOPublicKey(bPublic, kInfo, bWithPaddingIndikator, myCard.IsQUANEVIO4Card);
            } else
            {
                if (kInfo.canECC)
                    return getPublicKeyData(bPublic, kInfo.canECC, bWithPaddingIndikator);
                else
                    return getPublicFromQUANEVIOPublicKey(bPublic, kInfo, bWithPaddingIndikator, myCard.IsQUANEVIO4Card);
            }
        }
        /// <summary>
        /// Walks a 7F49 template tag by tag and returns null as soon as a tag is not the next one
        /// expected. For EC, the order must be 06, then 81 to 86, and the value of 86 is returned.
        /// For RSA, the order is 81 then 82, re-encoded as a DER SEQUENCE of two INTEGERs. Input
        /// that ends before the walk does makes an index throw.
        /// </summary>
        private static byte[] getPublicKeyData(byte[] bPublic, bool isECC, bool bWithPaddingIndikator = true)
        {
            if (isECC)
            {
                int iLen, iLenLen;
                int iPos = 0;

                if (bPublic[iPos++] != 0x7F || bPublic[iPos++] != 0x49)
                    return null;
                iLen = asn1Utilities.DerLengthDecode(bPublic, iPos);
                iLenLen = asn1Utilities.DerLenLengthDecode(bPublic, iPos);
                // Only the length bytes of 7F49 are skipped, so iPos lands on the first child's
                // tag. Each later child is skipped by its value length plus the size of its length
                // field.
                iPos += iLenLen;
                if (bPublic[iPos++] != 0x06)
                    return null;
                iLen = asn1Utilities.DerLengthDecode(bPublic, iPos);
                iLenLen = asn1Utilities.DerLenLengthDecode(bPublic, iPos);
                iPos += iLen + iLenLen;
                if (bPublic[iPos++] != 0x81)
                    return null;
                iLen = asn1Utilities.DerLengthDecode(bPublic, iPos);
                iLenLen = asn1Utilities.DerLenLengthDecode(bPublic, iPos);
                iPos += iLen + iLenLen;
                if (bPublic[iPos++] != 0x82)
                    return null;
                iLen = asn1Utilities.DerLengthDecode(bPublic, iPos);
                iLenLen = asn1Utilities.DerLenLengthDecode(bPublic, iPos);
                iPos += iLen + iLenLen;
                if (bPublic[iPos++] != 0x83)
                    return null;
                iLen = asn1Utilities.DerLengthDecode(bPublic, iPos);
                iLenLen = asn1Utilities.DerLenLengthDecode(bPublic, iPos);
                iPos += iLen + iLenLen;
                if (bPublic[iPos++] != 0x84)
                    return null;
                iLen = asn1Utilities.DerLengthDecode(bPublic, iPos);
                iLenLen = asn1Utilities.DerLenLengthDecode(bPublic, iPos);
                iPos += iLen + iLenLen;
                if (bPublic[iPos++] != 0x85)
                    return null;
                iLen = asn1Utilities.DerLengthDecode(bPublic, iPos);
                iLenLen = asn1Utilities.DerLenLengthDecode(bPublic, iPos);
                iPos += iLen + iLenLen;
                if (bPublic[iPos++] != 0x86)
                    return null;
                iLen = asn1Utilities.DerLengthDecode(bPublic, iPos);
                iLenLen = asn1Utilities.DerLenLengthDecode(bPublic, iPos);
                // For tag 86 only the length field is skipped, and iLen bytes are then taken: the
                // point value without its tag and length.
                iPos += iLenLen;
                var temp = bPublic.Skip(iPos).ToArray();
                bPublic = temp.Take(iLen).ToArray();
            }
            else
            {
                int iLen, iLenLen;
                int iPos = 0;

                if (bPublic[iPos++] != 0x7F || bPublic[iPos++] != 0x49)
                    return null;
                iLen = asn1Utilities.DerLengthDecode(bPublic, iPos);
                iLenLen = asn1Utilities.DerLenLengthDecode(bPublic, iPos);
                iPos += iLenLen;
                if (bPublic[iPos++] != 0x81)
                    return null;
                iLen = asn1Utilities.DerLengthDecode(bPublic, iPos);
                iLenLen = asn1Utilities.DerLenLengthDecode(bPublic, iPos);
                byte[] bMod = new byte[iLen + iLenLen];
                Array.ConstrainedCopy(bPublic, iPos, bMod, 0, iLen + iLenLen);
                iPos += iLen + iLenLen;
                if (bPublic[iPos++] != 0x82)
                    return null;
                iLen = asn1Utilities.DerLengthDecode(bPublic, iPos);
                iLenLen = asn1Utilities.DerLenLengthDecode(bPublic, iPos);
                byte[] bPubE = new byte[iLen + iLenLen];
                Array.ConstrainedCopy(bPublic, iPos, bPubE, 0, iLen + iLenLen);
                iPos += iLen + iLenLen;

                asn1Sequence asnPublicKey = new asn1Sequence(new asn1Integer(bMod), new asn1Integer(bPubE));
                bPublic = (byte[])asnPublicKey.asArray.Clone();
            }

            // Without the indicator, the result is returned as extracted.
            if (!bWithPaddingIndikator)
                return bPublic;
            if (bPublic == null)
                throw new Exception("Fehler beim Lesen des Public Key");
            // The same one-byte 00 padding indicator is added as in getPublicFromQUANEVIOPublicKey.
            byte[] bPadded = new byte[bPublic.Length + 1];
            bPadded[0] = 0;
            bPublic.CopyTo(bPadded, 1);
            return bPadded;
        }
        /// <summary>
        /// Reads the public key, selecting the application, and extracts the curve identifier from
        /// it. Null is returned when nothing usable was read.
        /// </summary>
        public static byte[] getCurveOID(SmartCard myCard, KeyInfo kInfo)
        {
            byte[] bPublic = ReadPublicKeyData(myCard, kInfo, true);
            if (bPublic == null || bPublic.Length < 2)
                return null;

            return getCurveIDTCOSPublicKey(bPublic, kInfo);
        }
        /// <summary>
        /// Decides from the KeyInfo alone: a positive KeysizeinBitsECC means EC. The card is not
        /// queried.
        /// </summary>
        public static bool isECCKey(SmartCard myCard, KeyInfo kInfo)
        {
            return kInfo.KeysizeinBitsECC > 0;
        }
        /// <summary>
        /// Decides from data read off the card. The result is EC only when the KeyInfo allows ECC
        /// and the data has a tag 86 child. Null data, or data shorter than 2 bytes, gives false.
        /// </summary>
        public static bool isECCKey(SmartCard myCard, KeyInfo kInfo, byte[] bPublicKeyData)
        {
            if(bPublicKeyData == null)
                return false;
            if (bPublicKeyData.Length < 2)
                return false;
            TLVObject TLV = new TLVObject(bPublicKeyData);
            if (TLV == null)
                return false;
            return kInfo.canECC && TLV.hasSubObject(0x86);
        }
        /// <summary>
        /// Reads the certificate file and returns the EC point's coordinates without the 04 prefix,
        /// KeysizeinBitsECC / 8 * 2 bytes long. It finds them by scanning for a BIT STRING tag 03
        /// with length 42 (hex) whose content starts with 04, either directly or after one
        /// unused-bits byte. Returns null when no match is found.
        /// </summary>
        public static byte[] ReadPublicKeyFromCert(SmartCard myCard, KeyInfo kInfo)
        {
            myCard.BeginTransaction();
            CardResponse cr = CardResponse.Empty;
            try
            {
                // SelectMF's response is overwritten at once; only the application select is
                // checked.
                cr = myCard.SelectMF();
                cr = myCard.SelectApplicationbyAppID(kInfo.Aid);
                if (cr.Success)
                {
                    cr = myCard.SelectFilebyID(kInfo.CertificateFile, eFileInfo.FCI);
                    if (cr.Success)
                    {
                        FCP fcpData = myCard.getFCPFromData(cr.Response);
                        cr = myCard.readBinaryFile();

                        bool blnData = false;
                        byte[] bRead = cr.Response;
                        int iOffset = 0;
                        for (int i = 0; i < bRead.Length; i++)
                        {
                            if (!blnData)
                            {
                                // The scan switches on at the first index where the bytes at i and
                                // i+2 are not both 30; that index itself is not examined.
                                if (bRead[i] != 0x30 || bRead[i + 2] != 0x30)
                                {
                                    blnData = true;
                                }
                                continue;
                            }
                            // The byte after 03 must be 42, so only a 66-byte BIT STRING matches,
                            // the size for a 256-bit point with its unused-bits byte.
                            if (bRead[i] == 0x03 && bRead[i + 1] == 0x42)
                            {
                                if (bRead[i + 2] == 0x04)
                                    iOffset = i;
                                else if (bRead[i + 3] == 0x04)  //with unused bits
                                    iOffset = i + 1;
                                // The first such BIT STRING is the SubjectPublicKeyInfo's; the
                                // signature and extensions that follow it are not scanned.
                                if (iOffset > 0)
                                    break;
                            }
                        }

                        if (iOffset > 0)
                        {
                            // Example: KeysizeinBitsECC 256 gives 256 / 8 * 2 = 64 bytes, X and Y
                            // of 32 each. They are copied from three bytes past iOffset, skipping
                            // tag, length and the 04 prefix.
                            byte[] bKeyData = new byte[kInfo.KeysizeinBitsECC / 8 * 2];
                            for (int i = 0; i < bKeyData.Length; i++)
                            {
                                bKeyData[i] = bRead[iOffset + 3 + i];
                            }
                            return bKeyData;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The exception is rethrown unchanged, and the finally block still ends the
                // transaction.
                throw;
            }
            finally
            {
                myCard.EndTransaction();
            }
            return null;
        }

        /// <summary>
        /// Reads without selecting the application first, so the caller must have selected it.
        /// Lenght limits a transparent read, and 0 reads the whole file.
        /// </summary>
        public static byte[] ReadPublicKeyDataCurrent(SmartCard myCard, KeyInfo kInfo, int Lenght)
        {
            return ReadPublicKeyData(myCard, kInfo.PublicKeyFile, kInfo.KeyType, kInfo.Aid, kInfo.RecordOriented ? kInfo.PublicKeyRecord : "", false, Lenght);
        }

        public static byte[] ReadPublicKeyData(SmartCard myCard, KeyInfo kInfo, bool bSelectAID = true)
        {
            return ReadPublicKeyData(myCard, kInfo.PublicKeyFile, kInfo.KeyType, kInfo.Aid, kInfo.RecordOriented ? kInfo.PublicKeyRecord : "", bSelectAID);
        }

        /// <summary>
        /// Reads the public key from the key's file. A transparent file is returned as read. For a
        /// record file with a record number given, that record is returned raw. With no number,
        /// records 1 and 2 are read as modulus and exponent and rebuilt as 7F49 { 81, 82 }. Any
        /// exception gives null, and the transaction is always ended.
        /// </summary>
        public static byte[] ReadPublicKeyData(SmartCard myCard, string PublicKeyFile, string KeyType, string AID, string RNR, bool bSelectAID = true, int Length=0)
        {
            try
            {
                myCard.BeginTransaction();
                byte[] bPublic = null;
                CardResponse cr = CardResponse.Empty;

                // With bSelectAID false, the file select below runs in whatever application is
                // current.
                if (bSelectAID)
                    cr = myCard.SelectApplicationbyAppID(AID);
                if (!bSelectAID || cr.Success)
                {
                    cr = myCard.SelectFilebyID(PublicKeyFile, eFileInfo.FCI);
                    if (cr.Success)
                    {
                        FCP fcpData = myCard.getFCPFromData(cr.Response);
                        if (fcpData.isBinaryFile)
                        {
                            if (Length == 0)
                                cr = myCard.readBinaryFile();
                            else
                                cr = myCard.readBinaryFile(Length);
                            // This early return still passes through finally, so the transaction
                            // is ended.
                            if (!cr.Success)
                                return null;
                            bPublic = cr.Response;
                        }
                        else
                        {
                            byte[] bMod = null;
                            byte[] bPubE = null;
                            byte[] temp;
                            // An empty record number reads record 1; otherwise the number is
                            // parsed, and a non-numeric one throws into the catch.
                            cr = myCard.readRecord(RNR == "" ? 1 : Convert.ToInt32(RNR));
                            if (cr.Success)
                            {
                                if (RNR != "")
                                {
                                    // read FCI or plain Public-Key-Blob
                                    return cr.Response;
                                }
                                else
                                {
                                    // A value whose top bit is set gets a leading 00, as a DER
                                    // INTEGER needs for such a value. Example: a modulus starting
                                    // with C3 becomes 00 C3 and so on.
                                    if (asn1.CheckBitSet(cr.Response[0], 7))
                                    {
                                        bMod = new byte[cr.Response.Length + 1];
                                        cr.Response.CopyTo(bMod, 1);
                                    }
                                    else
                                    {
                                        bMod = (byte[])cr.Response.Clone();
                                    }
                                    cr = myCard.readRecord(2);
                                    if (cr.Success)
                                    {
                                        // The exponent record first goes through HelperClass.Trim
                                        // with 0 before the same top-bit check.
                                        temp = HelperClass.Trim(0, cr.Response);
                                        if (asn1.CheckBitSet(temp[0], 7))
                                        {
                                            bPubE = new byte[temp.Length + 1];
                                            temp.CopyTo(bPubE, 1);
                                        }
                                        else
                                        {
                                            bPubE = (byte[])temp.Clone();
                                        }
                                    }
                                }
                            }
                            // A failed read of either record leaves one of them null, and the
                            // method returns null.
                            if (bMod == null || bPubE == null)
                            {
                                bPublic = null;
                            }
                            else
                            {
                                List<byte> bListPublic = new List<byte>();
                                asn1Integer iMod = new asn1Integer(bMod);
                                asn1Integer iPubE = new asn1Integer(bPubE);
                                bListPublic.Add(0x7F);
                                bListPublic.Add(0x49);
                                bListPublic.AddRange(TLVObject.generateTLVLength(iMod.Length + iPubE.Length));
                                temp = iMod.asArray;
                                // The INTEGER tag 02 is replaced by 81 and 82 to build the same
                                // 7F49 form that getQUANEVIOPublicFromPublicKey produces.
                                temp[0] = 0x81;
                                bListPublic.AddRange(temp);
                                temp = iPubE.asArray;
                                temp[0] = 0x82;
                                bListPublic.AddRange(temp);
                                bPublic = bListPublic.ToArray();
                            }
                        }
                    }
                }
                return bPublic;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                myCard.EndTransaction();
            }
           
        }

        /// <summary>
        /// write RSA or ECC key data into existing records
        /// </summary>
        private CardResponse writeKeysStructuredFile(KeyInfo k, RSAKeyData r, ECCKeyData o, PublicKey KeyPublic)
        {
            int iRecNr, iPublicRec;
            byte[] bPublic = null;
            byte[] bPrivate = null;
            try
            {
                // Non-numeric offsets make Convert.ToInt32 throw, which is reported as "Invalid
                // parameters!".
                iRecNr = Convert.ToInt32(k.PrivateKeyRecordOffset);
                iPublicRec = Convert.ToInt32(k.PublicKeyRecord);
                if(k.isRSA)
                    bPublic = getQUANEVIO4PublicFromPublicKey(r.pubExponent, r.m);
                else
                    bPublic = o.publicKey;
            }
            catch (Exception)
            {
                return new CardResponse(0, 0, null, "Invalid parameters!", "writeKeysStructuredFile");
            }
            if (bPublic == null)
                return new CardResponse(0, 0, null, "Invalid parameters!", "writeKeysStructuredFile");

            if (k == null)
                return new CardResponse(0, 0, null, "Invalid parameters!", "writeKeysStructuredFile");

            if (k.isRSA)
            {
                if (!WriteToRecord(r.q, iRecNr++, k.PrivateKeyFile, k.Aid)) return new CardResponse(0, 0, null, "Konnte PrivateKey nicht schreiben!", "writeKeys");
                if (!WriteToRecord(r.p, iRecNr++, k.PrivateKeyFile, k.Aid)) return new CardResponse(0, 0, null, "Konnte PrivateKey nicht schreiben!", "writeKeys");
                if (!WriteToRecord(r.invQ, iRecNr++, k.PrivateKeyFile, k.Aid)) return new CardResponse(0, 0, null, "Konnte PrivateKey nicht schreiben!", "writeKeys");
                if (!WriteToRecord(r.dQ, iRecNr++, k.PrivateKeyFile, k.Aid)) return new CardResponse(0, 0, null, "Konnte PrivateKey nicht schreiben!", "writeKeys");
                if (!WriteToRecord(r.dP, iRecNr++, k.PrivateKeyFile, k.Aid)) return new CardResponse(0, 0, null, "Konnte PrivateKey nicht schreiben!", "writeKeys");
                if (!WriteToRecord(HelperClass.LeftPad(r.pubExponent, 8, 0), iRecNr++, k.PrivateKeyFile, k.Aid)) return new CardResponse(0, 0, null, "Konnte PrivateKey nicht schreiben!", "writeKeys");
                if (!WriteToRecord(bPublic, iPublicRec, k.PublicKeyFile, k.Aid)) return new CardResponse(0, 0, null, "Konnte PublicKey nicht schreiben!", "writeKeys");
                // The RSA success response is built here with status 9000, not taken from a card
                // command.
                if (!setKeyDRecord(k, Math.Max(r.pubExponent.Length, 8), r.keySizeInBits)) return new CardResponse(0, 0, null, "Konnte KeyD-Record nicht anlegen !", "writeKeys");
                else return new CardResponse(0, 0x9000, null, "writeKeysStructured rsa");
            }
            else
            {
                bPrivate = o.privateKey;
                ECCurve curve = o.curve;
                // Non-QUANEVIO4 cards need the public key reformatted by MakeQUANEVIOKeyFormat; QUANEVIO4
                // stores it as it is.
                if (!myCard.IsQUANEVIO4Card)
                    bPublic = MakeQUANEVIOKeyFormat(o.publicKey);
                else
                    bPublic = o.publicKey;
                // EC uses only the single record at PrivateKeyRecordOffset.
                if (!WriteToRecord(bPrivate, iRecNr, k.PrivateKeyFile, k.Aid)) return new CardResponse(0, 0, null, "Konnte PrivateKey nicht schreiben!", "writeKeys");
                if (!WriteToRecord(bPublic, iPublicRec, k.PublicKeyFile, k.Aid)) return new CardResponse(0, 0, null, "Konnte PublicKey nicht schreiben!", "writeKeys");
                if (!setKeyDRecordECC(k, curve)) return new CardResponse(0, 0, null, "Konnte KeyD-Record nicht anlegen !", "writeKeys");
                else return new CardResponse(0, 0x9000, null, "writeKeysStructured ecc"); 
            }
        }
        /// <summary>
        /// Selects the application and file on every call and updates one record inside a
        /// transaction of its own. Returns false at the first failing step.
        /// </summary>
        private bool WriteToRecord(byte[] Data, int iRecordNr, string FID, string AID)
        {
            myCard.BeginTransaction();
            bool blnRet = false;
            blnRet = myCard.SelectApplicationbyAppID(AID).Success;
            if (!blnRet)
            {
                myCard.EndTransaction();
                return blnRet;
            }
            blnRet = myCard.SelectFilebyID(FID).Success;
            {
                if (!blnRet)
                {
                    myCard.EndTransaction();
                    return blnRet;
                }
            }
            blnRet = myCard.updateRecord(iRecordNr, Data).Success;
            myCard.EndTransaction();
            return (blnRet);
        }
        /// <summary>
        /// Store Private/Public-Key 
        /// </summary>
        private CardResponse writeKeysStructuredFileNEW(KeyInfo k, RSAKeyData r)
        {
            CardResponse crRet;
            int iRecNr, iPublicRec;
            byte[] bPublic = null;
            try
            {
                iRecNr = Convert.ToInt32(k.PrivateKeyRecordOffset);
                iPublicRec = Convert.ToInt32(k.PublicKeyRecord);
                bPublic = r.PublicTLVTCOS4;
            }
            catch (Exception)
            {
                return new CardResponse(0, 0, null, "Invalid parameters!", "writeKeysStructuredFile");
            }
            if (bPublic == null)
                return new CardResponse(0, 0, null, "Invalid parameters!", "writeKeysStructuredFile");

            if (k == null)
                return new CardResponse(0, 0, null, "Invalid parameters!", "writeKeysStructuredFile");

            // The public-key file select below only checks that the file exists; the private-key
            // file is selected next for the record writes.
            if (!(crRet = myCard.SelectApplicationbyAppID(k.Aid)).Success)
            {
                return crRet;
            }
            // write Public Key
            if (!(crRet = myCard.SelectFilebyID(k.PublicKeyFile)).Success)
            {
                return crRet;
            }
            // write Private Key
            if (!(crRet = myCard.SelectFilebyID(k.PrivateKeyFile)).Success)
            {
                return crRet;
            }
            if (!(crRet=myCard.updateRecord(iRecNr++,r.q)).Success) return crRet;
            if (!(crRet=myCard.updateRecord(iRecNr++, r.p)).Success) return crRet;
            if (!(crRet=myCard.updateRecord(iRecNr++, r.invQ)).Success) return crRet;
            if (!(crRet=myCard.updateRecord(iRecNr++, r.dQ)).Success) return crRet;
            if (!(crRet=myCard.updateRecord(iRecNr++, r.dP)).Success) return crRet;
            if (!(crRet=myCard.updateRecord(iRecNr++, HelperClass.LeftPad(r.pubExponent, 8, 0))).Success) return crRet;
            // store KeyDRecord
            if (!setKeyDRecord(k, Math.Max(r.pubExponent.Length, 8), r.keySizeInBits)) return new CardResponse(0, 0, null, "Konnte KeyD-Record nicht anlegen !", "writeKeys");
            // setKeyDRecord selects the KeyD file, so the public-key file must be selected again
            // before its record is written.
            if (!(crRet = myCard.SelectFilebyID(k.PublicKeyFile)).Success) return crRet;
            return myCard.updateRecord(iPublicRec, bPublic);
        }
        /// <summary>
        /// Writes an EC key into transparent files: the private scalar by writeBinaryFile, then the
        /// KeyD entry, then the public key. Null key parts or a null KeyInfo give "Invalid
        /// parameters!" before any card command.
        /// </summary>
        private CardResponse writeKeysStructuredFileECC(KeyInfo k, ECCKeyData r)
        {
            if (r.publicKey == null)
                return new CardResponse(0, 0, null, "Invalid parameters!", "writeKeysStructuredFileECC");
            if (r.privateKey == null)
                return new CardResponse(0, 0, null, "Invalid parameters!", "writeKeysStructuredFileECC");
            if (k == null)
                return new CardResponse(0, 0, null, "Invalid parameters!", "writeKeysStructuredFileECC");

            CardResponse crRet;
            if (!(crRet = myCard.SelectApplicationbyAppID(k.Aid)).Success)
            {
                return crRet;
            }
            // write Public Key
            if (!(crRet = myCard.SelectFilebyID(k.PublicKeyFile)).Success)
            {
                return crRet;
            }
            // write Private Key
            if (!(crRet = myCard.SelectFilebyID(k.PrivateKeyFile)).Success)
            {
                return crRet;
            }
            // The raw scalar is written as is, for example 32 bytes for a 256-bit curve.
            if (!(crRet = myCard.writeBinaryFile(r.privateKey)).Success)
            {
                return crRet;
            }
            // store KeyDRecord
            if (!setKeyDRecordECC(k, r.curve)) return new CardResponse(0, 0, null, "Konnte KeyD-Record nicht anlegen !", "writeKeys");
            // The KeyD step selected the KeyD file, so the public-key file is selected again
            // before the write.
            if (!(crRet = myCard.SelectFilebyID(k.PublicKeyFile)).Success)
            {
                return crRet;
            }
            return myCard.writeBinaryFile(r.publicKey);
        }

        /// <summary>
        /// removes top-level TLV from a QUANEVIO public key
        /// </summary>
        public static byte[] getPublicKeyFrom7F49(byte[] bPublic, bool isECC, bool bWithPaddingIndikator = true)
        {
            // EC input must be 7F49 { 06, 86 }, and the value of 86 is returned. RSA input must be
            // 7F49 { 81, 82 } and comes back as a DER SEQUENCE of two INTEGERs. Any other tag
            // order gives null.
            if (isECC)
            {
                int iLen, iLenLen;
                int iPos = 0;

                if (bPublic[iPos++] != 0x7F || bPublic[iPos++] != 0x49)
                    return null;
                iLen = asn1Utilities.DerLengthDecode(bPublic, iPos);
                iLenLen = asn1Utilities.DerLenLengthDecode(bPublic, iPos);
                iPos += iLenLen;
                if (bPublic[iPos++] != 0x06)
                    return null;
                iLen = asn1Utilities.DerLengthDecode(bPublic, iPos);
                iLenLen = asn1Utilities.DerLenLengthDecode(bPublic, iPos);
                iPos += iLen + iLenLen;
                if (bPublic[iPos++] != 0x86)
                    return null;
                iLen = asn1Utilities.DerLengthDecode(bPublic, iPos);
                iLenLen = asn1Utilities.DerLenLengthDecode(bPublic, iPos);
                // Like getPublicKeyData, but for the short form 7F49 {06, 86}, which has no explicit curve
                // parameters.
                iPos += iLenLen;
                var temp = bPublic.Skip(iPos).ToArray();
                bPublic = temp.Take(iLen).ToArray();
            }
            else
            {
                int iLen, iLenLen;
                int iPos = 0;

                if (bPublic[iPos++] != 0x7F || bPublic[iPos++] != 0x49)
                    return null;
                iLen = asn1Utilities.DerLengthDecode(bPublic, iPos);
                iLenLen = asn1Utilities.DerLenLengthDecode(bPublic, iPos);
                iPos += iLenLen;
                if (bPublic[iPos++] != 0x81)
                    return null;
                iLen = asn1Utilities.DerLengthDecode(bPublic, iPos);
                iLenLen = asn1Utilities.DerLenLengthDecode(bPublic, iPos);
                byte[] bMod = new byte[iLen + iLenLen];
                Array.ConstrainedCopy(bPublic, iPos, bMod, 0, iLen + iLenLen);
                iPos += iLen + iLenLen;
                if (bPublic[iPos++] != 0x82)
                    return null;
                iLen = asn1Utilities.DerLengthDecode(bPublic, iPos);
                iLenLen = asn1Utilities.DerLenLengthDecode(bPublic, iPos);
                // The exponent is copied from past its length field, so bPubE holds the value
                // bytes only.
                byte[] bPubE = new byte[iLen];
                Array.ConstrainedCopy(bPublic, iPos + iLenLen, bPubE, 0, iLen);
                iPos += iLen + iLenLen;

                asn1Sequence asnPublicKey = new asn1Sequence(new asn1Integer(bMod), new asn1Integer(bPubE));
                bPublic = (byte[])asnPublicKey.asArray.Clone();
            }
            return bPublic;
        }

        /// <summary>
        /// Decodes a DER length field at the start of bValue and reports its size in iLenLength.
        /// Example: 81 C8 gives 200 with size 2; 82 01 00 gives 256 with size 3; 45 gives 69 with
        /// size 1. Any other first byte is returned as the length itself.
        /// </summary>
        public static int DecodeLength(byte[] bValue, out int iLenLength)
        {
            if (bValue[0] == 0x81)
            {
                iLenLength = 2;
                return bValue[1];
            }
            else if (bValue[0] == 0x82)
            {
                iLenLength = 3;
                return bValue[1] * 256 + bValue[2];
            }
            else
            {
                iLenLength = 1;
                return bValue[0];
            }
        }

        /// <summary>
        /// A single logger shared by all instances and used by the import and write methods.
        /// </summary>
        private static pcscLogging myLogger = new pcscLogging();
    }
}
