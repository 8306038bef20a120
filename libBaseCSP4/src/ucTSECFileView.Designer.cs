namespace libBaseCSP4
{
    partial class ucTSECFileView
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        private void InitializeComponent()
        {
            this.dgvData = new System.Windows.Forms.DataGridView();
            this.ID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Version = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SecretID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.KeySpec = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Associated = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PinID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CertFile = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pHeader = new System.Windows.Forms.Panel();
            this.lHeader = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dgvData)).BeginInit();
            this.pHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgvData
            // 
            this.dgvData.AllowUserToAddRows = false;
            this.dgvData.AllowUserToDeleteRows = false;
            this.dgvData.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvData.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvData.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvData.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ID,
            this.Version,
            this.SecretID,
            this.KeySpec,
            this.Associated,
            this.PinID,
            this.AID,
            this.CertFile});
            this.dgvData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvData.MultiSelect = false;
            this.dgvData.Name = "dgvData";
            this.dgvData.ReadOnly = true;
            this.dgvData.RowHeadersVisible = false;
            this.dgvData.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvData.TabIndex = 1;
            this.ID.HeaderText = "Index";
            this.ID.Name = "ID";
            this.Version.HeaderText = "Version";
            this.Version.Name = "Version";
            this.SecretID.HeaderText = "SecretID";
            this.SecretID.Name = "SecretID";
            this.KeySpec.HeaderText = "KeySpec";
            this.KeySpec.Name = "KeySpec";
            this.Associated.HeaderText = "Associated";
            this.Associated.Name = "Associated";
            this.PinID.HeaderText = "PinID";
            this.PinID.Name = "PinID";
            this.AID.HeaderText = "Application";
            this.AID.Name = "AID";
            this.CertFile.HeaderText = "CertFile";
            this.CertFile.Name = "CertFile";
            // 
            // pHeader
            // 
            this.pHeader.BackColor = System.Drawing.SystemColors.ControlDark;
            this.pHeader.Controls.Add(this.lHeader);
            this.pHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pHeader.Name = "pHeader";
            this.pHeader.Size = new System.Drawing.Size(800, 28);
            this.pHeader.TabIndex = 0;
            // 
            // lHeader
            // 
            this.lHeader.AutoSize = true;
            this.lHeader.BackColor = System.Drawing.Color.Transparent;
            this.lHeader.ForeColor = System.Drawing.Color.White;
            this.lHeader.Location = new System.Drawing.Point(6, 7);
            this.lHeader.Name = "lHeader";
            this.lHeader.Text = "TSEC Mapfile Übersicht";
            // 
            // ucTSECFileView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dgvData);
            this.Controls.Add(this.pHeader);
            this.Name = "ucTSECFileView";
            this.Size = new System.Drawing.Size(800, 500);
            ((System.ComponentModel.ISupportInitialize)(this.dgvData)).EndInit();
            this.pHeader.ResumeLayout(false);
            this.pHeader.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.DataGridView dgvData;
        private System.Windows.Forms.DataGridViewTextBoxColumn ID;
        private System.Windows.Forms.DataGridViewTextBoxColumn Version;
        private System.Windows.Forms.DataGridViewTextBoxColumn SecretID;
        private System.Windows.Forms.DataGridViewTextBoxColumn KeySpec;
        private System.Windows.Forms.DataGridViewTextBoxColumn Associated;
        private System.Windows.Forms.DataGridViewTextBoxColumn PinID;
        private System.Windows.Forms.DataGridViewTextBoxColumn AID;
        private System.Windows.Forms.DataGridViewTextBoxColumn CertFile;
        private System.Windows.Forms.Panel pHeader;
        private System.Windows.Forms.Label lHeader;
    }
}
