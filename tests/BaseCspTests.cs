using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using libInterface;
using libSmartCard;
using libSmartCard.Types;
using libSmartCard.UI;
using libSmartCard.Utility;
using Microsoft.Win32;
using Xunit;

namespace Security.Tests;

/// <summary>Base CSP plug-ins (005, 006): their views on the stand-in card, and the map-file and container
/// rules they rest on.</summary>
[Collection("StandInCard")]
public class BaseCspTests
{
    // Base CSP 4 (QUANEVIO 4 IDLM): each view of the plug-in, shown on selecting its node, lists what the
    // card's mini-driver files hold (46 container slots, two of them used; the five VFS file entries).
    [Theory]
    [InlineData("MapFile", typeof(libBaseCSP4.ucMapFileView), 46)]
    [InlineData("TSECFile", typeof(libBaseCSP4.ucTSECFileView), 46)]
    [InlineData("FileSystem", typeof(libBaseCSP4.ucFileSystem), 5)]
    [InlineData("CSPConfig", typeof(libBaseCSP4.ucCSPConfig), -1)]
    public void BaseCsp4Views(string node, Type view, int rows)
    {
        using var standIn = new StandInCard("quanevio4-idlm.xml");
        UserControl shown = Shown(new libBaseCSP4.libBaseCSP4(), standIn, node);
        Assert.IsType(view, shown);
        if (rows >= 0)
        {
            // placed on a form as in the program, so that the bound file list gets its rows
            using var form = new Form();
            form.Controls.Add(shown);
            form.CreateControl();
            Assert.Equal(rows, shown.Controls.OfType<DataGridView>().Single().Rows.Count);
        }
    }

    // The default flag: setting container 1 as default clears it on container 0 (CMAP on the card's VFS,
    // 006), and on the MSCP card a new container is activated, made default and invalidated again (005).
    [Fact]
    public void DefaultContainer()
    {
        using (var standIn = new StandInCard("quanevio4-idlm.xml"))
        {
            SmartCard card = new CardFactory(false).getCard(standIn.Reader);
            quanevioVFS.AIDCSP = CSP.AIDCSP11;
            Assert.True(CSPUniCard.setDefaultContainer(1, card));
            MiniDriverContainerInfo[] c = quanevioVFS.readContainerInfo(card);
            Assert.Equal(new byte[] { 1, 3 }, new[] { c[0].myCMAP.Flags, c[1].myCMAP.Flags });
        }
        using (var standIn = new StandInCard("idkey-1.0.xml"))
        {
            SmartCard card = new CardFactory(false).getCard(standIn.Reader);
            ContainerInfo k = ContainerInfo.readContainerInfo(card)[0];
            Assert.False(k.Valid);
            Assert.Equal(0, CSP.activateContainer(k.TSECIndex, card, (short)k.KeySize, k.SignatureKey));
            k = ContainerInfo.readContainerInfo(card)[0];
            Assert.True(k.Valid && k.Default);
            Assert.True(CSP.invalidateContainer(k.Id, card));
            Assert.False(ContainerInfo.readContainerInfo(card)[0].Valid);
        }
    }

    // KeyManager's import path: the RSA key and certificate of a PKCS#12 file (BaseCsp/import.p12, password
    // 1234: a 2048-bit key, a certificate of a usual 823 bytes) go into the first TCKey container of the MSCP
    // card: the certificate over its certificate file, new private and public key files, the key's description
    // record. A certificate without its key is not importable.
    [Fact]
    public void ImportP12IntoContainer()
    {
        using var standIn = new StandInCard("idkey-1.0.xml");
        SmartCard card = new CardFactory(false).getCard(standIn.Reader);
        ContainerInfo c = ContainerInfo.readContainerInfo(card)[0];
        var k = new KeyInfo(false)
        {
            Aid = c.AIDAsString, Id = c.KeyID.ToString("X2"), CertificateFile = c.FileIDCertAsString, CertDeletable = true,
            PrivateKeyFile = c.FileIDPrivate.ToString("X4"), PublicKeyFile = c.FileIDPublic.ToString("X4"), KeyDFile = c.FileIDKeyD.ToString("X4"),
        };
        string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BaseCsp");
        var p12 = new X509Certificate2(Path.Combine(dir, "import.p12"), "1234", X509KeyStorageFlags.Exportable);
        Assert.False(k.Importable(new X509Certificate2(Path.Combine(dir, "import.cer"))));

        Assert.True(card.Login(0, Encoding.ASCII.GetBytes("123456")).Success);
        Assert.True(new KeyManager(card, Languages.German).importP12(k, p12, "1234"));
        Assert.Equal(p12.Thumbprint, CertificateManager.LoadCert(card, k.Aid, k.CertificateFile).Thumbprint);
        byte[] modulus = ((RSA)p12.PublicKey.Key).ExportParameters(false).Modulus;
        Assert.Contains(BitConverter.ToString(modulus), BitConverter.ToString(KeyManager.ReadPublicKeyData(card, k)));
    }

