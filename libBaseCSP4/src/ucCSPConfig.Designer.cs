namespace libBaseCSP4
{
    partial class ucCSPConfig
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucCSPConfig));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.bPinPad = new System.Windows.Forms.ToolStripDropDownButton();
            this.bActivatePinPad = new System.Windows.Forms.ToolStripMenuItem();
            this.bDeactivatePinPad = new System.Windows.Forms.ToolStripMenuItem();
            this.bLogging = new System.Windows.Forms.ToolStripDropDownButton();
            this.bActivateLogging = new System.Windows.Forms.ToolStripMenuItem();
            this.bDeactivateLogging = new System.Windows.Forms.ToolStripMenuItem();
            this.bQUANEVIOCacheMode = new System.Windows.Forms.ToolStripDropDownButton();
            this.tsmiQUANEVIOCacheAktivieren = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiQUANEVIOCacheDeaktivieren = new System.Windows.Forms.ToolStripMenuItem();
            this.bCacheMode = new System.Windows.Forms.ToolStripDropDownButton();
            this.bNoCache = new System.Windows.Forms.ToolStripMenuItem();
            this.bSessionCache = new System.Windows.Forms.ToolStripMenuItem();
            this.bGlobalCache = new System.Windows.Forms.ToolStripMenuItem();
            this.updateCardCFToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clearGlobalCacheToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.bGAKP = new System.Windows.Forms.ToolStripSplitButton();
            this.bActivate = new System.Windows.Forms.ToolStripMenuItem();
            this.bDeactivate = new System.Windows.Forms.ToolStripMenuItem();
            this.bPinCacheType = new System.Windows.Forms.ToolStripSplitButton();
            this.normalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.timedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.noneToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.alwaysPromptToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.bResetApp = new System.Windows.Forms.ToolStripButton();
            this.bInitMSCP = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.ofCert = new System.Windows.Forms.OpenFileDialog();
            this.sfSupportFile = new System.Windows.Forms.SaveFileDialog();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bPinPad,
            this.bLogging,
            this.bQUANEVIOCacheMode,
            this.bCacheMode,
            this.bGAKP,
            this.bPinCacheType,
            this.bResetApp,
            this.bInitMSCP,
            this.toolStripButton1});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip1.Size = new System.Drawing.Size(659, 54);
            this.toolStrip1.TabIndex = 6;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // bPinPad
            // 
            this.bPinPad.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bActivatePinPad,
            this.bDeactivatePinPad});
            this.bPinPad.Image = ((System.Drawing.Image)(resources.GetObject("bPinPad.Image")));
            this.bPinPad.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bPinPad.Name = "bPinPad";
            this.bPinPad.Size = new System.Drawing.Size(57, 51);
            this.bPinPad.Text = "PinPad";
            this.bPinPad.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            // 
            // bActivatePinPad
            // 
            this.bActivatePinPad.Name = "bActivatePinPad";
            this.bActivatePinPad.Size = new System.Drawing.Size(139, 22);
            this.bActivatePinPad.Text = "Aktivieren";
            this.bActivatePinPad.Click += new System.EventHandler(this.bActivatePinPad_Click);
            // 
            // bDeactivatePinPad
            // 
            this.bDeactivatePinPad.Name = "bDeactivatePinPad";
            this.bDeactivatePinPad.Size = new System.Drawing.Size(139, 22);
            this.bDeactivatePinPad.Text = "Deaktivieren";
            this.bDeactivatePinPad.Click += new System.EventHandler(this.bDeActivatePinPad_Click);
            // 
            // bLogging
            // 
            this.bLogging.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bActivateLogging,
            this.bDeactivateLogging});
            this.bLogging.Image = ((System.Drawing.Image)(resources.GetObject("bLogging.Image")));
            this.bLogging.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bLogging.Name = "bLogging";
            this.bLogging.Size = new System.Drawing.Size(64, 51);
            this.bLogging.Text = "Logging";
            this.bLogging.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            // 
            // bActivateLogging
            // 
            this.bActivateLogging.Name = "bActivateLogging";
            this.bActivateLogging.Size = new System.Drawing.Size(139, 22);
            this.bActivateLogging.Text = "Aktivieren";
            this.bActivateLogging.Click += new System.EventHandler(this.bActivateLogging_Click);
            // 
            // bDeactivateLogging
            // 
            this.bDeactivateLogging.Name = "bDeactivateLogging";
            this.bDeactivateLogging.Size = new System.Drawing.Size(139, 22);
            this.bDeactivateLogging.Text = "Deaktivieren";
            this.bDeactivateLogging.Click += new System.EventHandler(this.bDeactivateLogging_Click);
            // 
            // bQUANEVIOCacheMode
            // 
            this.bQUANEVIOCacheMode.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiQUANEVIOCacheAktivieren,
            this.tsmiQUANEVIOCacheDeaktivieren});
            this.bQUANEVIOCacheMode.Image = ((System.Drawing.Image)(resources.GetObject("bQUANEVIOCacheMode.Image")));
            this.bQUANEVIOCacheMode.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bQUANEVIOCacheMode.Name = "bQUANEVIOCacheMode";
            this.bQUANEVIOCacheMode.Size = new System.Drawing.Size(84, 51);
            this.bQUANEVIOCacheMode.Text = "QUANEVIO Cache";
            this.bQUANEVIOCacheMode.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            // 
            // tsmiQUANEVIOCacheAktivieren
            // 
            this.tsmiQUANEVIOCacheAktivieren.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsmiQUANEVIOCacheAktivieren.Name = "tsmiQUANEVIOCacheAktivieren";
            this.tsmiQUANEVIOCacheAktivieren.Size = new System.Drawing.Size(139, 22);
            this.tsmiQUANEVIOCacheAktivieren.Text = "Aktivieren";
            this.tsmiQUANEVIOCacheAktivieren.Click += new System.EventHandler(this.tsmiQUANEVIOCacheAktivieren_Click);
            // 
            // tsmiQUANEVIOCacheDeaktivieren
            // 
            this.tsmiQUANEVIOCacheDeaktivieren.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsmiQUANEVIOCacheDeaktivieren.Name = "tsmiQUANEVIOCacheDeaktivieren";
            this.tsmiQUANEVIOCacheDeaktivieren.Size = new System.Drawing.Size(139, 22);
            this.tsmiQUANEVIOCacheDeaktivieren.Text = "Deaktivieren";
            this.tsmiQUANEVIOCacheDeaktivieren.Click += new System.EventHandler(this.tsmiQUANEVIOCacheDeaktivieren_Click);
            // 
            // bCacheMode
            // 
            this.bCacheMode.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bNoCache,
            this.bSessionCache,
            this.bGlobalCache,
            this.updateCardCFToolStripMenuItem,
            this.clearGlobalCacheToolStripMenuItem});
            this.bCacheMode.Image = ((System.Drawing.Image)(resources.GetObject("bCacheMode.Image")));
            this.bCacheMode.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bCacheMode.Name = "bCacheMode";
            this.bCacheMode.Size = new System.Drawing.Size(87, 51);
            this.bCacheMode.Text = "Cache Mode";
            this.bCacheMode.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            // 
            // bNoCache
            // 
            this.bNoCache.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.bNoCache.Name = "bNoCache";
            this.bNoCache.Size = new System.Drawing.Size(198, 22);
            this.bNoCache.Text = "NO_CACHE (0x03)";
            this.bNoCache.Click += new System.EventHandler(this.bNoCache_Click);
            // 
            // bSessionCache
            // 
            this.bSessionCache.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.bSessionCache.Name = "bSessionCache";
            this.bSessionCache.Size = new System.Drawing.Size(198, 22);
            this.bSessionCache.Text = "SESSION_CACHE (0x02)";
            this.bSessionCache.Click += new System.EventHandler(this.bSessionCache_Click);
            // 
            // bGlobalCache
            // 
            this.bGlobalCache.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.bGlobalCache.Name = "bGlobalCache";
            this.bGlobalCache.Size = new System.Drawing.Size(198, 22);
            this.bGlobalCache.Text = "GLOBAL_CACHE (0x01)";
            this.bGlobalCache.Click += new System.EventHandler(this.bGlobalCache_Click);
            // 
            // updateCardCFToolStripMenuItem
            // 
            this.updateCardCFToolStripMenuItem.Name = "updateCardCFToolStripMenuItem";
            this.updateCardCFToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            this.updateCardCFToolStripMenuItem.Text = "Update CardCF";
            this.updateCardCFToolStripMenuItem.Click += new System.EventHandler(this.updateCardCFToolStripMenuItem_Click);
            // 
            // clearGlobalCacheToolStripMenuItem
            // 
            this.clearGlobalCacheToolStripMenuItem.Name = "clearGlobalCacheToolStripMenuItem";
            this.clearGlobalCacheToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            this.clearGlobalCacheToolStripMenuItem.Text = "Clear Global Cache";
            this.clearGlobalCacheToolStripMenuItem.Click += new System.EventHandler(this.clearGlobalCacheToolStripMenuItem_Click);
            // 
            // bGAKP
            // 
            this.bGAKP.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bActivate,
            this.bDeactivate});
            this.bGAKP.Image = ((System.Drawing.Image)(resources.GetObject("bGAKP.Image")));
            this.bGAKP.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bGAKP.Name = "bGAKP";
            this.bGAKP.Size = new System.Drawing.Size(63, 51);
            this.bGAKP.Text = "KeyGen";
            this.bGAKP.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            // 
            // bActivate
            // 
            this.bActivate.Name = "bActivate";
            this.bActivate.Size = new System.Drawing.Size(139, 22);
            this.bActivate.Text = "Aktivieren";
            this.bActivate.Click += new System.EventHandler(this.bActivate_Click);
            // 
            // bDeactivate
            // 
            this.bDeactivate.Name = "bDeactivate";
            this.bDeactivate.Size = new System.Drawing.Size(139, 22);
            this.bDeactivate.Text = "Deaktivieren";
            this.bDeactivate.Click += new System.EventHandler(this.bDeactivate_Click);
            // 
            // bPinCacheType
            // 
            this.bPinCacheType.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.normalToolStripMenuItem,
            this.timedToolStripMenuItem,
            this.noneToolStripMenuItem,
            this.alwaysPromptToolStripMenuItem});
            this.bPinCacheType.Image = ((System.Drawing.Image)(resources.GetObject("bPinCacheType.Image")));
            this.bPinCacheType.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bPinCacheType.Name = "bPinCacheType";
            this.bPinCacheType.Size = new System.Drawing.Size(100, 51);
            this.bPinCacheType.Text = "PinCache Type";
            this.bPinCacheType.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.bPinCacheType.ButtonClick += new System.EventHandler(this.bPinCacheType_ButtonClick);
            // 
            // normalToolStripMenuItem
            // 
            this.normalToolStripMenuItem.Name = "normalToolStripMenuItem";
            this.normalToolStripMenuItem.Size = new System.Drawing.Size(151, 22);
            this.normalToolStripMenuItem.Text = "Normal";
            this.normalToolStripMenuItem.Click += new System.EventHandler(this.normalToolStripMenuItem_Click);
            // 
            // timedToolStripMenuItem
            // 
            this.timedToolStripMenuItem.Name = "timedToolStripMenuItem";
            this.timedToolStripMenuItem.Size = new System.Drawing.Size(151, 22);
            this.timedToolStripMenuItem.Text = "Timed";
            this.timedToolStripMenuItem.Click += new System.EventHandler(this.timedToolStripMenuItem_Click);
            // 
            // noneToolStripMenuItem
            // 
            this.noneToolStripMenuItem.Name = "noneToolStripMenuItem";
            this.noneToolStripMenuItem.Size = new System.Drawing.Size(151, 22);
            this.noneToolStripMenuItem.Text = "None";
            this.noneToolStripMenuItem.Click += new System.EventHandler(this.noneToolStripMenuItem_Click);
            // 
            // alwaysPromptToolStripMenuItem
            // 
            this.alwaysPromptToolStripMenuItem.Name = "alwaysPromptToolStripMenuItem";
            this.alwaysPromptToolStripMenuItem.Size = new System.Drawing.Size(151, 22);
            this.alwaysPromptToolStripMenuItem.Text = "AlwaysPrompt";
            this.alwaysPromptToolStripMenuItem.Click += new System.EventHandler(this.alwaysPromptToolStripMenuItem_Click);
            // 
            // bResetApp
            // 
            this.bResetApp.Image = ((System.Drawing.Image)(resources.GetObject("bResetApp.Image")));
            this.bResetApp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bResetApp.Name = "bResetApp";
            this.bResetApp.Size = new System.Drawing.Size(81, 51);
            this.bResetApp.Text = "Zurücksetzen";
            this.bResetApp.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.bResetApp.ToolTipText = "MSCP Applikation zurücksetzen";
            this.bResetApp.Click += new System.EventHandler(this.bResetApp_Click);
            // 
            // bInitMSCP
            // 
            this.bInitMSCP.Image = ((System.Drawing.Image)(resources.GetObject("bInitMSCP.Image")));
            this.bInitMSCP.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bInitMSCP.Name = "bInitMSCP";
            this.bInitMSCP.Size = new System.Drawing.Size(102, 51);
            this.bInitMSCP.Text = "Shrink CMAPFILE";
            this.bInitMSCP.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.bInitMSCP.ToolTipText = "Verkleiner das CMAPFILE auf minimale Größe";
            this.bInitMSCP.Click += new System.EventHandler(this.bInitMSCP_Click);
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton1.Image")));
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(59, 51);
            this.toolStripButton1.Text = "Protokoll";
            this.toolStripButton1.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // panel1
            // 
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 54);
            this.panel1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(659, 438);
            this.panel1.TabIndex = 7;
            // 
            // ofCert
            // 
            this.ofCert.Filter = "Zertifikate|*.crt|Alle Dateien|*.*";
            this.ofCert.Title = "Wählen Sie ein Zertifikat aus";
            // 
            // sfSupportFile
            // 
            this.sfSupportFile.DefaultExt = "xml";
            this.sfSupportFile.FileName = "protocol.xml";
            this.sfSupportFile.Filter = "XML | *.xml";
            this.sfSupportFile.Title = "Protokoll speichern unter";
            // 
            // ucCSPConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.toolStrip1);
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.Name = "ucCSPConfig";
            this.Size = new System.Drawing.Size(659, 492);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ToolStripDropDownButton bCacheMode;
        private System.Windows.Forms.ToolStripMenuItem bNoCache;
        private System.Windows.Forms.ToolStripMenuItem bSessionCache;
        private System.Windows.Forms.OpenFileDialog ofCert;
        private System.Windows.Forms.ToolStripDropDownButton bPinPad;
        private System.Windows.Forms.ToolStripMenuItem bActivatePinPad;
        private System.Windows.Forms.ToolStripMenuItem bDeactivatePinPad;
        private System.Windows.Forms.ToolStripButton bResetApp;
        private System.Windows.Forms.ToolStripButton bInitMSCP;
        private System.Windows.Forms.ToolStripDropDownButton bLogging;
        private System.Windows.Forms.ToolStripMenuItem bActivateLogging;
        private System.Windows.Forms.ToolStripMenuItem bDeactivateLogging;
        private System.Windows.Forms.ToolStripMenuItem bGlobalCache;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.SaveFileDialog sfSupportFile;
        private System.Windows.Forms.ToolStripSplitButton bPinCacheType;
        private System.Windows.Forms.ToolStripMenuItem normalToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem timedToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem noneToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem alwaysPromptToolStripMenuItem;
        private System.Windows.Forms.ToolStripDropDownButton bQUANEVIOCacheMode;
        private System.Windows.Forms.ToolStripMenuItem tsmiQUANEVIOCacheAktivieren;
        private System.Windows.Forms.ToolStripMenuItem tsmiQUANEVIOCacheDeaktivieren;
        private System.Windows.Forms.ToolStripSplitButton bGAKP;
        private System.Windows.Forms.ToolStripMenuItem bActivate;
        private System.Windows.Forms.ToolStripMenuItem bDeactivate;
        private System.Windows.Forms.ToolStripMenuItem updateCardCFToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem clearGlobalCacheToolStripMenuItem;
    }
}
