namespace libInterface {
    partial class ucContainerHandling {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucContainerHandling));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.bSetDefault = new System.Windows.Forms.ToolStripButton();
            this.bDelete = new System.Windows.Forms.ToolStripButton();
            this.bCert = new System.Windows.Forms.ToolStripSplitButton();
            this.bShowCert = new System.Windows.Forms.ToolStripMenuItem();
            this.bImportCert = new System.Windows.Forms.ToolStripMenuItem();
            this.bRenewCert = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.bDeleteCert = new System.Windows.Forms.ToolStripMenuItem();
            this.bCertStore = new System.Windows.Forms.ToolStripDropDownButton();
            this.bImportPrivateStore = new System.Windows.Forms.ToolStripMenuItem();
            this.bImportMachineStore = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1 = new System.Windows.Forms.Panel();
            this.ofCert = new System.Windows.Forms.OpenFileDialog();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bSetDefault,
            this.bDelete,
            this.bCert,
            this.bCertStore});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.ManagerRenderMode;
            this.toolStrip1.Size = new System.Drawing.Size(458, 54);
            this.toolStrip1.TabIndex = 6;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // bSetDefault
            // 
            this.bSetDefault.Image = ((System.Drawing.Image)(resources.GetObject("bSetDefault.Image")));
            this.bSetDefault.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bSetDefault.Name = "bSetDefault";
            this.bSetDefault.Size = new System.Drawing.Size(124, 51);
            this.bSetDefault.Text = "Als Default markieren";
            this.bSetDefault.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.bSetDefault.Click += new System.EventHandler(this.bSetDefault_Click);
            // 
            // bDelete
            // 
            this.bDelete.Image = ((System.Drawing.Image)(resources.GetObject("bDelete.Image")));
            this.bDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bDelete.Name = "bDelete";
            this.bDelete.Size = new System.Drawing.Size(55, 51);
            this.bDelete.Text = "Löschen";
            this.bDelete.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.bDelete.Click += new System.EventHandler(this.bDelete_Click);
            // 
            // bCert
            // 
            this.bCert.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bShowCert,
            this.bImportCert,
            this.bRenewCert,
            this.toolStripMenuItem1,
            this.bDeleteCert});
            this.bCert.Image = ((System.Drawing.Image)(resources.GetObject("bCert.Image")));
            this.bCert.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bCert.Name = "bCert";
            this.bCert.Size = new System.Drawing.Size(70, 51);
            this.bCert.Text = "Zertifikat";
            this.bCert.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.bCert.ToolTipText = "Pin freischalten";
            // 
            // bShowCert
            // 
            this.bShowCert.Name = "bShowCert";
            this.bShowCert.Size = new System.Drawing.Size(136, 22);
            this.bShowCert.Text = "Anzeigen";
            this.bShowCert.Click += new System.EventHandler(this.anzeigenToolStripMenuItem_Click);
            // 
            // bImportCert
            // 
            this.bImportCert.Name = "bImportCert";
            this.bImportCert.Size = new System.Drawing.Size(136, 22);
            this.bImportCert.Text = "Importieren";
            // 
            // bRenewCert
            // 
            this.bRenewCert.Name = "bRenewCert";
            this.bRenewCert.Size = new System.Drawing.Size(136, 22);
            this.bRenewCert.Text = "Erneuern";
            this.bRenewCert.Click += new System.EventHandler(this.bRenewCert_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(133, 6);
            // 
            // bDeleteCert
            // 
            this.bDeleteCert.Enabled = false;
            this.bDeleteCert.Name = "bDeleteCert";
            this.bDeleteCert.Size = new System.Drawing.Size(136, 22);
            this.bDeleteCert.Text = "Leeren";
            // 
            // bCertStore
            // 
            this.bCertStore.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bImportPrivateStore,
            this.bImportMachineStore});
            this.bCertStore.Image = ((System.Drawing.Image)(resources.GetObject("bCertStore.Image")));
            this.bCertStore.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bCertStore.Name = "bCertStore";
            this.bCertStore.Size = new System.Drawing.Size(116, 51);
            this.bCertStore.Text = "Zertifikatsspeicher";
            this.bCertStore.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            // 
            // bImportPrivateStore
            // 
            this.bImportPrivateStore.Image = ((System.Drawing.Image)(resources.GetObject("bImportPrivateStore.Image")));
            this.bImportPrivateStore.Name = "bImportPrivateStore";
            this.bImportPrivateStore.Size = new System.Drawing.Size(251, 22);
            this.bImportPrivateStore.Text = "Zu Privatem Speicher hinzufügen";
            this.bImportPrivateStore.Click += new System.EventHandler(this.bImportPrivateStore_Click);
            // 
            // bImportMachineStore
            // 
            this.bImportMachineStore.Image = ((System.Drawing.Image)(resources.GetObject("bImportMachineStore.Image")));
            this.bImportMachineStore.Name = "bImportMachineStore";
            this.bImportMachineStore.Size = new System.Drawing.Size(251, 22);
            this.bImportMachineStore.Text = "Zu Machinenspeicher hinzufügen";
            this.bImportMachineStore.Click += new System.EventHandler(this.bImportMachineStore_Click);
            // 
            // panel1
            // 
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 54);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(458, 299);
            this.panel1.TabIndex = 7;
            // 
            // ofCert
            // 
            this.ofCert.Filter = "Zertifikate|*.crt|Alle Dateien|*.*";
            this.ofCert.Title = "Wählen Sie ein Zertifikat aus";
            // 
            // ucContainerHandling
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.toolStrip1);
            this.Name = "ucContainerHandling";
            this.Size = new System.Drawing.Size(458, 353);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton bDelete;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ToolStripSplitButton bCert;
        private System.Windows.Forms.ToolStripMenuItem bShowCert;
        private System.Windows.Forms.ToolStripMenuItem bRenewCert;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem bDeleteCert;
        private System.Windows.Forms.ToolStripButton bSetDefault;
        private System.Windows.Forms.ToolStripDropDownButton bCertStore;
        private System.Windows.Forms.ToolStripMenuItem bImportPrivateStore;
        private System.Windows.Forms.ToolStripMenuItem bImportMachineStore;
        private System.Windows.Forms.OpenFileDialog ofCert;
        private System.Windows.Forms.ToolStripMenuItem bImportCert;
    }
}
