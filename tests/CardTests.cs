using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using libPCSC;
using libSmartCard;
using libSmartCard.SmartCards;
using libSmartCard.Types;
using libSmartCard.Utility;
using Xunit;

namespace Security.Tests;

/// <summary>The card core (libSmartCard) against the stand-in card in a vpcd reader.</summary>
[Collection("StandInCard")]
public class CardTests
{
    // The factory picks the card class from the ATR; the card reads its type (EF.DIR or card
    // number), its number (EF.GDO) and its applications (EF.DIR) from the card.
    [Theory]
    [InlineData("quanevio4-idlm.xml", typeof(SmartCard_QUANEVIO4), "QUANEVIO 4 IDLM", "89490000000040000001",
                "D2760000030C01 TCKEY V1.1|D2760000030D01 EXTKEY V1.2|D2760000030B01 |A000000063504B43532D3135 ")]
    [InlineData("idkey-1.0.xml", typeof(SmartCard_QUANEVIO3), "IDKey 1.0", "89490000000030000001",
                "D2760000030C01 TCKEY V1.0|4D534350 MSCP")]
    [InlineData("hba.xml", typeof(SmartCard_HBA_Base), "elektronischer Arztausweis", "80276001080000000001",
                "D27600014601 |D27600006601 ")]
    public void CardOfEachProfile(string profile, Type cardClass, string type, string number, string apps)
    {
        using var standIn = new StandInCard(profile);
        var factory = new CardFactory(false);
        var item = factory.ListReaders().Single(r => r.ReaderName == standIn.Reader);
        Assert.True(item.IsAvailable);
        Assert.Equal(cardClass == typeof(SmartCard_HBA_Base), item.IsHBA);
        Assert.Equal(cardClass != typeof(SmartCard_HBA_Base), item.IsQUANEVIO);

        SmartCard card = factory.getCard(standIn.Reader);
        Assert.IsType(cardClass, card);
        Assert.Equal(type, card.getCardType());
        Assert.Equal(number, card.getCardNumber());
        Assert.Equal(apps, string.Join("|", card.ListApplications().Select(a => a.AID + " " + a.Name)));
    }

    // A transparent EF longer than one READ/UPDATE BINARY block and a record EF: created from the
    // FCP the card class builds, written, read back; the FCP the card returns parses to the same.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void FileRoundTrip(bool record)
    {
        using var standIn = new StandInCard("quanevio4-idlm.xml");
        SmartCard card = new CardFactory(false).getCard(standIn.Reader);
        Assert.True(card.SelectApplicationbyAppID("D2760000030C01").Success);
        byte[] data = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();
        FCP fcp = record
            ? card.createRecordFCP(0, 0x5F01, 32, 4, 0, FileDescriptor.LinearVariable, LifeCycleStatus.OperationalActivated,
                                   InternalFileType.EF_KeyD, true, false, ACL.QUANEVIO3_ALL)
            : card.createBinaryFCP((short)data.Length, 0x5F02, 0, LifeCycleStatus.OperationalActivated,
                                   InternalFileType.DataFile, false, true, ACL.QUANEVIO3_ALL);
        Assert.True(card.createFile(fcp).Success);

        if (record)
        {
            Assert.True(card.appendRecord(data.Take(20).ToArray()).Success);
            Assert.True(card.appendRecord(data.Take(5).ToArray()).Success);
            Assert.True(card.updateRecord(2, data.Skip(40).Take(32).ToArray()).Success);
            Assert.Equal(data.Take(20), card.readRecord(1).Response);
            Assert.Equal(data.Skip(40).Take(32), card.readRecord(2).Response);
            Assert.False(card.readRecord(3).Success);
        }
        else
        {
            Assert.True(card.writeBinaryFile(data).Success);
            Assert.Equal(data, card.readBinaryFile().Response);
            Assert.Equal(data.Take(10), card.readBinaryFile(10).Response);
        }

        FCP back = card.getFCPFromData(card.SelectFilebyID(record ? "5F01" : "5F02", eFileInfo.FCP).Response);
        Assert.Equal(record ? "5F01" : "5F02", back.FileIDAsString);
        Assert.Equal(record, back.isRecord);
        Assert.Equal(!record, back.isBinaryFile);
        Assert.Equal(record ? 32 : 300, record ? back.RecordSize : back.FileSize);
        Assert.Equal(record ? (byte)4 : (byte)0, back.RecordCount);
        Assert.Equal(record ? InternalFileType.EF_KeyD : InternalFileType.DataFile, back.FileType);
        Assert.Equal(record, back.isKeyFile);
        Assert.Equal(!record, back.isPasswordFile);
        Assert.Equal(LifeCycleStatus.OperationalActivated, back.LifeCycle);
        Assert.True(back.AccessRules.EveryOneRead());
    }

    // A missing file: SELECT comes back failed with 6A82; reading a key
    // status from a missing KeyD file throws, and the card stays usable.
    [Theory]
    [InlineData("fid")]
    [InlineData("keyd")]
    public void SelectMissingFile(string how)
    {
        using var standIn = new StandInCard("quanevio4-idlm.xml");
        SmartCard card = new CardFactory(false).getCard(standIn.Reader);
        if (how == "keyd")
        {
            Assert.Throws<SmartCardException>(() => card.getGlobalKeyStatus(0x01, 0x5FFF));
        }
        else
        {
            CardResponse cr = card.SelectFilebyID("5FFF", eFileInfo.FCP);
            Assert.False(cr.Success);
            Assert.Equal(0x6A82, cr.SW & 0xFFFF);
        }
        Assert.True(card.SelectMF().Success);
    }

