using System;
using System.Text;
using System.Windows.Forms;
using libSmartCard;
using libSmartCard.UI;
using libSmartCard.Utility;
using libInterface;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;


namespace libBaseCSP4
{
    public partial class ucMapFileView : UserControl
    {
        /// <summary>
        /// The card every action runs against; set by LoadData, so toolbar handlers used before
        /// LoadData act on a null card.
        /// </summary>
        private SmartCard myCard;
        private libBaseCSP4 parent;
        /// <summary>
        /// Map entries as passed to LoadData; a grid row's Index column is the position in this
        /// array, since every slot gets a row.
        /// </summary>
        private MiniDriverContainerInfo[] myContainer;
        private String NodeName;
        private VersionInformation myVersion;

        /// <summary>
        /// Hides container, key pair, store import and renew actions for cosFineID1 cards, then
        /// forces the standard view as the initial check state.
        /// </summary>
        public ucMapFileView(VersionInformation v, libBaseCSP4 PlugIn)
        {
            InitializeComponent();
            this.parent = PlugIn;
            this.myVersion = v;
            if(myVersion.Versiontype == VersionType.cosFineID1)
            {
                bContainer.Visible = false;
                bKeyPair.Visible = false;
                bStoreImport.Visible = false;
                bRenewCertificate.Visible = false;
            }
            tsbReadBinary.Visible = true;
            standardToolStripMenuItem_Click(this, null);
        }

        /// <summary>
        /// Adds one row per array slot, including empty ones, so row order and the Index column
        /// match the card's container slots. Rows are appended, never cleared first.
        /// </summary>
        public void LoadData(MiniDriverContainerInfo[] cInfo, SmartCard Card, String Node)
        {
            this.myCard = Card;
            this.myContainer = cInfo;
            this.NodeName = Node;
            for (int x = 0; x < cInfo.Length; x++)
            {
                // A slot counts as used only when its CMAP flags and info version are both
                // non-zero; otherwise it shows a blank row that still keeps its index.
                if (cInfo[x] != null && cInfo[x].myCMAP.Flags != (byte)0 && cInfo[x].myInfo.bVersion != (byte)0)
                {
                    // Size shows the signature key size when it is positive, else the key exchange
                    // size.
                    dgvData.Rows.Add(x, cInfo[x].myCMAP.ContainerName, cInfo[x].myInfo.wQuanevioSecretID.ToString("X4"), getAppString(cInfo[x].myInfo.wQuanevioSecretID), cInfo[x].myInfo.bPinID, getKeySpecString(cInfo[x].myInfo.bKeySpec), (cInfo[x].myCMAP.SigKeySizeBits > 0) ? cInfo[x].myCMAP.SigKeySizeBits : cInfo[x].myCMAP.KeyExKeySizeBits, getCertFile(cInfo[x].myInfo.wQuanevioSecretID), cInfo[x].myCMAP.Flags);
                }
                else
                {
                    // Blank rows carry an empty SecretID cell, so getSelected on them finds no
                    // container.
                    dgvData.Rows.Add(x, "", "", "", "", "", "", "", "");
                
                }
            }
        }

        private String getKeySpecString(byte bKeySpec)
        {
            return Helper.GetKeySpecString(bKeySpec);
        }

        /// <summary>
        /// The certificate index is the low byte of the SecretID in hex; for 0x0903 this gives
        /// "03". Only the high bytes 09, 06 and 08 yield an index.
        /// </summary>
        private String getCertFile(ushort wQuanevioSecretID)
        {
            string cert = wQuanevioSecretID.ToString("X4").Substring(2, 2);
            if (wQuanevioSecretID.ToString("X4").StartsWith("09") || wQuanevioSecretID.ToString("X4").StartsWith("06") || wQuanevioSecretID.ToString("X4").StartsWith("08"))
                return cert;
            return "Unknown Certificate index";
        }

        /// <summary>
        /// Application is chosen from the high byte of the SecretID; for 0x0612 this gives
        /// "ExternalKey", for 0x1234 "Unknown AppID 12".
        /// </summary>
        private String getAppString(ushort wQuanevioSecretID)
        {
            if (wQuanevioSecretID.ToString("X4").StartsWith("09"))
            {
                return "TCKey";
            }
            else if (wQuanevioSecretID.ToString("X4").StartsWith("06"))
                return "ExternalKey";
            else if (wQuanevioSecretID.ToString("X4").StartsWith("08"))
                return "NetkeyPlus";
            else
                return "Unknown AppID " + wQuanevioSecretID.ToString("X4").Substring(0, 2);
        }
        

        /// <summary>
        /// Even rows get a fixed background; odd rows keep the default style.
        /// </summary>
        private void dgvData_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            if (e.RowIndex % 2 == 0)
                dgvData.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.BlanchedAlmond;
        }

        /// <summary>
        /// Index 1 is the check mark image and index 0 the empty one, per the image list's key
        /// names.
        /// </summary>
        public Image YesOrNo(bool bValue)
        {
            if (bValue)
                return ilMain.Images[1];
            return ilMain.Images[0];
        }

        private void dgvData_SelectionChanged(object sender, EventArgs e)
        {
            MiniDriverContainerInfo mdi = getSelected();
            if (mdi == null) return;
        }

        private ContainerInfo getContainerbyGUID(String GUID)
        {
            if (myContainer == null) return null;
            return null;
        }

        /// <summary>
        /// Returns the first container whose SecretID matches; if two share a SecretID, the later
        /// one is never found.
        /// </summary>
        private MiniDriverContainerInfo getContainerbyTSECIndex(SecretID secretID)
        {
            if (myContainer == null) return null;
            foreach (MiniDriverContainerInfo mdi in myContainer)
            {
                if (mdi != null && mdi.myInfo.wQuanevioSecretID == secretID.getSecretID()) return mdi;
            }
            return null;
        }

