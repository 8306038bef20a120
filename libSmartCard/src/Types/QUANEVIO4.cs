/*
 * Declares the value types shared by the card classes. These are enums for life-cycle states,
 * internal file types, card info selectors, APDU header bytes, file descriptors, access condition
 * tags and bitmaps, PKCS #15 flags, PIN verification results, output kinds, VFS flags and file
 * access rights, plus the AccessConditions interface and the SmartAPDUOutputHandler delegate.
 * Nothing here holds state or runs logic. Several enums attach display text through
 * System.ComponentModel.Description, and several define alias members that share a value with
 * another member. The first group lives in libSmartCard.Types and the rest in
 * libSmartCard.Utility.
 */
using System;
using libSmartCard.Utility;
using libPCSC;

namespace libSmartCard.Types
{
    #region SmartCard responded by DotNet

    /// <summary>
    /// Values are not contiguous: 2 and 6 to 0x0B have no member, so a status of 2 casts to an
    /// unnamed value whose ToString is "2". Activated and Initialisation share numbers and
    /// Description texts with OperationalActivated and IinitialisationState, so either name maps to
    /// the same text. Enum.ToString may return either name for those values.
    /// </summary>
    public enum LifeCycleStatus
    {
        [System.ComponentModel.Description("Unknown State")]
        Unknown = 0,
        [System.ComponentModel.Description("Creation State")]
        CreationState = 1,
        [System.ComponentModel.Description("Initialisation State")]
        IinitialisationState = 3,
        [System.ComponentModel.Description("Operational Deactivated")]
        OperationalDeactivated = 4,
        [System.ComponentModel.Description("Operational Activated")]
        OperationalActivated = 5,
        [System.ComponentModel.Description("Termination State")]
        TerminationState = 0x0C,
        [System.ComponentModel.Description("Operational Activated")]
        Activated = OperationalActivated,
        [System.ComponentModel.Description("Initialisation State")]
        Initialisation = IinitialisationState
    }

    /// <summary>
    /// Unknown is -1, outside the 0 to 0x0C range of the named file types, and EFKeyDF is an alias
    /// of EF_KeyD with value 5.
    /// </summary>
    public enum InternalFileType
    {
        [System.ComponentModel.Description("Unknown Internal File Type")]
        Unknown = -1,
        [System.ComponentModel.Description("Data File")]
        DataFile = 0,
        [System.ComponentModel.Description("EF_ATR File")]
        EF_ATR = 1,
        [System.ComponentModel.Description("EF_GDO File")]
        EF_GDO = 2,
        [System.ComponentModel.Description("EF_TranslateDO File")]
        EF_TranslateDO = 3,
        [System.ComponentModel.Description("EF_Key File")]
        EF_Key = 4,
        [System.ComponentModel.Description("EF_KeyD File")]
        EF_KeyD = 5,
        [System.ComponentModel.Description("EF_PWD File")]
        EF_PWD = 6,
        [System.ComponentModel.Description("EF_PWDD File")]
        EF_PWDD = 7,
        [System.ComponentModel.Description("EF_CERTD File")]
        EF_CERTD = 8,
        [System.ComponentModel.Description("EF_DO File")]
        EF_DO = 9,
        [System.ComponentModel.Description("EF_FCI File")]
        EF_FCI = 0x0A,
        [System.ComponentModel.Description("EF_Rule File")]
        EF_Rule = 0x0B,
        [System.ComponentModel.Description("EF_SE File")]
        EF_SE = 0x0C,
        [System.ComponentModel.Description("EF_KeyD File")]
        EFKeyDF = EF_KeyD
    }

    /// <summary>
    /// Selectors are numbered 1 to 6; 0 has no member.
    /// </summary>
    public enum CardInfo
    {
        DirList = 1,
        FileList = 2,
        SFIList = 3,
        MemSize = 4,
        FreeMem = 5,
        VersionInfo = 6
    }
    #endregion 

    /// <summary>
    /// Each value is a single bit, so they can be ORed into a mask of header bytes: CLA | INS gives
    /// 12, and all four give 15.
    /// </summary>
    public enum APDUBytes
    {
        CLA = 8,
        INS = 4,
        P1 = 2,
        P2 = 1
    }

    #region QUANEVIO Specific Descriptors
    /// <summary>
    /// StructuredVariableLength shares 0x04 with LinearVariable, and LinearVariableLocal at 0x14
    /// lies outside the 0x01 to 0x07 run.
    /// </summary>
    public enum FileDescriptor
    {
        Transparent = 0x01,
        LinearFixed = 0x02,
        LinearFixedTLV = 0x03,
        LinearVariable = 0x04,
        LinearVariableTLV = 0x05,
        ZyklischFixed = 0x06,
        ZyklischFixedTLV = 0x07,
        LinearVariableLocal = 0x14,
        StructuredVariableLength = LinearVariable
    }

    /// <summary>
    /// Members are numbered implicitly from 0 for NoCondition to 7 for Never.
    /// </summary>
    public enum ConditionType
    {
        NoCondition,
        EveryOne,
        Password,
        Authentication,
        SM,
        MAC,
        Signature,
        Never
    }

