using System;
using System.Diagnostics;
using System.Globalization;
using System.Text;

namespace libPCSC;

/// <summary>Static conversion and platform helpers shared by the card libraries.</summary>
public static class HelperClass
{
    private static readonly bool runningOnMono = Type.GetType("Mono.Runtime") != null;

    /// <summary>True when the program runs under Mono (checked once).</summary>
    public static bool IsRunningOnMono() => runningOnMono;

    /// <summary>Debug trace for macOS runs; cheap and never throws.</summary>
    public static void DebugMac(string msg)
    {
        Debug.WriteLine(msg, "DebugMac");
    }

    /// <summary>Hex text to bytes ("3F00" -> 3F 00); case-insensitive, whitespace ignored, odd length left-padded with '0'.</summary>
    public static byte[] HexStringToByte(string hex)
    {
        if (hex == null)
            return new byte[0];
        var sb = new StringBuilder(hex.Length + 1);
        foreach (char c in hex)
            if (!char.IsWhiteSpace(c))
                sb.Append(c);
        if (sb.Length % 2 != 0)
            sb.Insert(0, '0');
        byte[] result = new byte[sb.Length / 2];
        for (int i = 0; i < result.Length; i++)
            result[i] = byte.Parse(sb.ToString(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        return result;
    }

    /// <summary>Bytes to upper-case hex, two characters per byte, no separators; null gives "".</summary>
    public static string HexValuesToHexString(byte[] b)
    {
        if (b == null)
            return "";
        var sb = new StringBuilder(b.Length * 2);
        foreach (byte v in b)
            sb.Append(v.ToString("X2"));
        return sb.ToString();
    }

    /// <summary>Bytes to text one character per byte (Latin-1); null gives "".</summary>
    public static string HexValuesToString(byte[] b)
    {
        if (b == null)
            return "";
        var sb = new StringBuilder(b.Length);
        foreach (byte v in b)
            sb.Append((char)v);
        return sb.ToString();
    }

    /// <summary>Text to the upper-case hex of its one-byte characters ("AB" -> "4142").</summary>
    public static string StringToHexString(string s) => HexValuesToHexString(Encoding.ASCII.GetBytes(s ?? ""));

    /// <summary>Text to its UTF-16LE bytes, no terminator.</summary>
    public static byte[] StringToWHexValues(string s) => Encoding.Unicode.GetBytes(s ?? "");

    /// <summary>High byte of the low word.</summary>
    public static byte HiByte(int v) => (byte)(v >> 8);

    /// <summary>Low byte.</summary>
    public static byte LoByte(int v) => (byte)v;

    /// <summary>Low 16 bits as a signed short (0xC000 -> -16384).</summary>
    public static short LoWord(int v) => unchecked((short)(v & 0xFFFF));

    /// <summary>Word from high and low byte.</summary>
    public static short MakeWord(byte hi, byte lo) => unchecked((short)((hi << 8) | lo));

    /// <summary>Same length and content; two nulls are equal.</summary>
    public static bool EqualArray(byte[] a, byte[] b)
    {
        if (a == null || b == null)
            return a == b;
        if (a.Length != b.Length)
            return false;
        for (int i = 0; i < a.Length; i++)
            if (a[i] != b[i])
                return false;
        return true;
    }

    /// <summary>Right-aligns d in len bytes, filling on the left with pad; d unchanged when not shorter.</summary>
    public static byte[] LeftPad(byte[] d, int len, byte pad)
    {
        if (d.Length >= len)
            return d;
        byte[] result = new byte[len];
        for (int i = 0; i < len - d.Length; i++)
            result[i] = pad;
        Array.Copy(d, 0, result, len - d.Length, d.Length);
        return result;
    }

    /// <summary>Strips the leading bytes equal to v.</summary>
    public static byte[] Trim(byte v, byte[] d)
    {
        int i = 0;
        while (i < d.Length && d[i] == v)
            i++;
        byte[] result = new byte[d.Length - i];
        Array.Copy(d, i, result, 0, result.Length);
        return result;
    }
}
