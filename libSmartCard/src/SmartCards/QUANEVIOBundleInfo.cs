/*
 * Holds the metadata of one key bundle in four write-only fields. Setters assign without checks,
 * so null is accepted and each array field keeps the reference the caller passed.
 */
using libSmartCard.Utility;

namespace libSmartCard.SmartCards
{
    /// <summary>
    /// Metadata describing one QUANEVIO key bundle: algorithm id, occupancy and access conditions.
    /// </summary>
    public class QUANEVIOBundleInfo
    {
        #region Private Members
        private short algId;
        private byte[] metaData;
        /// <summary>
        /// A single byte, so the stored occupancy ranges from 0 to 255.
        /// </summary>
        private byte dataOccupancy;
        private byte[] accessCondition;
        #endregion

        public short AlgoID
        {
            set { algId = value; }
        }
        public byte[] MetaData
        {
            set { metaData = value; }
        }
        public byte DataOccupancy
        {
            set { dataOccupancy = value; }
        }
        public byte[] AccessCondition
        {
            set { accessCondition = value; }
        }
    }
}