    // KeyManager's key jobs on the MSCP card's first TCKey container. A key generated into new key files
    // fails when the old public key file cannot be deleted (its rules forbid DELETE).
    [Fact]
    public void GeneratedKeyOverUndeletableKeyFile()
    {
        using var standIn = new StandInCard("idkey-1.0.xml");
        SmartCard card = new CardFactory(false).getCard(standIn.Reader);
        var k = new KeyInfo(false) { Aid = "D2760000030C01", Id = "84", PublicKeyFile = "5345", PrivateKeyFile = "5344", KeyDFile = "5349" };
        Assert.True(card.SelectApplicationbyAppID(k.Aid).Success);
        Assert.True(card.createFile(card.createBinaryFCP(0x100, 0x5345, 0, LifeCycleStatus.Activated, InternalFileType.EFKeyDF, false, false, new ACL(0x84, 1, 0xE4, 0x97, 0))).Success);

        Assert.False(new KeyManager(card, Languages.German).GenerateAndInsertRSA(k, 1024));
    }

    // The public key of an EC certificate in the container's certificate file: X and Y of its point.
    [Fact]
    public void PublicKeyFromECCertificate()
    {
        using var standIn = new StandInCard("idkey-1.0.xml");
        SmartCard card = new CardFactory(false).getCard(standIn.Reader);
        var k = new KeyInfo(false) { Aid = "D2760000030C01", CertificateFile = "4331" };
        byte[] cert = libPCSC.HelperClass.HexStringToByte(
            "308201143081BB02145FC00F9DD20FE7F948F38773D951E0904046D41E300A06082A8648CE3D040302300D310B300906035504030C024543301E170D" +
            "3236313231343031353531345A170D3336313231313031353531345A300D310B300906035504030C0245433059301306072A8648CE3D020106082A" +
            "8648CE3D030107034200049455D841507795BF728EE287C66559B5645CBB2C2CEEF1BC67B647162820FFE96BFACB09EABAFA9C2CA03EABDBF7581B" +
            "3229474847DD2FD05A49B483158830D1300A06082A8648CE3D0403020348003045022017CEC33E70A757CF2EC17D8F0775E4F0C771D5B5BEF8A553" +
            "DDA0C26FB95E78F8022100A3058B3CDE2F49FAF6C92D8E0E5118AF3D05F899D273E625BA2681EFD1B58AAC");
        Assert.True(card.SelectApplicationbyAppID(k.Aid).Success && card.SelectFilebyID(k.CertificateFile).Success && card.writeBinaryFile(cert).Success);

        Assert.Equal(new X509Certificate2(cert).GetPublicKey().Skip(1), KeyManager.ReadPublicKeyFromCert(card, k));
    }

    // Deleting the keys of a container whose public key file is already gone leaves the card free for
    // other connections.
    [Fact]
    public async Task DeleteKeysWithoutPublicKeyFile()
    {
        using var standIn = new StandInCard("idkey-1.0.xml");
        var factory = new CardFactory(false);
        SmartCard card = factory.getCard(standIn.Reader), other = factory.getCard(standIn.Reader);
        var k = new KeyInfo(false) { Aid = "D2760000030C01", Id = "84", PublicKeyFile = "5345", PrivateKeyFile = "5344", KeyDFile = "5349" };

        KeyManager.deleteKeys(card, k);
        var select = Task.Run(() => other.SelectMF());
        Assert.Same(select, await Task.WhenAny(select, Task.Delay(5000)));
    }