    /// <summary>
    /// Tag bytes are grouped by the regions: 0x80 to 0x97 for single condition types, 0xA0 to 0xAF
    /// for the complex forms, and 0xB4 to 0xB8 for secure messaging.
    /// </summary>
    public enum AccessTags : byte
    {
        #region Condition Type
        BitMap = 0x80,
            
        Reference = 0x83,

        Always = 0x90,

        UsageQualifier = 0x95,

        Never = 0x97,
        #endregion

        #region Complex
        LogicalOR = 0xA0,

        Authentication = 0xA4,

        LogicalNOT = 0xA7,

        LogicalAND = 0xAF,
        #endregion

        #region SM-specific
        SMMac = 0xB4,

        SMSignature = 0xB6,

        SMEncryption = 0xB8,
        #endregion
    }

    /// <summary>
    /// Single-bit rights from 0x01 to 0x40 that OR into one byte, for example CreateDF | CreateEF
    /// is 0x06; bit 0x80 has no member.
    /// </summary>
    public enum AMDFBitMap : byte
    {
        DeleteSelf = 0x40,
        TerminateDF = 0x20,
        Activate = 0x10,
        Deactivate = 0x08,
        CreateDF = 0x04,
        CreateEF = 0x02,
        DeleteChild = 0x01
    }

    /// <summary>
    /// Same bit layout as AMDFBitMap with file-level meanings; Update | ReadSearch is 0x03.
    /// </summary>
    public enum AMEFBitMap : byte
    {
        DeleteSelf = 0x40,
        Terminate = 0x20,
        Activate = 0x10,
        Deactivate = 0x08,
        AppendRecord = 0x04,
        Update = 0x02,
        ReadSearch = 0x01
    }
    #endregion

    #region access conditions

    public interface AccessConditions
    {
        /// <summary>
        /// Checks if the access is contained in the list of access conditions.
        /// </summary>
        /// <param name="AccessType"></param>
        /// <param name="AccessData"></param>
        /// <returns>true: Access is granted; false: Acess is not granted</returns>
        bool Access(ACUsageQualifiers AccessType, Byte[] AccessData);

        /// <summary>
        /// Returns true, if the AccessCondition NEVER_ACCESS is used in the list of the AccessRule 
        /// </summary>
        /// <returns>true: Access By Never_Access; false: No Access by never_Access in AccessConditions</returns>
        bool NeverAccess();

        /// <summary>
        /// Returns true, if the AccessCondition EVERY_ACCESS is used in the list of the AccessRule 
        /// </summary>
        /// <returns>true: Access By EVERY_ACCESS; false: No Access By EVERY_ACCESS</returns>
        bool EverAccess();

        /// <summary>
        /// These members report the kind of condition and the usage qualifier it applies to; getTLV
        /// returns the condition as a TLVObject.
        /// </summary>
        ConditionType getConditionType();
        ACUsageQualifiers getQualifier();

        TLVObject getTLV();
    }


    /// <summary>
    /// Mutual 0x30 equals Command | Response (0x10 | 0x20), so a mask test for either bit also
    /// matches Mutual.
    /// </summary>
    public enum ACUsageQualifiers
    {
        Invalid = 0,
        Password = 0x08,
        Command = 0x10,
        Response = 0x20,
        Mutual = 0x30,
        Authentication = 0x80 //Externe authentisierung
    }


    #endregion
}

namespace libSmartCard.Utility
{
    #region PKCS #15 



    /// <summary>
    /// These are bit flags; PRIVATE | MODIFIABLE is 0x3.
    /// </summary>
    public enum PKCS15CommonFlags : uint
    {
        PRIVATE = 0x1,
        MODIFIABLE = 0x2
    }

    /// <summary>
    /// Each value is one bit per operation from 0x1 to 0x400; READ | UPDATE | EXECUTE gives 0x7.
    /// </summary>
    public enum PKCS15AccessRuleMode : uint
    {
        READ = 0x1,
        UPDATE = 0x2,
        EXECUTE = 0x04,
        DELETE = 0x08,
        ATTRIBUTE = 0x10,
        PSO_CDS = 0x20,
        PSO_VERIFY = 0x40,
        PSO_DECRYPT = 0x80,
        PSO_ENCRYPT = 0x100,
        INT_AUTH = 0x200,
        EXT_AUTH = 0x400
    }

    /// <summary>
    /// Values are consecutive indices from 0 to 9, not bit flags.
    /// </summary>
    public enum PKCS15KeyPathes : uint
    {
        DF085341 = 0x00,
        DF085342 = 0x01,
        DF085343 = 0x02,
        DF085344 = 0x03,
        DF085345 = 0x04,
        DF085346 = 0x05,
        DF085347 = 0x06,
        DF085348 = 0x07,
        DF08534A = 0x08,
        DF075344 = 0x09
    }

    /// <summary>
    /// These are plain codes 0 to 4, not flags, so only one applies at a time.
    /// </summary>
    public enum PKCS15PinType : uint
    {
        BCD = 0x00,
        ASCII_NUMERIC = 0x01,
        UTF8 = 0x02,
        HALFNIBBLE_BCD = 0x03,
        ISO9564_1 = 0x04
    }

