namespace libPinHandling
{
    partial class ucPinHandling
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucPinHandling));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.bPinEnter = new System.Windows.Forms.ToolStripButton();
            this.bPinChange = new System.Windows.Forms.ToolStripButton();
            this.bPinResetCount = new System.Windows.Forms.ToolStripButton();
            this.bPinInit = new System.Windows.Forms.ToolStripButton();
            this.bFreischalten = new System.Windows.Forms.ToolStripDropDownButton();
            this.bPukFile = new System.Windows.Forms.ToolStripButton();
            this.bPukDelete = new System.Windows.Forms.ToolStripButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripMargin = new System.Windows.Forms.Padding(0);
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bPinEnter,
            this.bPinChange,
            this.bPinResetCount,
            this.bPinInit,
            this.bFreischalten,
            this.bPukFile,
            this.bPukDelete});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Padding = new System.Windows.Forms.Padding(0);
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip1.Size = new System.Drawing.Size(750, 54);
            this.toolStrip1.TabIndex = 6;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // bPinEnter
            // 
            this.bPinEnter.Image = ((System.Drawing.Image)(resources.GetObject("bPinEnter.Image")));
            this.bPinEnter.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bPinEnter.Name = "bPinEnter";
            this.bPinEnter.Size = new System.Drawing.Size(80, 51);
            this.bPinEnter.Text = "Pin eingeben";
            this.bPinEnter.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.bPinEnter.Click += new System.EventHandler(this.bPinEnter_Click);
            // 
            // bPinChange
            // 
            this.bPinChange.Image = ((System.Drawing.Image)(resources.GetObject("bPinChange.Image")));
            this.bPinChange.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bPinChange.Name = "bPinChange";
            this.bPinChange.Size = new System.Drawing.Size(68, 51);
            this.bPinChange.Text = "Pin ändern";
            this.bPinChange.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.bPinChange.Click += new System.EventHandler(this.bPinChange_Click);
            // 
            // bPinResetCount
            // 
            this.bPinResetCount.Image = ((System.Drawing.Image)(resources.GetObject("bPinResetCount.Image")));
            this.bPinResetCount.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bPinResetCount.Name = "bPinResetCount";
            this.bPinResetCount.Size = new System.Drawing.Size(102, 51);
            this.bPinResetCount.Text = "FBZ zurücksetzen";
            this.bPinResetCount.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.bPinResetCount.Click += new System.EventHandler(this.bPinResetCount_Click);
            // 
            // bPinInit
            // 
            this.bPinInit.Image = ((System.Drawing.Image)(resources.GetObject("bPinInit.Image")));
            this.bPinInit.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bPinInit.Name = "bPinInit";
            this.bPinInit.Size = new System.Drawing.Size(94, 51);
            this.bPinInit.Text = "Pin initialisieren";
            this.bPinInit.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.bPinInit.Click += new System.EventHandler(this.bPinInit_Click);
            // 
            // bFreischalten
            // 
            this.bFreischalten.Image = ((System.Drawing.Image)(resources.GetObject("bFreischalten.Image")));
            this.bFreischalten.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bFreischalten.Name = "bFreischalten";
            this.bFreischalten.Size = new System.Drawing.Size(101, 51);
            this.bFreischalten.Text = "Pin freischalten";
            this.bFreischalten.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            // 
            // bPukFile
            // 
            this.bPukFile.Image = ((System.Drawing.Image)(resources.GetObject("bPukFile.Image")));
            this.bPukFile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bPukFile.Name = "bPukFile";
            this.bPukFile.Size = new System.Drawing.Size(82, 51);
            this.bPukFile.Text = "Puk File lesen";
            this.bPukFile.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.bPukFile.Click += new System.EventHandler(this.bPukFile_Click);
            // 
            // bPukDelete
            // 
            this.bPukDelete.Image = ((System.Drawing.Image)(resources.GetObject("bPukDelete.Image")));
            this.bPukDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bPukDelete.Name = "bPukDelete";
            this.bPukDelete.Size = new System.Drawing.Size(96, 51);
            this.bPukDelete.Text = "Puk File löschen";
            this.bPukDelete.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.bPukDelete.Click += new System.EventHandler(this.bPukDelete_Click);
            // 
            // panel1
            // 
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 54);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(750, 384);
            this.panel1.TabIndex = 7;
            // 
            // ucPinHandling
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.toolStrip1);
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.Name = "ucPinHandling";
            this.Size = new System.Drawing.Size(750, 438);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton bPinEnter;
        private System.Windows.Forms.ToolStripButton bPinChange;
        private System.Windows.Forms.ToolStripButton bPinInit;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ToolStripButton bPinResetCount;
        private System.Windows.Forms.ToolStripDropDownButton bFreischalten;
        private System.Windows.Forms.ToolStripButton bPukFile;
        private System.Windows.Forms.ToolStripButton bPukDelete;
       
    }
}
