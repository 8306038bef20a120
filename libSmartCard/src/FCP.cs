using System;
using System.ComponentModel;
using libPCSC;
using libSmartCard.Types;

namespace libSmartCard
{
    /// <summary>
    /// What SELECT returns: FCP (P2 04), FCI (P2 00) or nothing (P2 0C). The fi names, bySFI and
    /// DFNames are the spellings other callers use for the same choices.
    /// </summary>
    public enum eFileInfo
    {
        fiNone,
        fiFCP,
        fiFCI,
        FCP = fiFCP,
        FCI = fiFCI,
        bySFI = fiFCP,
        DFNames = fiNone
    }

    /// <summary>
    /// File control parameters (template 62, or the FCI 6F that holds them), parsed from the card
    /// or built for CREATE FILE. Internal file type and key/password flags go in the proprietary
    /// tag 85 { type, flags }, left out for a plain data file.
    /// </summary>
    public abstract class FCP
    {
        private readonly TLVObject fcp;

        /// <summary>
        /// Parses the answer of a SELECT; null or empty data gives an FCP without any tag.
        /// </summary>
        protected FCP(byte[] bData)
        {
            DATA = bData;
            if (bData == null || bData.Length < 2)
                return;
            fcp = new TLVObject(bData);
            if (fcp.hasSubObject(0x62))
                fcp = fcp.getSubObject(0x62);
        }

        protected FCP(short FileSize, ushort FileID, byte Descriptor, byte[] RecordInfo, byte[] DirectoryName, byte ShortEF,
                      LifeCycleStatus LifeCycle, InternalFileType FileType, bool KeyData, bool PasswordData, byte[] AccessRules)
            : this(TLVObject.generateTLVObject(0x62, SBConvert.Combine(
                Descriptor == 0x38 ? null : TLVObject.generateTLVObject(0x80, new byte[] { HelperClass.HiByte(FileSize), HelperClass.LoByte(FileSize) }),
                TLVObject.generateTLVObject(0x82, SBConvert.Combine(new[] { Descriptor }, RecordInfo)),
                TLVObject.generateTLVObject(0x83, new byte[] { HelperClass.HiByte(FileID), HelperClass.LoByte(FileID) }),
                DirectoryName == null ? null : TLVObject.generateTLVObject(0x84, DirectoryName),
                Descriptor == 0x38 ? null : TLVObject.generateTLVObject(0x88, ShortEF == 0 ? null : new byte[] { ShortEF }),
                TLVObject.generateTLVObject(0x8A, (byte)LifeCycle),
                FileType <= InternalFileType.DataFile && !KeyData && !PasswordData ? null
                    : TLVObject.generateTLVObject(0x85, new byte[] { (byte)FileType, (byte)((KeyData ? 1 : 0) | (PasswordData ? 2 : 0)) }),
                AccessRules)))
        {
        }

        private byte[] Tag(int tag) => fcp != null && fcp.hasSubObject(tag) ? fcp.getSubObject(tag).Value : null;

        private byte Descriptor => Tag(0x82) is byte[] d && d.Length > 0 ? d[0] : (byte)0;

        private static string Describe(Enum e)
        {
            var f = e.GetType().GetField(e.ToString());
            var a = f == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(f, typeof(DescriptionAttribute));
            return a != null ? a.Description : e.ToString();
        }

        public byte[] DATA { get; }

        public short FileSize => (short)SBConvert.BytesToInt(Tag(0x80) ?? Tag(0x81));

        public ushort FileIDAsShort => (ushort)SBConvert.BytesToInt(Tag(0x83));

        public string FileIDAsString => SBConvert.HexValuesToHexString(Tag(0x83));

        public byte ShortEF => Tag(0x88) is byte[] s && s.Length > 0 ? s[0] : (byte)0;

        public string ShortEFAsString => SBConvert.HexValuesToHexString(Tag(0x88));

        public LifeCycleStatus LifeCycle => (LifeCycleStatus)(Tag(0x8A) is byte[] l && l.Length > 0 ? l[0] : 0);

        public string LifeCycleAsString => Describe(LifeCycle);

        public InternalFileType FileType => Tag(0x85) is byte[] p && p.Length > 0 ? (InternalFileType)p[0] : InternalFileType.DataFile;

        public string FileTypeAsString => Describe(FileType);

        /// <summary>
        /// The descriptor byte as text: "DF", or the structure (FileDescriptor) of an EF.
        /// </summary>
        public string TypeAsString => Descriptor == 0x38 ? "DF" : ((FileDescriptor)Descriptor).ToString();

        public bool isBinaryFile => (Descriptor & 0x07) == 0x01;

        public bool isRecord => (Descriptor & 0x07) > 0x01;

        public short RecordSize => Tag(0x82) is byte[] d && d.Length > 3 ? (short)(d.Length > 4 ? d[2] << 8 | d[3] : d[2]) : (short)0;

        public byte RecordCount => Tag(0x82) is byte[] d && d.Length > 3 ? d[d.Length - 1] : (byte)0;

        public bool isKeyFile => Tag(0x85) is byte[] p && p.Length > 1 && (p[1] & 1) != 0;

        public bool isPasswordFile => Tag(0x85) is byte[] p && p.Length > 1 && (p[1] & 2) != 0;

        public string AIDAsString => SBConvert.HexValuesToHexString(Tag(0x84));

        /// <summary>
        /// The access rules (AB, or the proprietary 86 of QUANEVIO 2); null when the FCP has none.
        /// </summary>
        public AccessRuleObject AccessRules
        {
            get
            {
                int tag = fcp != null && fcp.hasSubObject(0xAB) ? 0xAB : 0x86;
                return fcp != null && fcp.hasSubObject(tag) ? new AccessRuleObject(fcp.getSubObject(tag)) : null;
            }
        }
    }
}
