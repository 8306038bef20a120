/*
 * Shows a smart card's container entries in a grid and runs container and certificate actions on
 * the selected row. LoadData fills one row per array slot and keeps the array. getSelected later
 * parses the row's hex secret ID from the third cell and looks it up in that stored array, so any
 * action on a container depends on LoadData having run first. Actions that change the card end by
 * asking the parent plugin to reload the node whose name LoadData received.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using libSmartCard;
using libSmartCard.Utility;
using libSmartCard.UI;
using libInterface;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace libBaseCSP4
{
	public partial class ucMapFileView : UserControl
	{		
		private SmartCard myCard;
		private libBaseCSP4 parent;
		/// <summary>
		/// Array passed to LoadData. Its indices match the grid's ID column, and
		/// getContainerbySecretID searches it.
		/// </summary>
		private MiniDriverContainerInfo[] myContainer;        
        /// <summary>
        /// Tree node name handed back to parent.ReloadPlugin after a change to the card.
        /// </summary>
        private String NodeName;
        private VersionInformation myVersion;

		public ucMapFileView(VersionInformation v, libBaseCSP4 PlugIn)
		{			
			InitializeComponent();
			this.parent = PlugIn;
            myVersion = v;

			// Metro versions hide the container, key-pair, store-import and renew buttons, while
			// the other buttons stay visible.
			if (myVersion.Versiontype == VersionType.Metro)
			{
				bContainer.Visible = false;
				bKeyPair.Visible = false;
				bStoreImport.Visible = false;				
				bRenewCertificate.Visible = false;
			}
			tsbReadBinary.Visible = true;				
			// Calling the handler directly starts the menu in its standard state, with
			// Professional unchecked.
			this.standardToolStripMenuItem_Click(this, null);
		}

		public void LoadData(MiniDriverContainerInfo[] cInfo, SmartCard Card, String Node)
		{			
			this.myCard = Card;
			this.myContainer = cInfo;
            NodeName = Node;

			// Every slot gets a row, empty ones included, so a row's ID cell always equals the
			// array index that the set-default and delete handlers pass to the card.
			for (int i = 0; i < cInfo.Length; i++)
			{
                // A slot counts as used only when it is non-null and both the CMAP flags and the
                // info version are non-zero. The key size column prefers the signature size: for
                // example, SigKeySizeBits 0 with KeyExKeySizeBits 2048 shows 2048.
                if (cInfo[i] != null && cInfo[i].myCMAP.Flags != 0 && cInfo[i].myInfo.bVersion != 0)
					dgvData.Rows.Add(i, cInfo[i].myCMAP.ContainerName, cInfo[i].myInfo.wQuanevioSecretID.ToString("X4"),
						getAppString(cInfo[i].myInfo.wQuanevioSecretID), cInfo[i].myInfo.bPinID,
						getKeySpecString(cInfo[i].myInfo.bKeySpec), cInfo[i].myCMAP.SigKeySizeBits > 0 ? cInfo[i].myCMAP.SigKeySizeBits : cInfo[i].myCMAP.KeyExKeySizeBits,						
						getCertFile(cInfo[i].myInfo.wQuanevioSecretID),
						cInfo[i].myCMAP.Flags);
				else
                    dgvData.Rows.Add(i, "", "", "", "", "", "", "", "");
			}
		}			

		private String getKeySpecString(Byte bKeySpec)
		{
			return libInterface.Helper.GetKeySpecString(bKeySpec);
		}
		/// <summary>
		/// Returns the ID's low byte as two hex digits when its high byte is 09, 06 or 08, and a
		/// fixed text otherwise. For example, 0x0903 formats as "0903" and yields "03".
		/// </summary>
		private String getCertFile(UInt16 wQuanevioSecretID)
		{
			String wResult = wQuanevioSecretID.ToString("X4");

			if (wQuanevioSecretID.ToString("X4").StartsWith("09") || wQuanevioSecretID.ToString("X4").StartsWith("06") || wQuanevioSecretID.ToString("X4").StartsWith("08"))
			{
				wResult = wQuanevioSecretID.ToString("X4").Substring(2, 2);
			}
			else
			{
				wResult = "Unknown Certificate index";				
			}

			return wResult;
		}

        /// <summary>
        /// Maps the high byte of the four-digit hex ID to an application name. Unmatched values
        /// show that byte instead, so 0x1A05 gives "Unknown AppID 1A".
        /// </summary>
        private String getAppString(UInt16 wQuanevioSecretID)
        {
			String wResult;
			if (wQuanevioSecretID.ToString("X4").StartsWith("09"))
			{
				wResult = "TCKey";
			}
			else if (wQuanevioSecretID.ToString("X4").StartsWith("06"))
			{
				wResult = "ExternalKey";
			}
			else if (wQuanevioSecretID.ToString("X4").StartsWith("08"))
			{
				wResult = "NetkeyPlus";
			}
			else
			{
				wResult = "Unknown AppID " + wQuanevioSecretID.ToString("X4").Substring(0, 2);
			}

			return wResult;
        }
		
		private void dgvData_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
		{		
			// Only even rows are coloured, and odd rows keep the grid's default colour.
			if (e.RowIndex % 2 == 0)
				dgvData.Rows[e.RowIndex].DefaultCellStyle.BackColor = System.Drawing.Color.BlanchedAlmond;			
		}		

		/// <summary>
		/// Image list index 1 stands for true and index 0 for false.
		/// </summary>
		public System.Drawing.Image YesOrNo(Boolean bValue)
		{
            if(bValue)
                return ilMain.Images[1];
            else
                return ilMain.Images[0];
		}

		private void dgvData_SelectionChanged(object sender, EventArgs e)
		{
			MiniDriverContainerInfo temp;

			temp = getSelected();			
		}

		private ContainerInfo getContainerbyGUID(String GUID)
		{
			return null;
		}

		/// <summary>
		/// Linear search that returns the first container whose secret ID matches. It returns null
		/// when LoadData has not run or nothing matches.
		/// </summary>
		private MiniDriverContainerInfo getContainerbySecretID(SecretID secretID)
		{
			if (myContainer == null)
				return null;

			foreach (MiniDriverContainerInfo container in myContainer)
			{
                if (container != null && container.myInfo.wQuanevioSecretID == secretID.getSecretID())
					return container;
			}			
			return null;
		}

		private MiniDriverContainerInfo getSelected()
		{
			try
			{

				// Actions apply only to a single selected row.
				if (dgvData.SelectedRows.Count != 1)
					return null;

				// Cell 2 holds the secret ID as four hex digits. Any exception while reading or
				// parsing it is swallowed, and the method returns null.
				SecretID secretID = new SecretID(dgvData.SelectedRows[0].Cells[2].Value.ToString());
				
				return getContainerbySecretID(secretID);
			}
			catch (Exception) { }

			return null;
		}
		
		private void anlegenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Nothing happens unless PIN entry succeeds or is not needed.
			if (parent.PinEnterIfNeeded(false))
			{
				if (getSelected() == null)
					return;

				MessageBox.Show("Creating container failed", "Creating container", MessageBoxButtons.OK, MessageBoxIcon.Error);				
			}
		}

		private void alsDefaultMarkierenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (parent.PinEnterIfNeeded(false))
			{
				// Because of the short-circuit, setDefaultContainer runs only for a single
				// selected row, and it gets that row's slot index. After success, the reload
				// rebuilds the view from the card.
				if ((dgvData.SelectedRows.Count == 1) && CSPUniCard.setDefaultContainer(Convert.ToInt32(dgvData.SelectedRows[0].Cells["ID"].Value.ToString()), myCard))
				{
					MessageBox.Show("Setting the default container succeeded", "Setting default container", MessageBoxButtons.OK, MessageBoxIcon.Information);
					parent.ReloadPlugin(NodeName);
				}
				else
				{
					MessageBox.Show("An error occured while setting the default container", "Setting default container", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}
				
		private void löschenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (dgvData.SelectedRows.Count != 1)
				return;

			// The ID cell is the slot index from LoadData, passed unchanged to the invalidate
			// call.
			int ID = Convert.ToInt32(dgvData.SelectedRows[0].Cells[0].Value.ToString());

			// QUANEVIO4 cards go through CSPUniCard, and all other cards through CSP.
			if (myCard.IsQUANEVIO4Card)
			{
				if (!CSPUniCard.invalidateContainer(ID, myCard, false))
				{
					MessageBox.Show("Deleting container failed", "Deleting container", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
				MessageBox.Show("Deleting container succeeded", "Deleting container", MessageBoxButtons.OK, MessageBoxIcon.Information);
				// On success, the parent reloads this node, which rebuilds the grid from the
				// card's current state.
				parent.ReloadPlugin(NodeName);

			}
			else
			{
				if (!CSP.invalidateContainer(ID, myCard))
				{
					MessageBox.Show("Deleting container failed", "Deleting container", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

				MessageBox.Show("Deleting container succeeded", "Deleting container", MessageBoxButtons.OK, MessageBoxIcon.Information);
				parent.ReloadPlugin(NodeName);
			}
		}

		private void bViewCertificate_Click(object sender, EventArgs e)
		{
			MiniDriverContainerInfo info = getSelected();

			if (info == null)
				return;

			// The certificate is read from the card using the container's AID, certificate file ID
			// and RNR. Nothing is shown when loading returns null.
			X509Certificate2 cert = CertificateManager.LoadCert(myCard, info.AID, info.FileIDCertAsString, info.RNR, null);

			if (cert != null)				
				X509Certificate2UI.DisplayCertificate(cert, Handle);			
		}

		private void bImportCert_Click(object sender, EventArgs e)
		{
			MiniDriverContainerInfo info = getSelected();

			if (info == null)
				return;
		}

		private void bDeleteCert_Click(object sender, EventArgs e)
		{
			MiniDriverContainerInfo info = getSelected();

			if (info == null)
				return;
		}

		private void bRenewCertificate_Click(object sender, EventArgs e)
		{
			MiniDriverContainerInfo info = getSelected();

			if (info == null)
				return;
			
			// Overwrites the certificate file of the selected container, passing German as the
			// language.
			CertificateManager.Overwrite(Languages.German, myCard, info.AID, info.FileIDCertAsString);
		}
				
		private void bPrivateStore_Click(object sender, EventArgs e)
		{
			MiniDriverContainerInfo info = getSelected();

			if (info == null)
				return;
				
			parent.ReloadPlugin(NodeName);
		}

		private void bMachineStore_Click(object sender, EventArgs e)
		{
			
		}

        private void bImport_Click(object sender, EventArgs e)
        {
            if(getSelected() == null)
                return;

            KeyManager mgr = new KeyManager(myCard, Languages.German);
        }

        /// <summary>
        /// Together with mProfessional_Click, keeps the two menu items exclusive: the chosen one is
        /// checked and the other cleared.
        /// </summary>
        private void standardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.mStandard.Checked = true;
            this.mProfessional.Checked = false;
        }

        private void mProfessional_Click(object sender, EventArgs e)
        {
            this.mStandard.Checked = false;
            this.mProfessional.Checked = true;
        }

        private void bInitMSCP_Click(object sender, EventArgs e)
        {
            // PIN entry is requested first, and CSP.cleanUp runs only if it succeeds.
            if (parent.PinEnterIfNeeded(false))
            {
                CSP.cleanUp(myCard);												
            }
        }

		private void tsbReadBinary_Click(object sender, EventArgs e)
		{
			// Reads the CMAP entries directly from the card and lists each entry that has data,
			// one per line, in a message box. A null result shows nothing.
			CMAPEntry[] vCMAP = quanevioVFS.readCMAPEntries(myCard);
			if (vCMAP == null)
				return;
			StringBuilder sb = new StringBuilder();

			foreach (var cmap in vCMAP)
			{
				if (cmap.CMAPData != null)
					sb.Append(cmap.ToString() + "\r\n");
			}

			MessageBox.Show(sb.ToString(), "CMAPFILE", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

	}
}