        /// <summary>
        /// Resolves the row through its SecretID text in column 2, not the Index column. Any
        /// failure, including blank rows, ends in null.
        /// </summary>
        private MiniDriverContainerInfo getSelected()
        {
            try
            {
                if (dgvData.SelectedRows.Count != 1) return null;
                SecretID sID = new SecretID(dgvData.SelectedRows[0].Cells[2].Value.ToString());
                return getContainerbyTSECIndex(sID);
            }
            catch (Exception)
            {
            }
            return null;
        }

        private void anlegenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (parent.PinEnterIfNeeded(false))
            {
                MiniDriverContainerInfo mdi = getSelected();
                if (mdi == null) return;
                MessageBox.Show("Creating container failed", "Creating container", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        

        /// <summary>
        /// Reads the Index column, which is the array slot, and reloads the plugin on success so
        /// the grid reflects the new default.
        /// </summary>
        private void alsDefaultMarkierenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (parent.PinEnterIfNeeded(false))
            {
                if (dgvData.SelectedRows.Count == 1)
                {
                    int c = Convert.ToInt32(dgvData.SelectedRows[0].Cells["ID"].Value.ToString());
                    if (CSPUniCard.setDefaultContainer(c, myCard))
                    {
                        MessageBox.Show("Setting the default container succeeded", "Setting default container", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        parent.ReloadPlugin(this.NodeName);
                        return;
                    }
                }
                MessageBox.Show("An error occured while setting the default container", "Setting default container", MessageBoxButtons.OK, MessageBoxIcon.Error); 
            }
        }

        /// <summary>
        /// Runs without a PIN prompt, unlike setting the default. QUANEVIO 4 cards use the CSPUniCard
        /// path, others the CSP path; both reload on success.
        /// </summary>
        private void löschenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (dgvData.SelectedRows.Count != 1) return;
            // Cell 0 is the Index column, the same value read by name in the default handler.
            int c = Convert.ToInt32(dgvData.SelectedRows[0].Cells[0].Value.ToString());
            if (myCard.IsQUANEVIO4Card)
            {
                if (!CSPUniCard.invalidateContainer(c, myCard, false))
                    MessageBox.Show("Deleting container failed", "Deleting container", MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                {
                    MessageBox.Show("Deleting container succeeded", "Deleting container", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    parent.ReloadPlugin(this.NodeName);
                }
            }
            else
            {
                if (!CSP.invalidateContainer(c, myCard)) MessageBox.Show("Deleting container failed", "Deleting container", MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                {
                    MessageBox.Show("Deleting container succeeded", "Deleting container", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    parent.ReloadPlugin(this.NodeName);
                }
            }
        }

        private void bViewCertificate_Click(object sender, EventArgs e)
        {
            MiniDriverContainerInfo mdi = getSelected();
            if (mdi == null) return;
            // A null certificate leaves the view silently unchanged.
            X509Certificate2 cert = CertificateManager.LoadCert(myCard, mdi.AID, mdi.FileIDCertAsString, mdi.RNR, null);
            if(cert != null)
                X509Certificate2UI.DisplayCertificate(cert, this.Handle);
        }

        private void bImportCert_Click(object sender, EventArgs e)
        {
            MiniDriverContainerInfo mdi = getSelected();
            if (mdi == null) return;
        }

        private void bDeleteCert_Click(object sender, EventArgs e)
        {
            MiniDriverContainerInfo mdi = getSelected();
            if (mdi == null) return;
        }

        private void bRenewCertificate_Click(object sender, EventArgs e)
        {
            MiniDriverContainerInfo mdi = getSelected();
            if (mdi == null) return;
            CertificateManager.Overwrite(Languages.German, myCard, mdi.AID, mdi.FileIDCertAsString);
        }

        private void bPrivateStore_Click(object sender, EventArgs e)
        {
            MiniDriverContainerInfo mdi = getSelected();
            if (mdi == null) return;
            parent.ReloadPlugin(this.NodeName);
        }

        private void bMachineStore_Click(object sender, EventArgs e)
        {
        }

        private void bImport_Click(object sender, EventArgs e)
        {
            MiniDriverContainerInfo mdi = getSelected();
            if (mdi == null) return;
            KeyManager KM = new KeyManager(myCard, Languages.German);
        }

        private void standardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            mStandard.Checked = true;
            mProfessional.Checked = false;
        }

        private void mProfessional_Click(object sender, EventArgs e)
        {
            mStandard.Checked = false;
            mProfessional.Checked = true;
        }

        private void bInitMSCP_Click(object sender, EventArgs e)
        {
            if(parent.PinEnterIfNeeded(false))
            {
                CSP.cleanUp(myCard);
            }
        
        }

        /// <summary>
        /// Reads the map entries straight from the card, independent of the grid, and lists only
        /// entries carrying CMAP data, one per line.
        /// </summary>
        private void tsbReadBinary_Click(object sender, EventArgs e)
        {
            CMAPEntry[] entryArray = quanevioVFS.readCMAPEntries(myCard);
            if (entryArray == null) return;
            StringBuilder displayText = new StringBuilder();

            foreach (CMAPEntry entry in entryArray)
            {
                if(entry.CMAPData != null){
                displayText.Append(entry.ToString() + "\r\n");
                }
            }

            String strPrint = displayText.ToString();
            MessageBox.Show(strPrint, "CMAPFILE", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

    }
}
