namespace libPKCS15
{
    partial class ucPKCS15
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
            this.lHeader = new System.Windows.Forms.Label();
            this.lvContent = new System.Windows.Forms.ListView();
            this.panel1 = new System.Windows.Forms.Panel();
            this.bDetails = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lHeader
            // 
            this.lHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.lHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
            this.lHeader.Location = new System.Drawing.Point(0, 0);
            this.lHeader.Name = "lHeader";
            this.lHeader.Size = new System.Drawing.Size(600, 24);
            this.lHeader.TabIndex = 0;
            this.lHeader.Text = "PKCS#15";
            this.lHeader.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lvContent
            // 
            this.lvContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvContent.FullRowSelect = true;
            this.lvContent.GridLines = true;
            this.lvContent.HideSelection = false;
            this.lvContent.Location = new System.Drawing.Point(0, 24);
            this.lvContent.MultiSelect = false;
            this.lvContent.Name = "lvContent";
            this.lvContent.Size = new System.Drawing.Size(600, 337);
            this.lvContent.TabIndex = 1;
            this.lvContent.UseCompatibleStateImageBehavior = false;
            this.lvContent.View = System.Windows.Forms.View.Details;
            this.lvContent.DoubleClick += new System.EventHandler(this.lvContent_DoubleClick);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.bDetails);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 361);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(600, 39);
            this.panel1.TabIndex = 2;
            // 
            // bDetails
            // 
            this.bDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bDetails.Location = new System.Drawing.Point(488, 6);
            this.bDetails.Name = "bDetails";
            this.bDetails.Size = new System.Drawing.Size(100, 25);
            this.bDetails.TabIndex = 0;
            this.bDetails.Text = "File Details";
            this.bDetails.UseVisualStyleBackColor = true;
            this.bDetails.Click += new System.EventHandler(this.bDetails_Click);
            // 
            // ucPKCS15
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lvContent);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.lHeader);
            this.Name = "ucPKCS15";
            this.Size = new System.Drawing.Size(600, 400);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label lHeader;
        private System.Windows.Forms.ListView lvContent;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button bDetails;
    }
}
