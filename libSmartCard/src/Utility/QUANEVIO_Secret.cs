/*
 * Builds a fixed catalogue of card secrets, each tying a secret ID and PIN ID to DataHolder
 * locations for its certificate and public key within one application ID. getSecrets creates 12
 * secrets 0x901 to 0x90C and 32 secrets 0x601 to 0x620. In each, the loop counter b is also the
 * record number in both file 0xC000 and file 0x4531. getSecret rebuilds that list on every call
 * and returns the first secret whose ID matches, or null.
 */
using System.Collections.Generic;

namespace libSmartCard.Utility
{
    public class QUANEVIO_Secret
    {
        public SecretID sSecretID;
        public byte bPinID;
        public byte bKeyID;
        public DataHolder dhCertificate;
        public DataHolder dhPublicKey;

        public QUANEVIO_Secret(ushort SecretID, byte PinID, string AID, ushort FileIDCert, byte RecordCert,
            ushort FileIDPublic, byte RecordPublic)
        {
            sSecretID = new SecretID(SecretID);
            bPinID = PinID;
            dhCertificate = new DataHolder(AID, FileIDCert, RecordCert);
            dhPublicKey = new DataHolder(AID, FileIDPublic, RecordPublic);
        }

        public static List<QUANEVIO_Secret> getSecrets()
        {
            List<QUANEVIO_Secret> AllSecrets = new List<QUANEVIO_Secret>();
            QUANEVIO_Secret Secret;
            for (int b = 1; b <= 12; b++)
            {
                // E.g. b=5 gives ID 0x905 with certificate record 5, the same AID, file C000 and
                // record number that MiniDriverContainerInfo derives from 0x0905.
                Secret = new QUANEVIO_Secret((ushort)(0x900 + b), 0, "D2760000030C01", 0xC000, (byte)b, 0x4531, (byte)b);
                AllSecrets.Add(Secret);
            }
            for (int b = 1; b <= 32; b++)
            {
                Secret = new QUANEVIO_Secret((ushort)(0x600 + b), 0, "D2760000030D01", 0xC000, (byte)b, 0x4531, (byte)b);
                AllSecrets.Add(Secret);
            }

            return AllSecrets;
        }

        public static QUANEVIO_Secret getSecret(ushort uSecret)
        {
            List<QUANEVIO_Secret> Secrets = QUANEVIO_Secret.getSecrets();
            if (Secrets != null)
            {
                foreach (QUANEVIO_Secret Secret in Secrets)
                {
                    if (Secret.sSecretID.getSecretID() == uSecret)
                    {
                        return Secret;
                    }
                }
            }
            return null;
        }
    }
}
