using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using libPCSC;
using libSmartCard.SmartCards;
using libSmartCard.UI;

namespace libSmartCard.Utility
{
    /// <summary>
    /// Holds the card it works on.
    /// </summary>
    public class CertificateManager
    {
        SmartCard MyCard;

        public CertificateManager(SmartCard card)
        {
            MyCard = card;
        }

        /// <summary>
        /// The certificate in file fid of application aid; null when it cannot be read.
        /// </summary>
        public static X509Certificate2 LoadCert(SmartCard card, string aid, string fid)
        {
            return LoadCert(card, aid, fid, "", null);
        }

        /// <summary>
        /// The certificate in record rnr (decimal) of file fid, or in the whole file when rnr is
        /// empty; bCertData, when given, is used instead of reading the card. Trailing bytes after
        /// the certificate are ignored. Null when it cannot be read.
        /// </summary>
        public static X509Certificate2 LoadCert(SmartCard card, string aid, string fid, string rnr, byte[] bCertData)
        {
            try
            {
                if (bCertData == null)
                {
                    card.BeginTransaction();
                    try
                    {
                        if (!card.SelectApplicationbyAppID(aid).Success || !card.SelectFilebyID(fid).Success)
                            return null;
                        CardResponse cr = string.IsNullOrEmpty(rnr) ? card.readBinaryFile() : card.readRecord(rnr);
                        if (!cr.Success)
                            return null;
                        bCertData = cr.Response;
                    }
                    finally
                    {
                        card.EndTransaction();
                    }
                }
                return new X509Certificate2(new TLVObject(bCertData).TLV);
            }
            catch (System.Exception e) when (e is CryptographicException || e is System.ArgumentException)
            {
                return null;
            }
        }

        public static bool CertInPrivateStore(X509Certificate2 cert) => inStore(cert, StoreLocation.CurrentUser);

        public static bool CertInMachineStore(X509Certificate2 cert) => inStore(cert, StoreLocation.LocalMachine);

        private static bool inStore(X509Certificate2 cert, StoreLocation location)
        {
            X509Store store = new X509Store(StoreName.My, location);
            try
            {
                store.Open(OpenFlags.ReadOnly);
                return store.Certificates.Find(X509FindType.FindByThumbprint, cert.Thumbprint, false).Count > 0;
            }
            catch (CryptographicException)
            {
                return false;
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Creates the certificate file from fcp in application aid and writes the certificate into it.
        /// </summary>
        public static CardResponse writeCertificateToNewFile(X509Certificate2 cert, SmartCard card, string aid, string fid, FCP fcp)
        {
            return inApplication(card, aid, () =>
            {
                CardResponse cr = card.createFile(fcp);
                return cr.Success ? card.writeBinaryFile(cert.RawData) : cr;
            });
        }

        /// <summary>
        /// Writes the certificate over the start of the existing file fid.
        /// </summary>
        public static CardResponse writeCertificateToExistingFile(X509Certificate2 cert, SmartCard card, string aid, string fid)
        {
            return inApplication(card, aid, () =>
            {
                CardResponse cr = card.SelectFilebyID(fid);
                return cr.Success ? card.writeBinaryFile(cert.RawData) : cr;
            });
        }

        /// <summary>
        /// Writes the certificate into record rnr (decimal) of file fid.
        /// </summary>
        public static CardResponse writeCertificateToExistingRecord(X509Certificate2 cert, SmartCard card, string aid, string fid, string rnr)
        {
            return inApplication(card, aid, () =>
            {
                CardResponse cr = card.SelectFilebyID(fid);
                return cr.Success ? card.updateRecordIntNr(rnr, cert.RawData) : cr;
            });
        }

        /// <summary>
        /// Renews a certificate: the user picks a certificate file, and file fid of application
        /// aid is made its size and gets it. False when cancelled or not written.
        /// </summary>
        public static bool Overwrite(Languages l, SmartCard card, string aid, string fid)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Title = l == Languages.English ? "Certificate" : "Zertifikat";
                dlg.Filter = "X.509 (*.cer;*.crt;*.der)|*.cer;*.crt;*.der";
                if (dlg.ShowDialog() != DialogResult.OK)
                    return false;
                X509Certificate2 cert = new X509Certificate2(dlg.FileName);
                return inApplication(card, aid, () => card.writeBinaryFileResize(cert.RawData, SBConvert.HexStringToByte(fid))).Success;
            }
        }

        private static CardResponse inApplication(SmartCard card, string aid, System.Func<CardResponse> write)
        {
            card.BeginTransaction();
            try
            {
                CardResponse cr = card.SelectApplicationbyAppID(aid);
                return cr.Success ? write() : cr;
            }
            finally
            {
                card.EndTransaction();
            }
        }
    }
}
