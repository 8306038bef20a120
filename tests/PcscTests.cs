using System.Linq;
using libPCSC;
using Xunit;

namespace Security.Tests;

// The stand-in card occupies a vpcd reader, so tests using it must not run side by side.
[Collection("StandInCard")]
public class PcscTests
{
    // List the readers, connect to the stand-in card, read its ATR, SELECT the MF and READ BINARY EF 2F02;
    // the empty reader refuses a connect.
    [Fact]
    public void RoundTripThroughPcsc()
    {
        using var card = new StandInCard("quanevio4-idlm.xml");
        var pcsc = new pcscWrapper();
        nuint context = pcsc.EstablishContext();
        try
        {
            Assert.Contains(card.Reader, pcsc.ListReaders(context));
            var state = pcsc.GetReaderStates(context).Single(r => r.Reader == card.Reader);
            Assert.True(state.CardPresent);

            nuint hCard = pcsc.Connect(context, card.Reader, out nuint protocol);
            string atr = HelperClass.HexValuesToHexString(pcsc.GetATR(hCard));
            Assert.Equal("3B8A015155414E4556494F040091", atr);
            Assert.Equal(atr, HelperClass.HexValuesToHexString(state.ATR));

            string send(string apdu) => HelperClass.HexValuesToHexString(pcsc.Transmit(hCard, HelperClass.HexStringToByte(apdu), protocol));
            Assert.Equal("9000", send("00A4000C023F00"));
            Assert.Equal("9000", send("00A4020C022F02"));
            Assert.Equal("5A0A894900000000400000019000", send("00B0000000"));
            pcsc.Disconnect(hCard, false);

            // The other reader is empty: connecting fails with a PC/SC error, not a crash.
            var e = Assert.Throws<pcscException>(() => pcsc.Connect(context, StandInCard.Reader1, out _));
            Assert.Equal(pcscWrapper.SCARD_E_NO_SMARTCARD, e.ErrorCode);
        }
        finally
        {
            pcsc.ReleaseContext(context);
        }
    }

    // Odd length is left-padded ("800" = 2048 bits -> 08 00), case is ignored, null bytes give "".
    [Theory]
    [InlineData("800", "0800")]
    [InlineData("3f00", "3F00")]
    [InlineData("0", "00")]
    [InlineData(null, "")]
    public void HexStringRules(string hex, string expected)
    {
        byte[] bytes = hex == null ? null : HelperClass.HexStringToByte(hex);
        Assert.Equal(expected, HelperClass.HexValuesToHexString(bytes));
    }

    // Short form below 0x80, then 81 xx and 82 xx xx; the parser reads back what the builder wrote.
    [Theory]
    [InlineData(5, "0405")]
    [InlineData(200, "0481C8")]
    [InlineData(300, "0482012C")]
    public void TlvLengthForms(int length, string header)
    {
        byte[] tlv = TLVObject.generateTLVObject((byte)0x04, new byte[length]);
        Assert.StartsWith(header, HelperClass.HexValuesToHexString(tlv));

        var parsed = new TLVObject(tlv.Concat(new byte[] { 0xFF, 0xFF }).ToArray());
        Assert.Equal(0x04, parsed.Tag);
        Assert.Equal(length, parsed.Value.Length);
        Assert.Equal(tlv.Length, parsed.LenTLV);
    }

    // Children are the direct TLVs of a constructed tag (7F49 is a two-byte tag); an absent tag gives null.
    [Theory]
    [InlineData("300AA10503030001020401FF", new[] { 0xA1, 0x03 }, "000102")]
    [InlineData("300AA10503030001020401FF", new[] { 0x04 }, "FF")]
    [InlineData("300AA10503030001020401FF", new[] { 0x03 }, null)]
    [InlineData("7F490A8102AABB8204010203048001", new[] { 0x82 }, "01020304")]
    [InlineData("0403300100", new[] { 0x30 }, null)]
    public void TlvNestedSubObjects(string hex, int[] path, string expected)
    {
        TLVObject tlv = new TLVObject(HelperClass.HexStringToByte(hex));
        foreach (int tag in path)
            tlv = tlv?.getSubObject(tag);
        Assert.Equal(expected, tlv == null ? null : HelperClass.HexValuesToHexString(tlv.Value));
    }

    // Bit 0 is the most significant bit of the first byte.
    [Theory]
    [InlineData(8, new[] { 0 }, "80")]
    [InlineData(8, new[] { 0, 4, 6, 7 }, "8B")]
    [InlineData(10, new[] { 9 }, "0040")]
    public void BitStringBitOrder(int count, int[] bits, string expected)
    {
        var bs = new BitString(count);
        foreach (int bit in bits)
            bs.Set(bit);
        Assert.Equal(expected, HelperClass.HexValuesToHexString(bs.GetBytes()));
    }

    // The case 1..4 encodings the card classes build, Le above 255 as short 00, extended Lc/Le.
    [Theory]
    [InlineData("case1", "000C0104")]
    [InlineData("case3", "8054000002AABB")]
    [InlineData("case2", "80AA060000")]
    [InlineData("case4", "00A4020C023F0000")]
    [InlineData("leFFFF", "80AA090000")]
    [InlineData("extended", "002A808600000200000000")]
    public void ApduEncoding(string form, string expected)
    {
        APDU apdu = form switch
        {
            "case1" => new APDU(0x00, 0x0C, 0x01, 0x04),
            "case3" => new APDU(0x80, 0x54, 0x00, 0x00, new byte[] { 0xAA, 0xBB }),
            "case2" => new APDU(0x80, 0xAA, 0x06, 0x00, null, true),
            "case4" => new APDU(0x00, 0xA4, 0x02, 0x0C, new byte[] { 0x3F, 0x00 }, true),
            "leFFFF" => new APDU(0x80, 0xAA, 0x09, 0x00, null, 0xFFFF),
            _ => new APDU(0x00, 0x2A, 0x80, 0x86, new byte[2], true, true),
        };
        Assert.Equal(expected, HelperClass.HexValuesToHexString(apdu.COMMAND));
    }

    // SW only: empty data, 90 00 as a (negative) short; no status at all: SW 0 and not 9000.
    [Theory]
    [InlineData("9000", "", unchecked((short)0x9000), true)]
    [InlineData("01026A82", "0102", (short)0x6A82, false)]
    [InlineData(null, "", (short)0, false)]
    public void ResponseApdu(string raw, string data, short sw, bool ok)
    {
        var r = new RAPDU(raw == null ? null : HelperClass.HexStringToByte(raw));
        Assert.Equal(data, HelperClass.HexValuesToHexString(r.Response));
        Assert.Equal(sw, r.StatusWord);
        Assert.Equal(ok, r.is9000);
    }
}
