/*
 * Holds the location of one file on the card (an application ID kept as a hex string, a 16-bit
 * file ID and a six-byte record buffer) plus read-only and deletable flags. Only the first record
 * byte is read, and a nonzero value marks a record-oriented file.
 */
using libPCSC;

namespace libSmartCard.Utility
{
    public class DataHolder
    {
        public string AID;
        public ushort FileID;
        public byte[] Records;
        public bool ReadOnly;
        public bool FileDeletable;

        public bool RecordFile
        {
            get
            {
                if (Records == null)
                {
                    return false;
                }
                return Records[0] != 0;
            }
        }

        public byte[] AIDasBytes => HelperClass.HexStringToByte(AID);

        public DataHolder() 
        {
            // Six zero bytes, so a default instance reports RecordFile false.
            Records = new byte[6];
        }

        public DataHolder(string sAID, ushort sFileID, byte bRecord)
        {
            Records = new byte[6]; 
            Records[0] = bRecord;
            FileID = sFileID;
            AID = sAID;
            ReadOnly = false;
            FileDeletable = false;
        }
    }
}
