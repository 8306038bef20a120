using System;
using System.Windows.Forms;
using libSmartCard;
using libSmartCard.Utility;
using libInterface;

namespace libBaseCSP4
{
    /// <summary>
    /// Lists the entries of the card's file table (TSEC_Filetable), one row per file or directory.
    /// </summary>
    public partial class ucFileSystem : UserControl
    {
        public ucFileSystem(VersionInformation v, libBaseCSP4 PlugIn)
        {
            InitializeComponent();
        }

        public void LoadData(FileEntry[] Files, SmartCard Card, String Node)
        {
            // The grid takes its columns from FileEntry's browsable properties.
            dgvData.DataSource = Files;
        }
    }
}
