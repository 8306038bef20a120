namespace libPCSC;

/// <summary>ASN.1 bit string content; bit 0 is the most significant bit of the first byte.</summary>
public class BitString
{
    private readonly bool[] bits;

    /// <summary>bitCount bits, all 0.</summary>
    public BitString(int bitCount)
    {
        bits = new bool[bitCount];
    }

    /// <summary>Bits from a string of '0'/'1' characters ("" = no bits).</summary>
    public BitString(string bits)
    {
        this.bits = new bool[bits.Length];
        for (int i = 0; i < bits.Length; i++)
            this.bits[i] = bits[i] == '1';
    }

    /// <summary>Sets bit number bit (0 = MSB of byte 0).</summary>
    public void Set(int bit)
    {
        bits[bit] = true;
    }

    /// <summary>The bits packed MSB first, ceil(bits/8) bytes.</summary>
    public byte[] GetBytes()
    {
        byte[] result = new byte[(bits.Length + 7) / 8];
        for (int i = 0; i < bits.Length; i++)
            if (bits[i])
                result[i / 8] |= (byte)(0x80 >> (i % 8));
        return result;
    }
}
