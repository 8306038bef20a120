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
	public class ucMapFileView : UserControl
	{		
		private SmartCard myCard;
		private libBaseCSP4 parent;
		private MiniDriverContainerInfo[] myContainer;        
        private String NodeName;
        private VersionInformation myVersion;

        private System.ComponentModel.IContainer components;
		private DataGridView dgvData;
        private ToolStrip toolStrip1;
        private OpenFileDialog ofp12;
        private ImageList ilMain;
		private ToolStripDropDownButton bContainer;
		private ToolStripMenuItem bCreateContainer;
        private ToolStripMenuItem bSetDefault;
        private ToolStripMenuItem bDeleteContainer;
        private ToolStripDropDownButton bCert;
		private ToolStripMenuItem bViewCertificate;
		private ToolStripMenuItem bRenewCertificate;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem bStoreImport;
		private ToolStripMenuItem bPrivateStore;
		private ToolStripMenuItem bMachineStore;
		private ToolStripDropDownButton bKeyPair;
        private ToolStripMenuItem bImport;
        private ToolStripMenuItem bdeleteKeyPair;
        private ToolStripButton bInitMSCP;
        private ToolStripDropDownButton bAnsicht;
        private ToolStripMenuItem mStandard;
        private ToolStripMenuItem mProfessional;
        private Panel pHeader;
        private Label lHeader;
        private OpenFileDialog ofCert;
        private DataGridViewTextBoxColumn ID;
        private DataGridViewTextBoxColumn Containername;
        private DataGridViewTextBoxColumn Usage;
        private DataGridViewTextBoxColumn Application;
        private DataGridViewTextBoxColumn KeyID;
        private DataGridViewTextBoxColumn AlgoID;
        private DataGridViewTextBoxColumn KeySizeSize;
        private DataGridViewTextBoxColumn CertFile;
        private DataGridViewTextBoxColumn Flags;
		private ToolStripButton tsbReadBinary;

		public ucMapFileView(VersionInformation v, libBaseCSP4 PlugIn)
		{			
			InitializeComponent();
			this.parent = PlugIn;
            myVersion = v;

			// Metro builds hide the container, key pair, store import and renew actions.
			if (myVersion.Versiontype == VersionType.Metro)
			{
				bContainer.Visible = false;
				bKeyPair.Visible = false;
				bStoreImport.Visible = false;				
				bRenewCertificate.Visible = false;
			}
			tsbReadBinary.Visible = true;				
			// Null event args are fine here because the handler only sets the check marks, so the
			// view starts in Standard mode.
			this.standardToolStripMenuItem_Click(this, null);
		}

		public void LoadData(MiniDriverContainerInfo[] cInfo, SmartCard Card, String Node)
		{			
			this.myCard = Card;
			this.myContainer = cInfo;
            NodeName = Node;

			for (int i = 0; i < cInfo.Length; i++)
			{
                // A slot counts as empty when it is null or its CMAP flags or info version are 0.
                // Empty slots still get a blank row, so row i always shows slot i and the Index
                // column can be used as the slot number.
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
			return libInterface.Helper.GetKeySpecString((int)bKeySpec);
		}
		private String getCertFile(UInt16 wQuanevioSecretID)
		{
			String wResult = wQuanevioSecretID.ToString("X4");

			// The prefixes must match getAppString. For example, 0x0912 formats as "0912", has the
			// known prefix "09", and yields cert file "12".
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
				// The first two hex digits are shown, so 0x1A05 gives "Unknown AppID 1A".
				wResult = "Unknown AppID " + wQuanevioSecretID.ToString("X4").Substring(0, 2);
			}

			return wResult;
        }
		
		private void dgvData_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
		{		
			// Only even rows are painted. Odd rows keep the grid's default background.
			if (e.RowIndex % 2 == 0)
				dgvData.Rows[e.RowIndex].DefaultCellStyle.BackColor = System.Drawing.Color.BlanchedAlmond;			
		}		

		public System.Drawing.Image YesOrNo(Boolean bValue)
		{
            // Image 1 is the "yes" icon and image 0 is the empty icon, matching the key names set
            // in InitializeComponent.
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

		private MiniDriverContainerInfo getContainerbyTSECIndex(SecretID secretID)
		{
			if (myContainer == null)
				return null;

			foreach (MiniDriverContainerInfo i in myContainer)
			{
                // The first container whose secret ID matches wins, so duplicate IDs resolve to
                // the lowest slot.
                if (i != null && i.myInfo.wQuanevioSecretID == secretID.getSecretID())
					return i;
			}			
			return null;
		}

		private MiniDriverContainerInfo getSelected()
		{
			try
			{

				if (dgvData.SelectedRows.Count != 1)
					return null;

				// Column 2 holds the secret ID as four hex digits, such as "0912". Any exception
				// while reading or parsing the cell, as on a blank row, makes this return null.
				SecretID secretID = new SecretID(dgvData.SelectedRows[0].Cells[2].Value.ToString());
				
				return getContainerbyTSECIndex(secretID);
			}
			catch (Exception) { }

			return null;
		}
		
		private void anlegenToolStripMenuItem_Click(object sender, EventArgs e)
		{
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
				// The slot index from the ID column is passed, not the secret ID. If the row count
				// is not 1, setDefaultContainer is never called and the error message appears.
				if ((dgvData.SelectedRows.Count == 1) && CSPUniCard.setDefaultContainer(Convert.ToInt32(dgvData.SelectedRows[0].Cells["ID"].Value.ToString()), myCard))
				{
					MessageBox.Show("Setting the default container succeeded", "Setting default container", MessageBoxButtons.OK, MessageBoxIcon.Information);
					// Reloading the plugin rebuilds this view from the card, so the grid reflects
					// the new default.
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

			// Column 0 is the slot index, which stays valid even for blank rows.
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

			// Nothing is shown when the certificate cannot be loaded. Handle makes this control
			// the dialog's owner.
			X509Certificate2 xx509 = CertificateManager.LoadCert(myCard, info.AID, info.FileIDCertAsString, info.RNR, null);

			if (xx509 != null)				
				X509Certificate2UI.DisplayCertificate(xx509, Handle);			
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

        private void standardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Standard and Erweitert are kept mutually exclusive.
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
            // The cleanup runs only after the PIN check succeeds.
            if (parent.PinEnterIfNeeded(false))
            {
                CSP.cleanUp(myCard);												
            }
        }

		private void tsbReadBinary_Click(object sender, EventArgs e)
		{
			CMAPEntry[] vCMAP = quanevioVFS.readCMAPEntries(myCard);
			if (vCMAP == null)
				return;
			StringBuilder sb = new StringBuilder();

			foreach (var cmap in vCMAP)
			{
				// Entries without CMAP data are skipped, and each remaining entry gets its own
				// line.
				if (cmap.CMAPData != null)
					sb.Append(cmap.ToString() + "\r\n");
			}

			MessageBox.Show(sb.ToString(), "CMAPFILE", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucMapFileView));
            this.dgvData = new System.Windows.Forms.DataGridView();
            this.ID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Containername = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Usage = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Application = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.KeyID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AlgoID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.KeySizeSize = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CertFile = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Flags = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.bContainer = new System.Windows.Forms.ToolStripDropDownButton();
            this.bCreateContainer = new System.Windows.Forms.ToolStripMenuItem();
            this.bSetDefault = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.bDeleteContainer = new System.Windows.Forms.ToolStripMenuItem();
            this.bCert = new System.Windows.Forms.ToolStripDropDownButton();
            this.bViewCertificate = new System.Windows.Forms.ToolStripMenuItem();
            this.bStoreImport = new System.Windows.Forms.ToolStripMenuItem();
            this.bPrivateStore = new System.Windows.Forms.ToolStripMenuItem();
            this.bMachineStore = new System.Windows.Forms.ToolStripMenuItem();
            this.bRenewCertificate = new System.Windows.Forms.ToolStripMenuItem();
            this.bKeyPair = new System.Windows.Forms.ToolStripDropDownButton();
            this.bImport = new System.Windows.Forms.ToolStripMenuItem();
            this.bdeleteKeyPair = new System.Windows.Forms.ToolStripMenuItem();
            this.bInitMSCP = new System.Windows.Forms.ToolStripButton();
            this.bAnsicht = new System.Windows.Forms.ToolStripDropDownButton();
            this.mStandard = new System.Windows.Forms.ToolStripMenuItem();
            this.mProfessional = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbReadBinary = new System.Windows.Forms.ToolStripButton();
            this.ofp12 = new System.Windows.Forms.OpenFileDialog();
            this.pHeader = new System.Windows.Forms.Panel();
            this.lHeader = new System.Windows.Forms.Label();
            this.ofCert = new System.Windows.Forms.OpenFileDialog();
            this.ilMain = new System.Windows.Forms.ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.dgvData)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.pHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgvData
            // 
            this.dgvData.AllowUserToAddRows = false;
            this.dgvData.AllowUserToDeleteRows = false;
            this.dgvData.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dgvData.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCells;
            this.dgvData.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvData.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.dgvData.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dgvData.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvData.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ID,
            this.Containername,
            this.Usage,
            this.Application,
            this.KeyID,
            this.AlgoID,
            this.KeySizeSize,
            this.CertFile,
            this.Flags});
            this.dgvData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvData.Location = new System.Drawing.Point(0, 82);
            this.dgvData.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.dgvData.MultiSelect = false;
            this.dgvData.Name = "dgvData";
            this.dgvData.ReadOnly = true;
            this.dgvData.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dgvData.RowHeadersVisible = false;
            this.dgvData.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            this.dgvData.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvData.ShowEditingIcon = false;
            this.dgvData.Size = new System.Drawing.Size(1253, 515);
            this.dgvData.TabIndex = 1;
            this.dgvData.RowPrePaint += new System.Windows.Forms.DataGridViewRowPrePaintEventHandler(this.dgvData_RowPrePaint);
            this.dgvData.SelectionChanged += new System.EventHandler(this.dgvData_SelectionChanged);
            // 
            // ID
            // 
            this.ID.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.ID.HeaderText = "Index";
            this.ID.Name = "ID";
            this.ID.ReadOnly = true;
            this.ID.Width = 61;
            // 
            // Containername
            // 
            this.Containername.HeaderText = "Containername";
            this.Containername.Name = "Containername";
            this.Containername.ReadOnly = true;
            this.Containername.Width = 114;
            // 
            // Usage
            // 
            this.Usage.FillWeight = 130F;
            this.Usage.HeaderText = "SecretID";
            this.Usage.Name = "Usage";
            this.Usage.ReadOnly = true;
            this.Usage.Width = 75;
            // 
            // Application
            // 
            this.Application.FillWeight = 130F;
            this.Application.HeaderText = "Application";
            this.Application.Name = "Application";
            this.Application.ReadOnly = true;
            this.Application.Width = 93;
            // 
            // KeyID
            // 
            this.KeyID.HeaderText = "PinID";
            this.KeyID.Name = "KeyID";
            this.KeyID.ReadOnly = true;
            this.KeyID.Width = 60;
            // 
            // AlgoID
            // 
            this.AlgoID.HeaderText = "AlgoID";
            this.AlgoID.Name = "AlgoID";
            this.AlgoID.ReadOnly = true;
            this.AlgoID.Width = 68;
            // 
            // KeySizeSize
            // 
            this.KeySizeSize.HeaderText = "Size";
            this.KeySizeSize.Name = "KeySizeSize";
            this.KeySizeSize.ReadOnly = true;
            this.KeySizeSize.Width = 52;
            // 
            // CertFile
            // 
            this.CertFile.HeaderText = "CertFile";
            this.CertFile.Name = "CertFile";
            this.CertFile.ReadOnly = true;
            this.CertFile.Width = 72;
            // 
            // Flags
            // 
            this.Flags.HeaderText = "Flags";
            this.Flags.Name = "Flags";
            this.Flags.ReadOnly = true;
            this.Flags.Width = 59;
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bContainer,
            this.bCert,
            this.bKeyPair,
            this.bInitMSCP,
            this.bAnsicht,
            this.tsbReadBinary});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip1.Size = new System.Drawing.Size(1253, 54);
            this.toolStrip1.TabIndex = 7;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // bContainer
            // 
            this.bContainer.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bCreateContainer,
            this.bSetDefault,
            this.toolStripMenuItem2,
            this.bDeleteContainer});
            this.bContainer.Image = ((System.Drawing.Image)(resources.GetObject("bContainer.Image")));
            this.bContainer.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bContainer.Name = "bContainer";
            this.bContainer.Size = new System.Drawing.Size(72, 51);
            this.bContainer.Text = "Container";
            this.bContainer.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            // 
            // bCreateContainer
            // 
            this.bCreateContainer.Enabled = false;
            this.bCreateContainer.Name = "bCreateContainer";
            this.bCreateContainer.Size = new System.Drawing.Size(187, 22);
            this.bCreateContainer.Text = "Anlegen";
            this.bCreateContainer.Visible = false;
            this.bCreateContainer.Click += new System.EventHandler(this.anlegenToolStripMenuItem_Click);
            // 
            // bSetDefault
            // 
            this.bSetDefault.Name = "bSetDefault";
            this.bSetDefault.Size = new System.Drawing.Size(187, 22);
            this.bSetDefault.Text = "Als Default markieren";
            this.bSetDefault.Click += new System.EventHandler(this.alsDefaultMarkierenToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(184, 6);
            // 
            // bDeleteContainer
            // 
            this.bDeleteContainer.Name = "bDeleteContainer";
            this.bDeleteContainer.Size = new System.Drawing.Size(187, 22);
            this.bDeleteContainer.Text = "Löschen";
            this.bDeleteContainer.Click += new System.EventHandler(this.löschenToolStripMenuItem_Click);
            // 
            // bCert
            // 
            this.bCert.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bViewCertificate,
            this.bStoreImport,
            this.bRenewCertificate});
            this.bCert.Enabled = false;
            this.bCert.Image = ((System.Drawing.Image)(resources.GetObject("bCert.Image")));
            this.bCert.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bCert.Name = "bCert";
            this.bCert.Size = new System.Drawing.Size(67, 51);
            this.bCert.Text = "Zertifikat";
            this.bCert.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.bCert.Visible = false;
            // 
            // bViewCertificate
            // 
            this.bViewCertificate.Name = "bViewCertificate";
            this.bViewCertificate.Size = new System.Drawing.Size(211, 22);
            this.bViewCertificate.Text = "Anzeigen";
            this.bViewCertificate.Click += new System.EventHandler(this.bViewCertificate_Click);
            // 
            // bStoreImport
            // 
            this.bStoreImport.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bPrivateStore,
            this.bMachineStore});
            this.bStoreImport.Name = "bStoreImport";
            this.bStoreImport.Size = new System.Drawing.Size(211, 22);
            this.bStoreImport.Text = "Lokaler Zertifikatsspeicher";
            // 
            // bPrivateStore
            // 
            this.bPrivateStore.Name = "bPrivateStore";
            this.bPrivateStore.Size = new System.Drawing.Size(176, 22);
            this.bPrivateStore.Text = "Privater Speicher";
            this.bPrivateStore.Click += new System.EventHandler(this.bPrivateStore_Click);
            // 
            // bMachineStore
            // 
            this.bMachineStore.Name = "bMachineStore";
            this.bMachineStore.Size = new System.Drawing.Size(176, 22);
            this.bMachineStore.Text = "Maschinenspeicher";
            this.bMachineStore.Click += new System.EventHandler(this.bMachineStore_Click);
            // 
            // bRenewCertificate
            // 
            this.bRenewCertificate.Name = "bRenewCertificate";
            this.bRenewCertificate.Size = new System.Drawing.Size(211, 22);
            this.bRenewCertificate.Text = "Erneuern";
            this.bRenewCertificate.Click += new System.EventHandler(this.bRenewCertificate_Click);
            // 
            // bKeyPair
            // 
            this.bKeyPair.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bImport,
            this.bdeleteKeyPair});
            this.bKeyPair.Image = ((System.Drawing.Image)(resources.GetObject("bKeyPair.Image")));
            this.bKeyPair.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bKeyPair.Name = "bKeyPair";
            this.bKeyPair.Size = new System.Drawing.Size(91, 51);
            this.bKeyPair.Text = "Schlüsselpaar";
            this.bKeyPair.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.bKeyPair.Visible = false;
            // 
            // bImport
            // 
            this.bImport.Name = "bImport";
            this.bImport.Size = new System.Drawing.Size(136, 22);
            this.bImport.Text = "Importieren";
            this.bImport.Click += new System.EventHandler(this.bImport_Click);
            // 
            // bdeleteKeyPair
            // 
            this.bdeleteKeyPair.Name = "bdeleteKeyPair";
            this.bdeleteKeyPair.Size = new System.Drawing.Size(136, 22);
            this.bdeleteKeyPair.Text = "Löschen";
            // 
            // bInitMSCP
            // 
            this.bInitMSCP.Enabled = false;
            this.bInitMSCP.Image = ((System.Drawing.Image)(resources.GetObject("bInitMSCP.Image")));
            this.bInitMSCP.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bInitMSCP.Name = "bInitMSCP";
            this.bInitMSCP.Size = new System.Drawing.Size(49, 51);
            this.bInitMSCP.Text = "Update";
            this.bInitMSCP.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.bInitMSCP.ToolTipText = "Scannt die Karte nach neuen Zertifikaten";
            this.bInitMSCP.Visible = false;
            this.bInitMSCP.Click += new System.EventHandler(this.bInitMSCP_Click);
            // 
            // bAnsicht
            // 
            this.bAnsicht.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mStandard,
            this.mProfessional});
            this.bAnsicht.Enabled = false;
            this.bAnsicht.Image = ((System.Drawing.Image)(resources.GetObject("bAnsicht.Image")));
            this.bAnsicht.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bAnsicht.Name = "bAnsicht";
            this.bAnsicht.Size = new System.Drawing.Size(60, 51);
            this.bAnsicht.Text = "Ansicht";
            this.bAnsicht.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.bAnsicht.Visible = false;
            // 
            // mStandard
            // 
            this.mStandard.Checked = true;
            this.mStandard.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mStandard.Name = "mStandard";
            this.mStandard.Size = new System.Drawing.Size(180, 22);
            this.mStandard.Text = "Standard";
            this.mStandard.Click += new System.EventHandler(this.standardToolStripMenuItem_Click);
            // 
            // mProfessional
            // 
            this.mProfessional.Name = "mProfessional";
            this.mProfessional.Size = new System.Drawing.Size(180, 22);
            this.mProfessional.Text = "Erweitert";
            this.mProfessional.Click += new System.EventHandler(this.mProfessional_Click);
            // 
            // tsbReadBinary
            // 
            this.tsbReadBinary.Checked = true;
            this.tsbReadBinary.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tsbReadBinary.Image = ((System.Drawing.Image)(resources.GetObject("tsbReadBinary.Image")));
            this.tsbReadBinary.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbReadBinary.Name = "tsbReadBinary";
            this.tsbReadBinary.Size = new System.Drawing.Size(44, 51);
            this.tsbReadBinary.Text = "Binary";
            this.tsbReadBinary.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.tsbReadBinary.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsbReadBinary.Click += new System.EventHandler(this.tsbReadBinary_Click);
            // 
            // ofp12
            // 
            this.ofp12.Filter = "PKCS#12|*.p12||*.*";
            this.ofp12.InitialDirectory = "E:\\Mein Repository\\Wichtig\\Zertifikate";
            this.ofp12.Title = "PKCS#12 Datei auswählen";
            // 
            // pHeader
            // 
            this.pHeader.BackColor = System.Drawing.SystemColors.ControlDark;
            this.pHeader.Controls.Add(this.lHeader);
            this.pHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pHeader.Location = new System.Drawing.Point(0, 54);
            this.pHeader.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.pHeader.Name = "pHeader";
            this.pHeader.Size = new System.Drawing.Size(1253, 28);
            this.pHeader.TabIndex = 8;
            // 
            // lHeader
            // 
            this.lHeader.AutoSize = true;
            this.lHeader.BackColor = System.Drawing.Color.Transparent;
            this.lHeader.ForeColor = System.Drawing.Color.White;
            this.lHeader.Location = new System.Drawing.Point(6, 7);
            this.lHeader.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lHeader.Name = "lHeader";
            this.lHeader.Size = new System.Drawing.Size(107, 15);
            this.lHeader.TabIndex = 0;
            this.lHeader.Text = "Map-File Übersicht";
            // 
            // ofCert
            // 
            this.ofCert.Filter = "Zertifikate|*.crt|Alle Dateien|*.*";
            this.ofCert.Title = "Wählen Sie ein Zertifikat aus";
            // 
            // ilMain
            // 
            this.ilMain.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.ilMain.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilMain.ImageStream")));
            this.ilMain.TransparentColor = System.Drawing.Color.Transparent;
            this.ilMain.Images.SetKeyName(0, "empty.png");
            this.ilMain.Images.SetKeyName(1, "Yes v3.png");
            // 
            // ucMapFileView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dgvData);
            this.Controls.Add(this.pHeader);
            this.Controls.Add(this.toolStrip1);
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.Name = "ucMapFileView";
            this.Size = new System.Drawing.Size(1253, 597);
            ((System.ComponentModel.ISupportInitialize)(this.dgvData)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.pHeader.ResumeLayout(false);
            this.pHeader.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
