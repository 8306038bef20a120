using libSmartCard.Types;

namespace libSmartCard
{
    /// <summary>
    /// FCP of QUANEVIO 2: the access rules (ACL.QUANEVIO2_ALL, ...) are already the proprietary
    /// TLV 86 and go into the FCP as they are.
    /// </summary>
    public class FCP_QUANEVIO2 : FCP
    {
        public FCP_QUANEVIO2(byte[] bData) : base(bData) { }

        public FCP_QUANEVIO2(short FileSize, ushort FileID, byte ShortEF, LifeCycleStatus LifeCycle, InternalFileType FileType,
                             bool KeyData, bool PasswordData, ACL AcccessRules)
            : base(FileSize, FileID, (byte)FileDescriptor.Transparent, null, null, ShortEF, LifeCycle, FileType, KeyData, PasswordData, AcccessRules?.myBytes) { }

        public FCP_QUANEVIO2(short FileSize, ushort FileID, short RecordLength, byte RecordCount, byte ShortEF, FileDescriptor Descriptor,
                             LifeCycleStatus LifeCycle, InternalFileType FileType, bool KeyData, bool PasswordData, ACL AcccessRules)
            : base(FileSize, FileID, (byte)Descriptor, RecordInfo(RecordLength, RecordCount), null, ShortEF, LifeCycle, FileType, KeyData, PasswordData, AcccessRules?.myBytes) { }

        public FCP_QUANEVIO2(byte[] DirectoryName, ushort FileID, LifeCycleStatus LifeCycle, ACL AcccessRules)
            : base(0, FileID, 0x38, null, DirectoryName, 0, LifeCycle, InternalFileType.DataFile, false, false, AcccessRules?.myBytes) { }

        /// <summary>
        /// Data coding byte 41, maximum record length (2 bytes) and number of records of tag 82.
        /// </summary>
        internal static byte[] RecordInfo(short RecordLength, byte RecordCount)
        {
            return new byte[] { 0x41, (byte)(RecordLength >> 8), (byte)RecordLength, RecordCount };
        }
    }

    /// <summary>
    /// FCP of QUANEVIO 3 and 4 (and the HBA): the access rules go into the FCP as AB template.
    /// </summary>
    public class FCP_QUANEVIO3 : FCP
    {
        public FCP_QUANEVIO3(byte[] bData) : base(bData) { }

        public FCP_QUANEVIO3(short FileSize, ushort FileID, byte ShortEF, LifeCycleStatus LifeCycle, InternalFileType FileType,
                             bool KeyData, bool PasswordData, ACL AcccessRules)
            : base(FileSize, FileID, (byte)FileDescriptor.Transparent, null, null, ShortEF, LifeCycle, FileType, KeyData, PasswordData, AcccessRules?.getBytes()) { }

        public FCP_QUANEVIO3(short FileSize, ushort FileID, short RecordLength, byte RecordCount, byte ShortEF, FileDescriptor Descriptor,
                             LifeCycleStatus LifeCycle, InternalFileType FileType, bool KeyData, bool PasswordData, ACL AcccessRules)
            : base(FileSize, FileID, (byte)Descriptor, FCP_QUANEVIO2.RecordInfo(RecordLength, RecordCount), null, ShortEF, LifeCycle, FileType, KeyData, PasswordData, AcccessRules?.getBytes()) { }

        public FCP_QUANEVIO3(byte[] DirectoryName, ushort FileID, LifeCycleStatus LifeCycle, ACL AcccessRules)
            : base(0, FileID, 0x38, null, DirectoryName, 0, LifeCycle, InternalFileType.DataFile, false, false, AcccessRules?.getBytes()) { }
    }
}
