/*
 * Drives the started program's menus and two of its screens: unticking a plug-in in the plug-in
 * table until the tree drops its node, the reader menu on a factory without a PC/SC context, and
 * the macOS IFD screen saving a plist from a USB drive listing. The helper that opens the plug-in
 * table runs in the program's domain through App.Call; it posts the click with BeginInvoke so the
 * call returns while the dialog is open, then polls for the form. Each test deletes the files it
 * writes in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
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
        // Pressing OK in the plug-in table saves the states here; deleting the file keeps
        // PinHandling switched on for later starts of the program.
        string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config", "plugin_config.xml");
        try
        {
            Assert.Contains("  PinHandling: Pin Handling", app.Call(Tree));
            app.Call(SwitchOffPinHandling);
            string[] tree = null;
            // The tree is rebuilt after OK, so this polls up to 50 times at 100 ms while the node
            // is still there; tree keeps the last reading for the asserts.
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
        // A zero hContext stands for a factory with no PC/SC context.
        typeof(CardFactory).GetField("hContext", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(factory, (nuint)0);
        var menu = new ReaderSelectMenu(factory);
        // With no reader to choose, nothing is selected.
        Assert.Null(menu.SelectFirstNoEvent());
        menu.updateItems();
        Assert.Equal(UIlanguage.get("rmNotAvailable"), menu.DropDownItems[0].Text);
    }

    // Off macOS the MacOS IFD screen takes the drives from C:\temp\usb.xml and writes Z:\tg\...\Info.plist.
    // Save leaves a whole plist; after a check that lists no drive, Save has no row to write.
    [Fact]
    public void MacIfdSaveWritesAWholePlistAndAfterRecheckNoStaleRow()
    {
        const string usb = "C:\\temp\\usb.xml", plist = "Z:\\tg\\ifd_tsecscv3.bundle\\Contents\\Info.plist";
        File.WriteAllText(usb, "<plist><array><dict><key>product_id</key><string>0x1234</string><key>vendor_id</key>"
            + "<string>0x5678 (Vendor)</string><key>Media</key><array><dict><key>volumes</key><array><dict><key>_name</key>"
            + "<string>SD_QUANEVIO</string></dict></array></dict></array></dict></array></plist>");
        // These values are in place before Save, so the assert below shows Save replaced them.
        string before = "<string>0x0000 (the reader that was set up before this one)</string>";
        File.WriteAllText(plist, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<plist version=\"1.0\"><dict><key>ifdVendorID</key>"
            + before + "<key>ifdProductID</key>" + before + "</dict></plist>\n");
        try
        {
            using var f = new frmMacIfdInstaller();
            f.Show();
            var grid = (DataGridView)f.Controls.Find("dgvDrives", true)[0];
            var bar = (ToolStrip)f.Controls.Find("toolStrip1", true)[0];
            // Save writes the current row, so the first drive is made current.
            grid.CurrentCell = grid.Rows[0].Cells[0];
            bar.Items["toolStripButton3"].PerformClick();                           // Save
            var saved = new XmlDocument();
            saved.Load(plist);
            // The listing holds "0x5678 (Vendor)"; only the part before the space is written.
            Assert.Equal("0x5678", saved.SelectSingleNode("//key[.='ifdVendorID']").NextSibling.InnerText);
            File.Delete(usb);
            // With usb.xml gone the check finds no drive and empties the grid.
            bar.Items["toolStripButton1"].PerformClick();                           // check again
            Assert.Equal(0, grid.Rows.Count);
            // Save with no rows must not throw.
            bar.Items["toolStripButton3"].PerformClick();
        }
        finally
        {
            File.Delete(usb);
            File.Delete(plist);
        }
    }

    /// <summary>Settings > Plug-Ins, untick PinHandling's "Aktiv", OK.</summary>
    static void SwitchOffPinHandling()
    {
        Window.BeginInvoke(new Action(() => Window.MainMenuStrip.Items.OfType<ToolStripMenuItem>()
            .SelectMany(m => m.DropDownItems.Cast<ToolStripItem>()).First(i => i.Name == "menu_Plugins").PerformClick()));
        frmPlugins f = null;
        // Polls about 5 s for the dialog that the posted click opens.
        for (int i = 0; i < 50 && (f = Application.OpenForms.OfType<frmPlugins>().FirstOrDefault(x => x.Visible)) == null; i++)
            Thread.Sleep(100);
        f.Invoke(new Action(() =>
        {
            DataGridView grid = (DataGridView)f.Controls.Find("dgvPlugins", true)[0];
            grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["hName"].Value == "PinHandling").Cells["hAktiv"].Value = false;
            ((Button)f.Controls.Find("btnOK", true)[0]).PerformClick();
        }));
        // Sets a result so Call does not return the previous call's result.
        Result(new string[0]);
    }
}