    // Transactions nest: the card stays locked for other connections until the outer End.
    [Fact]
    public async Task NestedTransactions()
    {
        using var standIn = new StandInCard("quanevio4-idlm.xml");
        var factory = new CardFactory(false);
        SmartCard a = factory.getCard(standIn.Reader), b = factory.getCard(standIn.Reader);
        a.BeginTransaction();
        a.BeginTransaction();
        a.EndTransaction();
        Task<byte[]> other = Task.Run(() => b.Transmit(new byte[] { 0x00, 0xA4, 0x00, 0x0C, 0x02, 0x3F, 0x00 }));
        Assert.NotSame(other, await Task.WhenAny(other, Task.Delay(1000)));
        a.EndTransaction();
        Assert.Same(other, await Task.WhenAny(other, Task.Delay(5000)));
        Assert.Equal(new byte[] { 0x90, 0x00 }, await other);
    }

    // A successful answer names the instruction it answers: SELECT (sent as an APDU) and READ BINARY
    // (put together from its blocks).
    [Fact]
    public void ResponseInstruction()
    {
        using var standIn = new StandInCard("quanevio4-idlm.xml");
        SmartCard card = new CardFactory(false).getCard(standIn.Reader);
        Assert.Equal(0xA4, card.SelectFilebyID("2F02").Instruction);
        Assert.Equal(0xB0, card.readBinaryFile().Instruction);
    }

    // A QUANEVIO 2 card with a transparent EF.DIR: its applications are the 61 entries the file holds.
    [Fact]
    public void TransparentEfDir()
    {
        using var standIn = new StandInCard("quanevio4-idlm.xml");
        SmartCard card = new CardFactory(false).getCard(standIn.Reader);
        byte[] dir = HelperClass.HexStringToByte("610A4F05D276000001500141");
        Assert.True(card.SelectMF().Success);
        Assert.True(card.createFile(card.createBinaryFCP((short)dir.Length, 0x2F10, 0, LifeCycleStatus.OperationalActivated,
                                                         InternalFileType.DataFile, false, false, ACL.QUANEVIO3_ALL)).Success);
        Assert.True(card.writeBinaryFile(dir).Success);
        SmartCard q2 = new SmartCard_QUANEVIO2(new pcscWrapper().EstablishContext(), standIn.Reader, typeof(pcscWrapper));
        Assert.Equal("D276000001 A", string.Join("|", q2.ListApplications(0x2F10).Select(a => a.AID + " " + a.Name)));
    }

    // EF.ATR of an HBA with D3 10 in its last bytes (no T-Systems object): the card is no QUANEVIO card.
    [Fact]
    public void HbaEfAtrWithoutMarkerObject()
    {
        using var standIn = new StandInCard("hba.xml");
        SmartCard card = new CardFactory(false).getCard(standIn.Reader);
        Assert.True(card.SelectMF().Success && card.SelectFilebyID("2F01").Success);
        Assert.True(card.writeBinaryFile(HelperClass.HexStringToByte("000000000000000000000000000000D31054")).Success);
        Assert.False(card.QUANEVIO);
    }

    // PIN.QES (81) reset with the PUK and a new PIN: an HBA keeps it in D27600006601, an SMC-B
    // (Institutionskarte, card number 8027600173..) in D27600014607; the new PIN then verifies there.
    [Theory]
    [InlineData(0x08, "D27600006601")]
    [InlineData(0x73, "D27600014607")]
    public void ResetQesPin(byte cardKind, string app)
    {
        using var standIn = new StandInCard("hba.xml");
        SmartCard card = new CardFactory(false).getCard(standIn.Reader);
        Assert.True(card.SelectMF().Success && card.SelectFilebyID("2F02").Success);
        Assert.True(card.writeBinaryFile(new[] { cardKind }, 6).Success);
        card.getCardType();
        Assert.True(card.resetPin(0x81, Encoding.ASCII.GetBytes("12345678"), Encoding.ASCII.GetBytes("654321")).Success);
        Assert.True(card.SelectApplicationbyAppID(app).Success);
        Assert.True(card.Login(0x81, Encoding.ASCII.GetBytes("654321")).Success);
    }

    // The card reader fails while a script line is sent (the card is gone): the script reports failure.
    [Fact]
    public void ScriptWithFailedTransmit()
    {
        SmartCard card;
        using (var standIn = new StandInCard("quanevio4-idlm.xml"))
            card = new CardFactory(false).getCard(standIn.Reader);
        Assert.False(new SmartAPDU(new[] { "send:00A4000C023F00" }, card).SendCommands());
    }

    // A PIN reset by a PIN of a product further down the table, both products on the card.
    [Fact]
    public void PinResetByLaterProduct()
    {
        var ds = new DataSet();
        ds.ReadXml(new StringReader(
            "<PinHandling><Product quanevio='4' minor='0' aid='D2760000030D01' name='EXTKEY V1.2'><Pin id='81' name='PW.Ext' minlen='6' maxlen='12' resetby='01' /></Product>" +
            "<Product quanevio='4' minor='0' aid='D2760000030C01' name='TCKEY V1.1'><Pin id='01' name='Puk' minlen='8' maxlen='8' /></Product></PinHandling>"));
        var pins = new GlobalPins(ds, new[] { new Applications("D2760000030C01", "TCKEY V1.1"), new Applications("D2760000030D01", "EXTKEY V1.2") }, 4, 0);
        Assert.Equal("Puk", pins.getPinInfoByPinId("81").ResetbyName);
    }
}