    static CMAPEntry Entry(string name, byte flags)
    {
        var e = new CMAPEntry();
        Encoding.Unicode.GetBytes(name).CopyTo(e.CMAPData, 0);
        e.CMAPData[CSP.CMAP_FLAGS] = flags;
        return e;
    }

    static CMAPEntry[] Entries(params byte[] flags) =>
        flags.Select((f, i) => f == 0xFF ? default : Entry("C" + i, f)).Concat(new CMAPEntry[46 - flags.Length]).ToArray();

    // Serialize writes whole 86-byte records up to the last valid one (flag bit 1); free or missing
    // slots before it are written as zeros; read back, with or without the 5-byte header, the
    // records keep their slot, name and flags.
    [Theory]
    [InlineData(new byte[] { 3, 0, 1 }, 3)]
    [InlineData(new byte[] { 1, 0xFF, 1, 2 }, 3)]
    [InlineData(new byte[] { 0, 0 }, 0)]
    public void SerializedCmapRecords(byte[] flags, int records)
    {
        byte[] data = new serializedCardCMAPData(Entries(flags)).Serialize();
        Assert.Equal(records * CSP.CMAP_SIZES, data.Length);

        foreach (byte[] stored in new[] { data, new byte[] { 0x04, 0x5E, 0x04, 0x3D, 0x00 }.Concat(data).ToArray() })
        {
            CMAPEntry[] read = new serializedCardCMAPData(stored).Entries;
            Assert.Equal(46, read.Length);
            for (int i = 0; i < records; i++)
            {
                byte expected = flags[i] == 0xFF ? (byte)0 : flags[i];
                Assert.Equal(expected, read[i].Flags);
                if (expected != 0)
                    Assert.Equal("C" + i, read[i].ContainerName.TrimEnd('\0'));
            }
        }
    }

    // The next free container is the first slot whose flags are 0, counted after the 5-byte header;
    // AddEntry takes the same slot; a map with no free slot gives -1 and AddEntry false.
    [Theory]
    [InlineData(new byte[] { 1, 1, 0, 1 }, 2)]
    [InlineData(new byte[] { 0 }, 0)]
    public void FreeContainerSearch(byte[] flags, int free)
    {
        var map = new serializedCardCMAPData(Entries(flags));
        byte[] file = new byte[] { 0x04, 0x5E, 0x04, 0x3D, 0x00 }.Concat(map.Serialize()).Concat(new byte[CSP.CMAP_SIZES]).ToArray();
        Assert.Equal(free, CSP.getNextFreeID(file));

        Assert.True(map.AddEntry(Entry("new", 1)));
        Assert.Equal("new", map.Entries[free].ContainerName.TrimEnd('\0'));

        var full = new serializedCardCMAPData(Enumerable.Range(0, 46).Select(i => Entry("F" + i, 1)).ToArray());
        Assert.Equal(-1, CSP.getNextFreeID(full.Entries));
        Assert.False(full.AddEntry(Entry("x", 1)));
    }

    // The mini-driver file table of the QUANEVIO 4 card (quanevioVFS): deleting a name that has no entry is
    // refused; a container map whose file entry was deleted is written as a new file and read back.
    [Fact]
    public void VfsCmapFileRecreated()
    {
        using var standIn = new StandInCard("quanevio4-idlm.xml");
        SmartCard card = new CardFactory(false).getCard(standIn.Reader);
        quanevioVFS.AIDCSP = CSP.AIDCSP11;
        Assert.False(quanevioVFS.deleteFile(card, "mscp", "nofile"));

        byte[] cmap = quanevioVFS.readCMAPFile(card);
        Assert.True(quanevioVFS.deleteFile(card, "mscp", "cmapfile"));
        Assert.Null(quanevioVFS.readCMAPFile(card));
        Assert.True(quanevioVFS.writeCMAPFile(card, cmap));
        Assert.Equal(cmap, quanevioVFS.readCMAPFile(card));
    }

