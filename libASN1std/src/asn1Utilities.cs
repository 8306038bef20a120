using System.Collections.Generic;

namespace libASN1std;

/// <summary>DER length fields.</summary>
public static class asn1Utilities
{
    /// <summary>The length field for len: one octet below 80, else 81 xx, 82 xx xx, ... with the fewest octets.</summary>
    internal static byte[] DerLengthEncode(int len)
    {
        if (len < 0x80)
            return new[] { (byte)len };
        var b = new List<byte>();
        for (int l = len; l > 0; l >>= 8)
            b.Insert(0, (byte)l);
        b.Insert(0, (byte)(0x80 | b.Count));
        return b.ToArray();
    }

    /// <summary>The length value of the field starting at d[pos]: 7F gives 127, 81 80 gives 128, 82 01 00 gives 256.</summary>
    public static int DerLengthDecode(byte[] d, int pos)
    {
        if (d[pos] < 0x80)
            return d[pos];
        int len = 0;
        for (int i = 1; i <= (d[pos] & 0x7F); i++)
            len = (len << 8) | d[pos + i];
        return len;
    }

    /// <summary>How many octets the length field starting at d[pos] takes: 1, or 1 + n for the form 8n.</summary>
    public static int DerLenLengthDecode(byte[] d, int pos)
    {
        return d[pos] < 0x80 ? 1 : 1 + (d[pos] & 0x7F);
    }
}

/// <summary>Bit tests on single octets.</summary>
public static class asn1
{
    /// <summary>True when bit number bit of b is set; bit 7 is the most significant.</summary>
    public static bool CheckBitSet(byte b, int bit)
    {
        return ((b >> bit) & 1) == 1;
    }
}
