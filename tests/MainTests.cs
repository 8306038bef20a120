using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using libInterface;
using libSmartCard.UI;
using SydaTix;
using Xunit;

namespace Security.Tests;

/// <summary>
/// The program as the user starts it: SydaTix.exe's Main runs in an AppDomain of its own, so that it is the
/// entry assembly and its folder (tests/bin, with the plug-ins the tests build) is the program's folder. The
/// checks run in that domain too (the static methods below) and read the window on its UI thread.
/// </summary>
[Collection("StandInCard")]
public partial class MainTests
{
    static readonly mlCardManager ml = new mlCardManager(Languages.German);

    [Fact]
    public void StartShowsCardNodeWithItsInformation()
    {
        using var card = new StandInCard("quanevio4-idlm.xml");
        using var app = new App();
        string[] tree = app.Call(Tree);
        // card number from EF 2F02 of the profile; PinHandling serves every card
        Assert.Equal("CardManager: QUANEVIO 4 IDLM 89490000000040000001", tree[0]);
        Assert.Contains("  PinHandling: Pin Handling", tree);
        string[] page = app.Call(Page);
        Assert.Contains(ml.get("iCardNumber") + ": 89490000000040000001", page);
        Assert.Contains(ml.get("iCardType") + ": QUANEVIO 4 IDLM", page);
        Assert.Contains(ml.get("iChipType") + ": Chip 0044", page);
        Assert.Contains(ml.get("iATR") + ": 3B 8A 01 51 55 41 4E 45 56 49 4F 04 00 91", page);
    }

    [Fact]
    public void StartWithoutCardShowsNotAvailableAndNoTree()
    {
        using var app = new App();
        Assert.Empty(app.Call(Tree));
        // the reader menu offers no reader to choose, and the window says why
        Assert.Empty(app.Call(Menu));
        Assert.Contains(UIlanguage.get("ErrorReaderEmptyOrNoQUANEVIO"), app.Call(Page)[0]);
    }

    // Choosing another reader while a Base CSP 4 page is open reads the card there in its place.
    [Fact]
    public void OtherReaderChosenWithBaseCsp4PageOpenReadsItsCard()
    {
        using var first = new StandInCard("quanevio4-idlm.xml");
        using var second = new StandInCard("idkey-1.0.xml", 35964);
        using var app = new App();
        app.Call(SelectFileSystemViewer);
        app.Call(ChooseReader1);
        string[] tree = null;
        for (int i = 0; i < 50 && !(tree = app.Call(Tree))[0].Contains("IDKey"); i++)
            Thread.Sleep(100);
        Assert.StartsWith("CardManager: IDKey 1.0 ", tree[0]);
        Assert.DoesNotContain(tree, l => l.Contains("QUANEVIO 4 IDLM") || l.Contains("FileSystem"));
    }

    [Fact]
    public void PlugInStatesSavedAreReadBackByNewHandler()
    {
        using var app = new App();
        string[] states = app.Call(SaveAndReadStates);
        // PinHandling's dll is in the program's folder; its saved ranking and flag come back
        Assert.Contains("PinHandling 7 False", states);
    }

    // ---- run in the program's domain ----

    static frmMain Window => Application.OpenForms.OfType<frmMain>().First();

    static T OnUi<T>(Func<T> f) => (T)Window.Invoke(f);

    static void Result(string[] r) => AppDomain.CurrentDomain.SetData("result", r);

    /// <summary>The tree as "name: text" lines, children indented.</summary>
    static void Tree() => Result(OnUi(() =>
    {
        var lines = new List<string>();
        void add(TreeNodeCollection nodes, string indent)
        {
            foreach (TreeNode n in nodes)
            {
                lines.Add(indent + n.Name + ": " + n.Text);
                add(n.Nodes, indent + "  ");
            }
        }
        add(((TreeView)Window.Controls.Find("tvCard", true)[0]).Nodes, "");
        return lines.ToArray();
    }));

    /// <summary>What the panel shows: the rows of a table, or the text of a label.</summary>
    static void Page() => Result(OnUi(() =>
    {
        Control c = Window.Controls.Find("pnlPlugin", true)[0].Controls[0];
        ListView lv = c.Controls.OfType<ListView>().FirstOrDefault();
        return lv == null ? new[] { c.Text } : lv.Items.Cast<ListViewItem>().Select(i => i.Text + ": " + i.SubItems[1].Text).ToArray();
    }));

    /// <summary>The reader menu's entries that can be chosen, as the program left them after choosing at start.</summary>
    static void Menu() => Result(OnUi(() =>
        ((ReaderSelectMenu)Window.MainMenuStrip.Items[0]).DropDownItems.Cast<ToolStripItem>()
            .Where(i => i.Enabled).Select(i => i.Text).ToArray()));

    static void SelectFileSystemViewer() => Result(OnUi(() =>
    {
        TreeView tv = (TreeView)Window.Controls.Find("tvCard", true)[0];
        tv.SelectedNode = tv.Nodes.Find("FileSystem", true)[0];
        return new string[0];
    }));

    /// <summary>Kartenleser > the second reader; not waited for, since the program may answer with a box.</summary>
    static void ChooseReader1()
    {
        Window.BeginInvoke(new Action(() => ((ReaderSelectMenu)Window.MainMenuStrip.Items[0]).DropDownItems.Cast<ToolStripItem>()
            .First(i => i.Text.StartsWith(StandInCard.Reader1)).PerformClick()));
        Result(new string[0]);
    }

    static void SaveAndReadStates()
    {
        var handler = new plugInHandler(null, null, null);
        var saved = handler.getPlugInStates();
        foreach (plugInState s in saved)
        {
            s.Ranking = 7;
            s.Activated = false;
        }
        string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config", "plugin_config.xml");
        try
        {
            handler.setPlugInStates(saved);
            var read = new plugInHandler(null, null, null);
            Result(read.getPlugIns().Select(p => p.Name + " " + read.getRanking(p) + " " + read.isActivated(p)).ToArray());
        }
        finally
        {
            File.Delete(file);
        }
    }

    /// <summary>
    /// SydaTix.exe started in a domain of its own; Call runs a static method of this class there.
    /// </summary>
    sealed class App : IDisposable
    {
        readonly AppDomain domain;
        readonly Thread ui;

        public App()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            domain = AppDomain.CreateDomain("SydaTix", null, new AppDomainSetup { ApplicationBase = bin });
            ui = new Thread(() => domain.ExecuteAssembly(Path.Combine(bin, "SydaTix.exe")));
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            for (int i = 0; i < 100 && Call(Started) == null; i++)
                Thread.Sleep(200);
        }

        /// <summary>Load has ended when the panel shows something: the card page or why there is none.</summary>
        static void Started() => Result(Application.OpenForms.OfType<frmMain>().Any(f => f.IsHandleCreated
            && (bool)f.Invoke(new Func<bool>(() => f.Controls.Find("pnlPlugin", true)[0].Controls.Count > 0))) ? new string[0] : null);

        public string[] Call(CrossAppDomainDelegate f)
        {
            domain.DoCallBack(f);
            return (string[])domain.GetData("result");
        }

        public void Dispose()
        {
            domain.DoCallBack(Close);
            if (ui.Join(10000))
                AppDomain.Unload(domain);
        }

        static void Close() => Window.Invoke(new Action(Window.Close));
    }
}
