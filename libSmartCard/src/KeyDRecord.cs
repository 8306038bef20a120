using libPCSC;

namespace libSmartCard
{
    /// <summary>
    /// One record of a KeyD file: A0 L { 83 01 KeyID, ..., 92 L retry counter }.
    /// </summary>
    public class KeyDRecord
    {
        public KeyDRecord(byte[] record)
        {
            TLVObject t = new TLVObject(record);
            KeyID = t.getSubObject(0x83)?.Value;
            FBZ = t.getSubObject(0x92)?.Value;
        }

        public byte[] KeyID { get; }

        /// <summary>
        /// Fehlbedienzähler (retry counter); null when the record holds none.
        /// </summary>
        public byte[] FBZ { get; }

        public int FBZAsInt
        {
            get { return SBConvert.BytesToInt(FBZ); }
        }
    }
}
