using System.Globalization;
using System.Linq;
using System.Text;

namespace libASN1std;

/// <summary>SEQUENCE (30).</summary>
public class asn1Sequence : asn1Constructed
{
    public asn1Sequence(params asn1Object[] items) : base(0x30, items)
    {
    }
}

/// <summary>Context-specific constructed [n] (A0 | n) around the added elements, as a CHOICE alternative is tagged.</summary>
public class asn1Choice : asn1Constructed
{
    public asn1Choice(int n) : base(0xA0 | n, new asn1Object[0])
    {
    }
}

/// <summary>INTEGER (02).</summary>
public class asn1Integer : asn1Object
{
    private readonly byte[] content;

    /// <summary>The value in the fewest two's complement octets: 0 gives 00, 128 gives 00 80, -1 gives FF.</summary>
    public asn1Integer(int v) : base(0x02)
    {
        byte[] b = { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
        int skip = 0;
        // A leading 00 or FF octet is dropped while the next octet still carries the same sign bit.
        while (skip < 3 && ((b[skip] == 0x00 && b[skip + 1] < 0x80) || (b[skip] == 0xFF && b[skip + 1] >= 0x80)))
            skip++;
        content = b.Skip(skip).ToArray();
    }

    /// <summary>The content octets as given; a positive value with the top bit set needs its 00 octet from the caller.</summary>
    public asn1Integer(byte[] content) : base(0x02)
    {
        this.content = content;
    }

    /// <summary>Version v1, which is INTEGER 0 (PKCS#15 TokenInfo).</summary>
    public static asn1Integer v1()
    {
        return new asn1Integer(0);
    }

    protected override byte[] Content => content;
}

/// <summary>OCTET STRING (04).</summary>
public class asn1Octetstring : asn1Object
{
    private readonly byte[] content;

    public asn1Octetstring(byte[] v) : base(0x04)
    {
        content = v;
    }

    /// <summary>The octets written as hex text; an odd count of digits gets a leading 0 ("1" gives 01).</summary>
    public asn1Octetstring(string hex) : base(0x04)
    {
        if (hex.Length % 2 != 0)
            hex = "0" + hex;
        content = new byte[hex.Length / 2];
        for (int i = 0; i < content.Length; i++)
            content[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
    }

    protected override byte[] Content => content;
}

/// <summary>BIT STRING (03): the count of unused bits in the last octet, then the octets.</summary>
public class asn1BitString : asn1Object
{
    private readonly byte[] content;

    public asn1BitString(byte[] bits, int unusedBits = 0) : base(0x03)
    {
        content = new[] { (byte)unusedBits }.Concat(bits).ToArray();
    }

    protected override byte[] Content => content;
}

/// <summary>ENUMERATED (0A) with the content octets as given.</summary>
public class asn1Enumerated : asn1Object
{
    private readonly byte[] content;

    public asn1Enumerated(byte[] content) : base(0x0A)
    {
        this.content = content;
    }

    protected override byte[] Content => content;
}

/// <summary>UTF8String (0C).</summary>
public class asn1UTF8string : asn1Object
{
    private readonly byte[] content;

    public asn1UTF8string(string s) : this(Encoding.UTF8.GetBytes(s))
    {
    }

    public asn1UTF8string(byte[] utf8) : base(0x0C)
    {
        content = utf8;
    }

    protected override byte[] Content => content;
}

/// <summary>Any tag with raw content, for example a context-specific [0] label (80) or a SEQUENCE of already encoded elements.</summary>
public class asn1Unspecific : asn1Object
{
    private byte[] content;

    public asn1Unspecific(int tag) : this(tag, new byte[0])
    {
    }

    public asn1Unspecific(int tag, byte[] rawContent) : base(tag)
    {
        content = rawContent;
    }

    public void setData(byte[] d)
    {
        content = d;
    }

    protected override byte[] Content => content;
}
