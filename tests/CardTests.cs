using System;
using System.Linq;
using System.Threading.Tasks;
using libSmartCard;
using libSmartCard.SmartCards;
using libSmartCard.Types;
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
}
