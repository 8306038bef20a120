/*
 * Declares a record describing an asymmetric key: its secret ID, password ID and name, application
 * ID bytes, and the file and record numbers of its certificate and public key, plus a static
 * factory returning an array of such records.
 */
using System.Collections.Generic;

namespace libSmartCard.Utility
{
    public class PritazoAsymmetric
    {
        public int wQuanevioSecretID;
        public byte bPWDID;
        public string sPWDName;
        public byte[] pbAID;

        public int wCertFile;
        public byte bCertRecord;
        public int wPublicFile;
        public byte bPublicRecord;

        public PritazoAsymmetric(int QuanevioSecretID, byte PWDID, string PWDName, byte[] AID,
            int CertFile, byte CertRecord, int PublicFile, byte PublicRecord)
        {

        }

        public static PritazoAsymmetric[] QUANEVIO4_IDKey()
        {
            List<PritazoAsymmetric> pritazoAsymmetrics = new List<PritazoAsymmetric>();

            return pritazoAsymmetrics.ToArray();
        }
    }
}
