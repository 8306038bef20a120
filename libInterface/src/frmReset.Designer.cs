#nullable disable
namespace libInterface
{
    partial class frmReset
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmReset));
            this.panel1 = new System.Windows.Forms.Panel();
            this.bCancel = new System.Windows.Forms.Button();
            this.bReset = new System.Windows.Forms.Button();
            this.cbCMapFile = new System.Windows.Forms.CheckBox();
            this.cbTsecMapfile = new System.Windows.Forms.CheckBox();
            this.cbCache = new System.Windows.Forms.CheckBox();
            this.cbCardApps = new System.Windows.Forms.CheckBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.cbFiles = new System.Windows.Forms.CheckedListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Controls.Add(this.bCancel);
            this.panel1.Controls.Add(this.bReset);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 348);
            this.panel1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(670, 48);
            this.panel1.TabIndex = 0;
            // 
            // bCancel
            // 
            this.bCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(544, 13);
            this.bCancel.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(117, 29);
            this.bCancel.TabIndex = 1;
            this.bCancel.Text = "Abbrechen";
            this.bCancel.UseVisualStyleBackColor = true;
            // 
            // bReset
            // 
            this.bReset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bReset.Location = new System.Drawing.Point(420, 13);
            this.bReset.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.bReset.Name = "bReset";
            this.bReset.Size = new System.Drawing.Size(117, 29);
            this.bReset.TabIndex = 0;
            this.bReset.Text = "Zurücksetzen";
            this.bReset.UseVisualStyleBackColor = true;
            this.bReset.Click += new System.EventHandler(this.bReset_Click);
            // 
            // cbCMapFile
            // 
            this.cbCMapFile.AutoSize = true;
            this.cbCMapFile.Checked = true;
            this.cbCMapFile.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbCMapFile.Enabled = false;
            this.cbCMapFile.Location = new System.Drawing.Point(46, 28);
            this.cbCMapFile.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.cbCMapFile.Name = "cbCMapFile";
            this.cbCMapFile.Size = new System.Drawing.Size(164, 19);
            this.cbCMapFile.TabIndex = 1;
            this.cbCMapFile.Text = "Container - Mapfile leeren";
            this.cbCMapFile.UseVisualStyleBackColor = true;
            // 
            // cbTsecMapfile
            // 
            this.cbTsecMapfile.AutoSize = true;
            this.cbTsecMapfile.Checked = true;
            this.cbTsecMapfile.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbTsecMapfile.Enabled = false;
            this.cbTsecMapfile.Location = new System.Drawing.Point(46, 54);
            this.cbTsecMapfile.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.cbTsecMapfile.Name = "cbTsecMapfile";
            this.cbTsecMapfile.Size = new System.Drawing.Size(239, 19);
            this.cbTsecMapfile.TabIndex = 2;
            this.cbTsecMapfile.Text = "QUANEVIO Container - Zuordnung bereinigen";
            this.cbTsecMapfile.UseVisualStyleBackColor = true;
            // 
            // cbCache
            // 
            this.cbCache.AutoSize = true;
            this.cbCache.Enabled = false;
            this.cbCache.Location = new System.Drawing.Point(46, 81);
            this.cbCache.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.cbCache.Name = "cbCache";
            this.cbCache.Size = new System.Drawing.Size(147, 19);
            this.cbCache.TabIndex = 3;
            this.cbCache.Text = "CSP Cache - File leeren";
            this.cbCache.UseVisualStyleBackColor = true;
            // 
            // cbCardApps
            // 
            this.cbCardApps.AutoSize = true;
            this.cbCardApps.Enabled = false;
            this.cbCardApps.Location = new System.Drawing.Point(46, 107);
            this.cbCardApps.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.cbCardApps.Name = "cbCardApps";
            this.cbCardApps.Size = new System.Drawing.Size(147, 19);
            this.cbCardApps.TabIndex = 4;
            this.cbCardApps.Text = "CSP Cardapps - File zurücksetzen";
            this.cbCardApps.UseVisualStyleBackColor = true;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(352, 14);
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(289, 300);
            this.pictureBox1.TabIndex = 4;
            this.pictureBox1.TabStop = false;
            // 
            // cbFiles
            // 
            this.cbFiles.Enabled = false;
            this.cbFiles.FormattingEnabled = true;
            this.cbFiles.Location = new System.Drawing.Point(46, 153);
            this.cbFiles.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.cbFiles.Name = "cbFiles";
            this.cbFiles.Size = new System.Drawing.Size(288, 148);
            this.cbFiles.TabIndex = 5;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(42, 135);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(104, 15);
            this.label1.TabIndex = 6;
            this.label1.Text = "CSP Files löschen :";
            // 
            // frmReset
            // 
            this.AcceptButton = this.bReset;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(670, 396);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cbFiles);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.cbCache);
            this.Controls.Add(this.cbCardApps);
            this.Controls.Add(this.cbTsecMapfile);
            this.Controls.Add(this.cbCMapFile);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.Name = "frmReset";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "MSCP Applikation zurücksetzen";
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button bCancel;
        private System.Windows.Forms.Button bReset;
        private System.Windows.Forms.CheckBox cbCMapFile;
        private System.Windows.Forms.CheckBox cbTsecMapfile;
        private System.Windows.Forms.CheckBox cbCache;
        private System.Windows.Forms.CheckBox cbCardApps;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.CheckedListBox cbFiles;
        private System.Windows.Forms.Label label1;
    }
}
