/*
 * Lays out the reader PIN-verify block with Pack = 1, so its marshalled bytes follow field order
 * with no padding between them.
 */
using System.Runtime.InteropServices;

namespace libPCSC;

/// <summary>PC/SC v2 part 10 PIN_VERIFY_STRUCTURE (packed, little-endian words).</summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct CCID_PIN_VERIFY_STRUCTURE
{
    public byte bTimeOut;
    public byte bTimeOut2;
    public byte bmFormatString;
    public byte bmPINBlockString;
    public byte bmPINLengthFormat;
    public ushort wPINMaxExtraDigit;
    public byte bEntryValidationCondition;
    public byte bNumberMessage;
    public ushort wLangId;
    public byte bMsgIndex;
    /// <summary>
    /// Marshalled inline as exactly three bytes, as SizeConst sets.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
    public byte[] bTeoPrologue;
    public uint ulDataLength;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
    public byte[] abData;
}
