using System;
using System.Windows.Forms;
using libSmartCard;
using libSmartCard.Utility;
using libInterface;

namespace libBaseCSP4
{
    /// <summary>
    /// Shows the TSEC map file (the container table of the system file), one row per slot.
    /// </summary>
    public partial class ucTSECFileView : UserControl
    {
        public ucTSECFileView(VersionInformation v, libBaseCSP4 PlugIn)
        {
            InitializeComponent();
        }

        public void LoadData(MiniDriverContainerInfo[] cInfo, SmartCard Card, String Node)
        {
            dgvData.Rows.Clear();
            for (int i = 0; i < cInfo.Length; i++)
            {
                // Unused slots (null) still get a row so the Index column is the slot number.
                if (cInfo[i] != null)
                    dgvData.Rows.Add(i, cInfo[i].myInfo.bVersion, cInfo[i].myInfo.wQuanevioSecretID.ToString("X4"),
                        cInfo[i].myInfo.bKeySpec, cInfo[i].myInfo.bAssociated, cInfo[i].myInfo.bPinID, cInfo[i].AID, cInfo[i].FileIDCertAsString);
                else
                    dgvData.Rows.Add(i, "", "", "", "", "", "", "");
            }
        }
    }
}