    /// <summary>
    /// Twelve single-bit flags from 0x1 to 0x800; INITIALIZED | NEEDS_PADDING is 0x30.
    /// </summary>
    public enum PKCS15PinFlags : uint
    {
        CASE_SENSITIVE = 0x1,
        LOCAL = 0x2,
        CHANGE_DISABLED = 0x4,
        UNBLOCK_DISABLED = 0x8,
        INITIALIZED = 0x10,
        NEEDS_PADDING = 0x20,
        UNBLOCKING_PIN = 0x40,
        SO_PIN = 0x80,
        DISABLE_ALLOW = 0x100,
        INTEGRITY_PROTECTED = 0x200,
        CONFIDENTIALITY_PROTECTED = 0x400,
        EXCHANGE_REF_DATA = 0x800
    }

    /// <summary>
    /// These are bit flags; READONLY | LOGIN_REQUIRED is 0x3.
    /// </summary>
    public enum PKCS15TokenInfoFlags : uint
    {
        READONLY = 0x1,
        LOGIN_REQUIRED = 0x2,
        PRN_GENERATION = 0x4,
        EID_COMPLIANT = 0x8
    }

    public enum PKCS15KeyIdentifiers : uint
    {
        IssuerAndSerialNumber = 1,
        SubjectKeyIdentifier = 2,
        IssuerAndSerialNumberHash = 3,
        SubjectKeyHash = 4,
        IssuerKeyHash = 5
    }

    /// <summary>
    /// All known and used versions of PKCS #15
    /// </summary>
    public enum PKCS15VersionInfo : uint
    {
        /// <summary>
        /// The stored value is one less than the version number, so v1 is 0x00 and v3 is 0x02.
        /// </summary>
        v1 = 0x00,
        v2 = 0x01,
        v3 = 0x02
    }

    /// <summary>
    /// Bit flags up to 0x200, so a combination can need more than one byte: SIGN | NONREPUDIATION
    /// is 0x204.
    /// </summary>
    public enum PKCS15KeyUsage : uint
    {
        ENCRYPT = 0x1,
        DECRYPT = 0x2,
        SIGN = 0x04,
        SIGNRECOVER = 0x08,
        WRAP = 0x10,
        UNWRAP = 0x20,
        VERIFY = 0x40,
        VERIFYRECOVER = 0x80,
        DERIVE = 0x100,
        NONREPUDIATION = 0x200
    }



    #endregion

    #region PIN Verify Types


    /// <summary>
    /// Ok to UnknownError run from 0 to 7. The upper-case names reuse those values except UNKNOWN,
    /// BLACKLISTED and SIMILAR, which take 10, 8 and 9.
    /// </summary>
    public enum PinVerifyReturn
    {
        //Verify return codes
        Ok = 0,
        ToShort = 1,
        ToLong = 2,
        RuledOut = 3,
        NotInitialized = 4,
        RuleDisabled = 5,
        NoRules = 6,
        UnknownError = 7,
        // Spellings of the PIN handling screens; BLACKLISTED, SIMILAR and UNKNOWN are not returned by any rule yet.
        SUCCESS = Ok,
        TOSHORT = ToShort,
        KEYBOARDSEQUENCE = RuledOut,
        GENERALERROR = UnknownError,
        UNKNOWN = 10,
        BLACKLISTED = 8,
        SIMILAR = 9
    }

    public enum PinRuleType
    {
        RegEx = 0,
        Methode = 1,
        AlwaysOk = 2
    }



    #endregion

    #region Outputtypes
    /// <summary>
    /// Handler shape for output events: the sender plus a SmartAPDUEventArgs.
    /// </summary>
    public delegate void SmartAPDUOutputHandler(object sender, SmartAPDUEventArgs e);

    /// <summary>
    /// Implicit values run from 0 to 6 in declared order, so Timer is 5 and ClearLog is 6.
    /// </summary>
    public enum OutputType : int
    {
        Comment, Command, Resonse, CommandError, ResponseError, Timer, ClearLog
    }
    #endregion

    /// <summary>
    /// Single-bit flags; VFS_FLAGS_INVISIBLE | VFS_FLAGS_DIRECTORY is 0x0009.
    /// </summary>
    public enum quanevioVFSFlags : int
    {
        VFS_FLAGS_INVISIBLE = 0x0001,
        VFS_FLAGS_INITIALSTATE = 0x0002,
        VFS_FLAGS_CERTIFICATE = 0x0004,
        VFS_FLAGS_DIRECTORY = 0x0008,
        VFS_FLAGS_NOCACHE = 0x0010
    }

    /// <summary>
    /// These are ordinal codes 0 to 6, not flags, so two rights cannot be ORed into one value.
    /// </summary>
    public enum FileAccessRigths : int
    {
        InvalidAc = 0, //Invalid Access Control
        EveryoneReadUserWriteAc = 1,
        UserWriteExecuteAc = 2,
        EveryoneReadAdminWriteAc = 3,
        UnknownAc = 4,
        UserReadWriteAc = 5,
        AdminReadWriteAc = 6
    }
}
