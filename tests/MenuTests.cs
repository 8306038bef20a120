using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using libSmartCard;
using libSmartCard.UI;
using SydaTix;
using Xunit;

namespace Security.Tests;

/// <summary>
/// The main window's menus, in the program started as in MainTests (its App harness and Tree).
/// </summary>
public partial class MainTests
{
    [Fact]
    public void PlugInSwitchedOffInPlugInTableLeavesTheTree()
    {
        using var card = new StandInCard("quanevio4-idlm.xml");
        using var app = new App();
        string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config", "plugin_config.xml");
        try
        {
            Assert.Contains("  PinHandling: Pin Handling", app.Call(Tree));
            app.Call(SwitchOffPinHandling);
            string[] tree = null;
            for (int i = 0; i < 50 && (tree = app.Call(Tree)).Contains("  PinHandling: Pin Handling"); i++)
                Thread.Sleep(100);
            Assert.Contains("CardManager: QUANEVIO 4 IDLM 89490000000040000001", tree);
            Assert.DoesNotContain("  PinHandling: Pin Handling", tree);
        }
        finally
        {
            File.Delete(file);
        }
    }

    // With no PC/SC context the reader menu holds only its "not available" entry; updating the items passes it by.
    [Fact]
    public void ReaderMenuWithoutContextUpdatesItsItems()
    {
        var factory = new CardFactory(false);
        typeof(CardFactory).GetField("hContext", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(factory, (nuint)0);
        var menu = new ReaderSelectMenu(factory);
        Assert.Null(menu.SelectFirstNoEvent());
        menu.updateItems();
        Assert.Equal(UIlanguage.get("rmNotAvailable"), menu.DropDownItems[0].Text);
    }

    /// <summary>Settings > Plug-Ins, untick PinHandling's "Aktiv", OK.</summary>
    static void SwitchOffPinHandling()
    {
        Window.BeginInvoke(new Action(() => Window.MainMenuStrip.Items.OfType<ToolStripMenuItem>()
            .SelectMany(m => m.DropDownItems.Cast<ToolStripItem>()).First(i => i.Name == "menu_Plugins").PerformClick()));
        frmPlugins f = null;
        for (int i = 0; i < 50 && (f = Application.OpenForms.OfType<frmPlugins>().FirstOrDefault(x => x.Visible)) == null; i++)
            Thread.Sleep(100);
        f.Invoke(new Action(() =>
        {
            DataGridView grid = (DataGridView)f.Controls.Find("dgvPlugins", true)[0];
            grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["hName"].Value == "PinHandling").Cells["hAktiv"].Value = false;
            ((Button)f.Controls.Find("btnOK", true)[0]).PerformClick();
        }));
        Result(new string[0]);
    }
}
