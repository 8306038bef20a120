using System;
using libASN1std;
using Xunit;

namespace Security.Tests;

public class Asn1Tests
{
    private static string Hex(byte[] b) => BitConverter.ToString(b).Replace("-", "");

    // INTEGER from int: fewest two's complement octets; a set top bit of a positive value needs a 00 octet.
    [Theory]
    [InlineData(0, "020100")]
    [InlineData(6, "020106")]
    [InlineData(0x80, "02020080")]
    [InlineData(0x100, "02020100")]
    [InlineData(-1, "0201FF")]
    [InlineData(-128, "020180")]
    public void IntegerMinimalTwosComplement(int value, string expected)
    {
        Assert.Equal(expected, Hex(new asn1Integer(value).asArray));
    }

    // Short length form below 0x80, then 81 xx and 82 xx xx; KeyManager's decoders read the field back.
    [Theory]
    [InlineData(0x7F, "047F")]
    [InlineData(0x80, "048180")]
    [InlineData(0x100, "04820100")]
    public void LengthForms(int length, string header)
    {
        byte[] der = new asn1Octetstring(new byte[length]).asArray;
        Assert.Equal(header, Hex(der).Substring(0, header.Length));
        Assert.Equal(length, asn1Utilities.DerLengthDecode(der, 1));
        Assert.Equal(header.Length / 2 - 1, asn1Utilities.DerLenLengthDecode(der, 1));
    }

    // OCTET STRING from hex text: an odd digit count is read with a leading 0 (key ids "0", "1").
    [Theory]
    [InlineData("3F00", "04023F00")]
    [InlineData("1", "040101")]
    [InlineData("123", "04020123")]
    public void OctetStringFromHex(string hex, string expected)
    {
        Assert.Equal(expected, Hex(new asn1Octetstring(hex).asArray));
    }

    // BIT STRING: the unused-bits count comes first; no bits at all is just that count.
    [Theory]
    [InlineData(new byte[] { 0x80 }, 7, "03020780")]
    [InlineData(new byte[] { 0x88 }, 3, "03020388")]
    [InlineData(new byte[0], 0, "030100")]
    public void BitStringUnusedBits(byte[] bits, int unused, string expected)
    {
        Assert.Equal(expected, Hex(new asn1BitString(bits, unused).asArray));
    }

    // A PKCS#15 password object in small: [1] around a nested SEQUENCE, a raw [0] label, and the lengths
    // of every enclosing element grown by what was added after construction.
    [Fact]
    public void ChoiceAndNestedSequence()
    {
        var attrs = new asn1Sequence(new asn1Enumerated(new byte[] { 1 }), new asn1Integer(6));
        attrs.Add(new asn1Sequence(new asn1Octetstring("3F00")));
        var choice = new asn1Choice(1);
        choice.Add(attrs);
        var label = new asn1Unspecific(0x80);
        label.setData(new byte[] { 0x41 });
        var outer = new asn1Sequence(asn1Integer.v1(), label);
        outer.Add(choice);

        Assert.Equal("3016" + "020100" + "800141" + "A10E" + "300C" + "0A0101" + "020106" + "3004" + "04023F00", Hex(outer.asArray));
        Assert.Equal(24, outer.Length);
    }
}
