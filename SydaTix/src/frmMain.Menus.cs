using System;
using System.Linq;
using System.Windows.Forms;
using libInterface;
using libSmartCard.UI;

namespace SydaTix
{
    /// <summary>
    /// The main window's menus whose work the program holds: settings (plug-ins, PinPad, MacOS IFD,
    /// card state) and view (extended view, logger).
    /// </summary>
    public partial class frmMain
    {
        ToolStripMenuItem mEinstellungen;
        ToolStripMenuItem menu_Plugins;
        ToolStripMenuItem menu_PinPad;
        ToolStripMenuItem menu_MacIfd;
        ToolStripMenuItem menu_sdKartenCheck;
        ToolStripMenuItem ansichtToolStripMenuItem;
        ToolStripMenuItem bExtended;
        ToolStripMenuItem menu_Logger;
        frmLogger logger;

        /// <summary>
        /// Adds the settings and view menus to menuStrip, with the texts of ml.
        /// </summary>
        private void BuildMenus()
        {
            menu_Plugins = new ToolStripMenuItem(ml.get("menu_Plugins"), null, menu_Plugins_Click, "menu_Plugins");
            menu_PinPad = new ToolStripMenuItem(ml.get("menu_PinPad"), null, menu_PinPad_Click, "menu_PinPad");
            menu_PinPad.CheckOnClick = true;
            menu_MacIfd = new ToolStripMenuItem(ml.get("menu_MacIfd"), null, (s, e) => new frmMacIfdInstaller().ShowDialog(this), "menu_MacIfd");
            menu_sdKartenCheck = new ToolStripMenuItem(ml.get("menu_sdKartenCheck"), null, (s, e) => new frmSDViewer().ShowDialog(this), "menu_sdKartenCheck");
            mEinstellungen = new ToolStripMenuItem(ml.get("mEinstellungen"), null, new ToolStripItem[] {
                menu_Plugins, menu_PinPad, new ToolStripSeparator(), menu_MacIfd, menu_sdKartenCheck });
            mEinstellungen.Name = "mEinstellungen";

            bExtended = new ToolStripMenuItem(ml.get("bExtended"), null, bExtended_Click, "bExtended");
            bExtended.CheckOnClick = true;
            menu_Logger = new ToolStripMenuItem("Logger", null, menu_Logger_Click, "menu_Logger");
            ansichtToolStripMenuItem = new ToolStripMenuItem(ml.get("menu_ansichtToolStripMenuItem"), null, new ToolStripItem[] {
                bExtended, menu_Logger });
            ansichtToolStripMenuItem.Name = "ansichtToolStripMenuItem";

            menuStrip.Items.AddRange(new ToolStripItem[] { mEinstellungen, ansichtToolStripMenuItem });
        }

        /// <summary>
        /// The plug-ins in the order of their saved ranking.
        /// </summary>
        private ISmartPlugIn[] RankedPlugIns()
        {
            return plugins.getPlugIns().OrderBy(plugins.getRanking).ToArray();
        }

        private void menu_Plugins_Click(object sender, EventArgs e)
        {
            if (plugins == null) return;
            using (frmPlugins f = new frmPlugins(plugins, ml))
                if (f.ShowDialog(this) == DialogResult.OK)
                    f.Save();
        }

        private void menu_PinPad_Click(object sender, EventArgs e)
        {
            // The plug-ins read UsePinPad when they ask for a PIN.
            if (ver != null)
                ver.UsePinPad = menu_PinPad.Checked;
        }

        private void bExtended_Click(object sender, EventArgs e)
        {
            // The plug-ins take ExtendedView when they build their controls: build them again,
            // ConnectReader takes the flag.
            if (card != null)
                ConnectReader(card.Reader);
        }

        private void menu_Logger_Click(object sender, EventArgs e)
        {
            if (logger == null || logger.IsDisposed)
                logger = new frmLogger();
            logger.Show();
            logger.BringToFront();
        }
    }
}
