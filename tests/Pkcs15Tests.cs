using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using libInterface;
using libPCSC;
using libPKCS15;
using libSmartCard;
using libSmartCard.UI;
using libSmartCard.Utility;
using Xunit;

namespace Security.Tests;

/// <summary>
/// The PKCS#15 plug-in against the stand-in card: its jobs through the plug-in (the PIN dialog answered as a
/// user would, reloads done as the host does them); then the decoding of the PKCS#15 files its view rests on.
/// </summary>
[Collection("StandInCard")]
public class Pkcs15Tests
{
    // ---- the jobs ----

    // The IDKey 1.0 has no PKCS#15 yet (the "not found" notice); create runs the QUANEVIO 3 scripts there and
    // the QUANEVIO 4 ones on the IDLM. Then the tree shows the four files and the PIN file decodes.
    [Theory]
    [InlineData("idkey-1.0.xml", "PIN|PUK")]
    [InlineData("quanevio4-idlm.xml", "PW1.CH|PW2.CH|Pin NetKeyPlus|Puk NetKeyPlus")]
    public void CreateThenShow(string profile, string pins)
    {
        using var h = new Host(profile);
        Assert.Equal(profile == "idkey-1.0.xml", h.Notes.Contains("PKCS#15 structure not found on smartcard"));
        Assert.True(h.WithPin(() => h.PlugIn.InstallApp()));

        Assert.Equal("4401|4402|4404|5032", string.Join("|", h.Top.Nodes.Cast<TreeNode>().Select(n => (string)n.Tag).OrderBy(t => t)));
        var view = h.Open(h.Top.Nodes.Cast<TreeNode>().Single(n => (string)n.Tag == "4404"));
        Assert.Equal(pins, string.Join("|", view.Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>().Select(i => i.Text)));
    }

    // Delete removes DF15 from the IDKey 1.0; on QUANEVIO 4 the plug-in does not offer it and leaves DF15.
    [Theory]
    [InlineData("idkey-1.0.xml", false)]
    [InlineData("quanevio4-idlm.xml", true)]
    public void Delete(string profile, bool stays)
    {
        using var h = new Host(profile);
        if (!stays)
            h.WithPin(() => h.PlugIn.InstallApp());
        Assert.True(h.PlugIn.isInstalled());
        h.WithPin(() => h.PlugIn.UnInstallApp());
        Assert.Equal(stays, h.PlugIn.isInstalled());
    }

