namespace libBaseCSP4
{
    partial class ucMapFileView
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.DataGridView dgvData;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.OpenFileDialog ofp12;
        private System.Windows.Forms.ToolStripDropDownButton bCert;
        private System.Windows.Forms.ToolStripMenuItem bViewCertificate;
        private System.Windows.Forms.ToolStripMenuItem bRenewCertificate;
        private System.Windows.Forms.Panel pHeader;
        private System.Windows.Forms.Label lHeader;
        private System.Windows.Forms.OpenFileDialog ofCert;
        private System.Windows.Forms.ImageList ilMain;
        private System.Windows.Forms.ToolStripDropDownButton bContainer;
        private System.Windows.Forms.ToolStripMenuItem bCreateContainer;
        private System.Windows.Forms.ToolStripMenuItem bSetDefault;
        private System.Windows.Forms.ToolStripMenuItem bDeleteContainer;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem bStoreImport;
        private System.Windows.Forms.ToolStripMenuItem bPrivateStore;
        private System.Windows.Forms.ToolStripMenuItem bMachineStore;
        private System.Windows.Forms.ToolStripDropDownButton bKeyPair;
        private System.Windows.Forms.ToolStripMenuItem bImport;
        private System.Windows.Forms.ToolStripMenuItem bdeleteKeyPair;
        private System.Windows.Forms.ToolStripButton bInitMSCP;
        private System.Windows.Forms.ToolStripDropDownButton bAnsicht;
        private System.Windows.Forms.ToolStripMenuItem mStandard;
        private System.Windows.Forms.ToolStripMenuItem mProfessional;
        private System.Windows.Forms.DataGridViewTextBoxColumn ID;
        private System.Windows.Forms.DataGridViewTextBoxColumn Containername;
        private System.Windows.Forms.DataGridViewTextBoxColumn Usage;
        private System.Windows.Forms.DataGridViewTextBoxColumn Application;
        private System.Windows.Forms.DataGridViewTextBoxColumn KeyID;
        private System.Windows.Forms.DataGridViewTextBoxColumn AlgoID;
        private System.Windows.Forms.DataGridViewTextBoxColumn KeySizeSize;
        private System.Windows.Forms.DataGridViewTextBoxColumn CertFile;
        private System.Windows.Forms.DataGridViewTextBoxColumn Flags;
        private System.Windows.Forms.ToolStripButton tsbReadBinary;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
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
            this.dgvData.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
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
            this.ofp12.Filter = "PKCS#12|*.p12|Alle Dateien|*.*";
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
            this.ilMain.Images.AddRange(new System.Drawing.Image[] { new System.Drawing.Bitmap(16, 16), new System.Drawing.Bitmap(16, 16) });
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
