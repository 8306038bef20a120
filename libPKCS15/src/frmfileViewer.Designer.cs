namespace libPKCS15
{
    partial class frmfileViewer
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

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.bExit = new System.Windows.Forms.Button();
            this.tcMain = new System.Windows.Forms.TabControl();
            this.tpProperties = new System.Windows.Forms.TabPage();
            this.tpFCP = new System.Windows.Forms.TabPage();
            this.tpAccess = new System.Windows.Forms.TabPage();
            this.tpContent = new System.Windows.Forms.TabPage();
            this.RecordScroll = new System.Windows.Forms.HScrollBar();
            this.panel1.SuspendLayout();
            this.tcMain.SuspendLayout();
            this.tpContent.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.bExit);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 404);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(875, 39);
            this.panel1.TabIndex = 0;
            // 
            // bExit
            // 
            this.bExit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bExit.Location = new System.Drawing.Point(763, 6);
            this.bExit.Name = "bExit";
            this.bExit.Size = new System.Drawing.Size(100, 25);
            this.bExit.TabIndex = 0;
            this.bExit.Text = "Schließen";
            this.bExit.UseVisualStyleBackColor = true;
            this.bExit.Click += new System.EventHandler(this.bExit_Click);
            // 
            // tcMain
            // 
            this.tcMain.Controls.Add(this.tpProperties);
            this.tcMain.Controls.Add(this.tpFCP);
            this.tcMain.Controls.Add(this.tpAccess);
            this.tcMain.Controls.Add(this.tpContent);
            this.tcMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tcMain.Location = new System.Drawing.Point(0, 0);
            this.tcMain.Name = "tcMain";
            this.tcMain.SelectedIndex = 0;
            this.tcMain.Size = new System.Drawing.Size(875, 404);
            this.tcMain.TabIndex = 1;
            this.tcMain.SelectedIndexChanged += new System.EventHandler(this.tcMain_SelectedIndexChanged);
            // 
            // tpProperties
            // 
            this.tpProperties.Location = new System.Drawing.Point(4, 22);
            this.tpProperties.Name = "tpProperties";
            this.tpProperties.Padding = new System.Windows.Forms.Padding(3);
            this.tpProperties.Size = new System.Drawing.Size(867, 378);
            this.tpProperties.TabIndex = 0;
            this.tpProperties.Text = "Eigenschaften";
            this.tpProperties.UseVisualStyleBackColor = true;
            // 
            // tpFCP
            // 
            this.tpFCP.Location = new System.Drawing.Point(4, 22);
            this.tpFCP.Name = "tpFCP";
            this.tpFCP.Padding = new System.Windows.Forms.Padding(3);
            this.tpFCP.Size = new System.Drawing.Size(749, 378);
            this.tpFCP.TabIndex = 1;
            this.tpFCP.Text = "Control Parameter";
            this.tpFCP.UseVisualStyleBackColor = true;
            // 
            // tpAccess
            // 
            this.tpAccess.Location = new System.Drawing.Point(4, 22);
            this.tpAccess.Name = "tpAccess";
            this.tpAccess.Size = new System.Drawing.Size(749, 378);
            this.tpAccess.TabIndex = 3;
            this.tpAccess.Text = "Access Rights";
            this.tpAccess.UseVisualStyleBackColor = true;
            // 
            // tpContent
            // 
            this.tpContent.Controls.Add(this.RecordScroll);
            this.tpContent.Location = new System.Drawing.Point(4, 22);
            this.tpContent.Name = "tpContent";
            this.tpContent.Size = new System.Drawing.Size(749, 378);
            this.tpContent.TabIndex = 2;
            this.tpContent.Text = "Inhalt";
            this.tpContent.UseVisualStyleBackColor = true;
            // 
            // RecordScroll
            // 
            this.RecordScroll.Dock = System.Windows.Forms.DockStyle.Top;
            this.RecordScroll.LargeChange = 2;
            this.RecordScroll.Location = new System.Drawing.Point(0, 0);
            this.RecordScroll.Minimum = 1;
            this.RecordScroll.Name = "RecordScroll";
            this.RecordScroll.Size = new System.Drawing.Size(749, 19);
            this.RecordScroll.TabIndex = 0;
            this.RecordScroll.Value = 1;
            this.RecordScroll.Scroll += new System.Windows.Forms.ScrollEventHandler(this.RecordScroll_Scroll);
            // 
            // frmfileViewer
            // 
            this.AcceptButton = this.bExit;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bExit;
            this.ClientSize = new System.Drawing.Size(875, 443);
            this.Controls.Add(this.tcMain);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "frmfileViewer";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "File Details";
            this.panel1.ResumeLayout(false);
            this.tcMain.ResumeLayout(false);
            this.tpContent.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button bExit;
        private System.Windows.Forms.TabControl tcMain;
        private System.Windows.Forms.TabPage tpProperties;
        private System.Windows.Forms.TabPage tpFCP;
        private System.Windows.Forms.TabPage tpAccess;
        private System.Windows.Forms.TabPage tpContent;
        private System.Windows.Forms.HScrollBar RecordScroll;
    }
}