    // The file viewer from the view: the button opens the listed file, a row the file it points to; the
    // private key EF there shows its FCP, but its content can't be read.
    [Theory]
    [InlineData(false, "File Details 4401", "Inhalt")]
    [InlineData(true, "File Details 5344", "File ist im aktuellen Kartenstatus nicht lesbar !")]
    public void FileViewer(bool row, string title, string content)
    {
        using var h = new Host("idkey-1.0.xml");
        h.WithPin(() => h.PlugIn.InstallApp());
        var view = h.Open(h.Top.Nodes.Cast<TreeNode>().Single(n => (string)n.Tag == "4401"));
        var list = view.Controls.OfType<ListView>().Single();
        _ = list.Handle;    // a list without a window keeps no selection (Mono)
        list.Items[0].Selected = true;
        string seen = null;
        h.WithPin(() =>
        {
            if (row)
                typeof(ucPKCS15).GetMethod("lvContent_DoubleClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(view, new object[] { view, EventArgs.Empty });
            else
                All(view).OfType<Button>().Single().PerformClick();
            return true;
        }, f =>
        {
            var tabs = All(f).OfType<TabControl>().Single();
            tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().Last();
            seen = f.Text + "|" + string.Join("|", All(tabs.SelectedTab).OfType<Label>().Select(l => l.Text));
        });
        Assert.Equal(title + "|" + content, seen);
    }

    // A DF15 that lacks its key file (4401), as a create cut short leaves it: create again does not report success.
    [Fact]
    public void CreateOnPartialApp()
    {
        using var h = new Host("idkey-1.0.xml");
        h.WithPin(() => h.PlugIn.InstallApp());
        h.Card.SelectMF();
        h.Card.SelectApplicationbyFileID(new byte[] { 0xDF, 0x15 });
        Assert.True(h.Card.SelectFilebyID(new byte[] { 0x44, 0x01 }).Success && h.Card.deleteFile().Success);
        Assert.False(h.WithPin(() => h.PlugIn.InstallApp()));
    }

    // The translate delete scripts remove the 544F files that create put into DF07 and DF08.
    [Fact]
    public void TranslateDelete()
    {
        using var h = new Host("idkey-1.0.xml");
        h.WithPin(() => h.PlugIn.InstallApp());
        Assert.True(new SmartAPDU(PKCS15ScriptPartsQUANEVIO3.TranslateDF07DOLoeschen(), h.Card).SendCommands());
        Assert.True(new SmartAPDU(PKCS15ScriptPartsQUANEVIO3.TranslateDF08DOLoeschen(), h.Card).SendCommands());
        foreach (byte df in new byte[] { 0x07, 0x08 })
        {
            h.Card.SelectMF();
            Assert.True(h.Card.SelectApplicationbyFileID(new byte[] { 0xDF, df }).Success);
            Assert.False(h.Card.SelectFilebyID(new byte[] { 0x54, 0x4F }).Success);
        }
    }

    // A bad hex value in the key or the certificate rows of the QUANEVIO 4 config: the update fails and the card
    // keeps the key and certificate objects it had.
    [Theory]
    [InlineData("libPKCS15QUANEVIO4IDLM.xml")]
    [InlineData("libPKCS15QUANEVIO4IDLMCerts.xml")]
    public void UpdateWithBadRow(string bad)
    {
        using var h = new Host("quanevio4-idlm.xml");
        string config = Path.Combine(StandInCard.Root, "SydaTix", "config") + VersionInformation.Separator;
        string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName + VersionInformation.Separator;
        foreach (string f in new[] { "libPKCS15QUANEVIO4IDLM.xml", "libPKCS15QUANEVIO4IDLMCerts.xml" })
            File.Copy(config + f, dir + f);
        File.WriteAllText(dir + bad, File.ReadAllText(dir + bad).Replace("DF08", "DF0G"));
        Assert.True(PKCS15ScriptPartsQUANEVIO4.ApplikationAktualisieren(h.Card, config));
        Assert.False(PKCS15ScriptPartsQUANEVIO4.ApplikationAktualisieren(h.Card, dir));
        Assert.Equal("1|1", string.Join("|", new[] { "4401", "4402" }.Select(id =>
            h.Open(h.Top.Nodes.Cast<TreeNode>().Single(n => (string)n.Tag == id)).Controls.OfType<ListView>().Single().Items.Count)));
        Directory.Delete(dir, true);
    }

    // ---- the decoding of the view ----

    // Objects one after the other (QUANEVIO 3 scripts) or in one outer SEQUENCE (QUANEVIO 4), common
    // attributes in their own SEQUENCE or directly in the object, [0] label or a second UTF8String, and the
    // filler after the data: each gives the first row.
    [Theory]
    [InlineData("4404", "3030300C0C0350494E030206C00401023003040101A11B3019030200880A010102010602010002010AA00100300404023F00302D30090C0350554B030206C03003040102A11B3019030200890A010102010802010002010AA00101300404023F00FFFF",
                2, "PIN|01|0,4|1|6|0|10|00|3F00")]
    [InlineData("4404", "Q4PINS", 4, "PW1.CH|01|0,4|1|6|0|10||3F00")]
    [InlineData("4402", "3030301B0C1645787465726E616C20436572746966696361746520310301003003040181A10C300A300804063F00DF08433100",
                1, "External Certificate 1|81|3F00DF084331|")]
    [InlineData("4401", "3042300E0C054B6579203103020080040101300A04010003020070020184A00F300DA00B3009020104040412345678A1133011300B04063F00DF08534402010102020800000000",
                1, "Key 1|01|00|1,2,3|132|3F00DF085344|1|2048")]
    [InlineData("5032", "3022020100040201230C095465737420436172640C0A49444B6579204361726403020780", 5, "Label|IDKey Card")]
    [InlineData("5032", "Q4TOKEN", 5, "Label|QUANEVIO4 IDLM Card 0123")]
    public void DecodeFile(string fileId, string hex, int rows, string row)
    {
        byte[] data = hex == "Q4PINS" ? PKCS15ScriptPartsQUANEVIO4.CreatePinInfo()
                    : hex == "Q4TOKEN" ? PKCS15ScriptPartsQUANEVIO4.CreateTokenInfo("0123")
                    : HelperClass.HexStringToByte(hex);
        var decoded = ucPKCS15.DecodeFile(fileId, data);
        Assert.Equal(rows, decoded.Count);
        Assert.Contains(row, decoded.Select(r => string.Join("|", r)));
        if (fileId != "5032")
            Assert.Equal(row, string.Join("|", decoded[0]));
    }

    private static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

    /// <summary>The plug-in on a stand-in card under a card node, as the host runs it.</summary>
    private sealed class Host : IDisposable
    {
        private readonly StandInCard standIn;
        private readonly TreeView tree = new TreeView();
        private readonly VersionInformation ver;
        private Control shown;
        public readonly SmartCard Card;
        public readonly libPKCS15.libPKCS15 PlugIn = new libPKCS15.libPKCS15();
        public readonly List<string> Notes = new List<string>();

        public Host(string profile)
        {
            standIn = new StandInCard(profile);
            Card = new CardFactory(false).getCard(standIn.Reader);
            ver = new VersionInformation
            {
                PathToConfig = Path.Combine(StandInCard.Root, "SydaTix", "config") + VersionInformation.Separator,
                QuanevioMajorVersion = Card.getMajorVersion(),
                Language = Languages.English,
            };
            PlugIn.Language = Languages.English;
            PlugIn.UserControlChanged += (s, e) => shown = e.Control;
            PlugIn.ShowNotify += (s, e) => Notes.AddRange(e.Lines);
            // what the host does on a reload request: read the applications again and initialize anew
            PlugIn.GlobalCardControl += (s, e) => { if (e.Event == ControlCode.ReloadCard) Load(); };
            PlugIn.Init(tree.Nodes.Add("card"), null);
            Load();
        }

        private void Load()
        {
            ver.Applications = Card.ListApplications().ToList();
            Assert.True(PlugIn.Initialize(Card, ver));
        }

        public TreeNode Top => tree.Nodes[0].Nodes["PKCS15"];

        public ucPKCS15 Open(TreeNode n)
        {
            Assert.True(PlugIn.NodeSelected(n));
            return Assert.IsType<ucPKCS15>(shown);
        }

        /// <summary>
        /// Runs the action while the PIN dialog that comes up is answered with PIN 1; another window is handed
        /// to onForm, if given, and closed.
        /// </summary>
        public bool WithPin(Func<bool> action, Action<Form> onForm = null)
        {
            var seen = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            bool done = false;
            var t = new Thread(() =>
            {
                while (!done)
                {
                    Thread.Sleep(100);
                    foreach (var f in Application.OpenForms.Cast<Form>().ToArray().Where(seen.Add))
                        f.Invoke((Action)(() =>
                        {
                            var box = All(f).OfType<TextBox>().FirstOrDefault();
                            if (box == null || f.AcceptButton == null || onForm != null)
                            {
                                onForm?.Invoke(f);
                                f.Close();
                                return;
                            }
                            box.Text = "123456";
                            f.AcceptButton.PerformClick();
                        }));
                }
            });
            t.Start();
            try
            {
                return action();
            }
            finally
            {
                done = true;
                t.Join();
            }
        }

        public void Dispose()
        {
            tree.Dispose();
            standIn.Dispose();
        }
    }
}