    // A container is found by its certificate's application and file alone, whatever record holds the
    // certificate (QUANEVIO 4: the certificate in a record of C000).
    [Fact]
    public void ContainerByCertFile()
    {
        using var standIn = new StandInCard("quanevio4-idlm.xml");
        SmartCard card = new CardFactory(false).getCard(standIn.Reader);
        quanevioVFS.AIDCSP = CSP.AIDCSP11;
        ContainerInfo[] cis = ContainerInfo.readContainerInfo(card);
        ContainerInfo c = cis.First(x => x != null);
        Assert.Same(c, ContainerInfo.getContainerByCertFile(c.AIDAsString, c.FileIDCertAsString, cis));
    }

    // The TSEC map of the MSCP card is written whole: the id given to the first container is on the card.
    [Fact]
    public void TsecMapWrittenWhole()
    {
        using var standIn = new StandInCard("idkey-1.0.xml");
        SmartCard card = new CardFactory(false).getCard(standIn.Reader);
        byte[] map = SBConvert.HexStringToByte(CSP.IDKey_TSECMap_Initial);
        map[2] = 0;
        Assert.True(ContainerInfo.WriteTSECMapFile(map, card));
        Assert.True(card.SelectApplicationbyAppID(CSP.AIDCSP).Success && card.SelectFilebyID(CSP.TSECMAPFILETCOS3).Success);
        Assert.Equal(map, card.readBinaryFile().Response);
    }

    // A card without the CSP application has no deletable CSP files: the list is empty.
    [Fact]
    public void DeleteableCspFilesWithoutCspApplication()
    {
        using var standIn = new StandInCard("hba.xml");
        SmartCard card = new CardFactory(false).getCard(standIn.Reader);
        Assert.Empty(CSP.ListDeleteableCSPFiles(card));
    }

    // Base CSP (005), resetting the MSCP application: the reset dialog, cancelled, gives the card back, so
    // that another connection to the reader can talk to it again.
    [Fact]
    public void ResetCancelledReleasesCard()
    {
        using var standIn = new StandInCard("idkey-1.0.xml");
        var config = Shown(new libBaseCSP.libBaseCSP(), standIn, "CSPConfig");
        bool done = false;
        var closer = new Thread(() =>
        {
            while (!done)
            {
                Thread.Sleep(100);
                foreach (var f in Application.OpenForms.OfType<frmReset>().Where(f => f.IsHandleCreated && f.Visible).ToArray())
                    f.Invoke(new Action(f.Close));
            }
        });
        closer.Start();
        ((ToolStrip)config.Controls["toolStrip1"]).Items["bResetApp"].PerformClick();
        done = true;
        closer.Join();

        var other = Task.Run(() => new CardFactory(false).getCard(standIn.Reader));
        Assert.True(other.Wait(10000) && other.Result != null);
    }

    // Base CSP 4 (006), "Clear Global Cache" clicked twice: the second click finds the cache value gone
    // and is no error.
    [Fact]
    public void ClearGlobalCacheTwice()
    {
        using var standIn = new StandInCard("quanevio4-idlm.xml");
        var config = Shown(new libBaseCSP4.libBaseCSP4(), standIn, "CSPConfig");
        Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Cryptography\Calais\Cache").Close();
        var clear = ((ToolStripDropDownItem)((ToolStrip)config.Controls["toolStrip1"]).Items["bCacheMode"]).DropDownItems["clearGlobalCacheToolStripMenuItem"];
        clear.PerformClick();
        clear.PerformClick();
        Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography\Calais\Cache").GetValue("Cache"));
    }

    // The view a Base CSP plug-in shows on selecting the child node of its top node, on the card in the stand-in.
    static UserControl Shown(PlugInBase plugIn, StandInCard standIn, string node)
    {
        SmartCard card = new CardFactory(false).getCard(standIn.Reader);
        var cardNode = new TreeNode();
        plugIn.Init(cardNode, null);
        UserControl shown = null;
        plugIn.UserControlChanged += (s, e) => shown = e.Control;
        Assert.True(plugIn.Initialize(card, new VersionInformation { Applications = new List<Applications>(card.ListApplications()), Versiontype = VersionType.CardManager }));
        Assert.True(plugIn.NodeSelected(cardNode.Nodes[0].Nodes[node]));
        return shown;
    }
}
