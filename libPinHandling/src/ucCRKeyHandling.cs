/*
 * Shows one challenge-response key's settings and lets the user authenticate with the key or
 * replace it. LoadData stores the card and the key definition, then calls ReloadInternalData,
 * which reads the key status from the card and rebuilds a parameter view. The two button handlers
 * prompt for key values and reload the view afterwards.
 */
using System.Windows.Forms;
using libSmartCard;
using libSmartCard.Types;
using libSmartCard.UI;
using libSmartCard.Utility;
using libInterface;
using System.ComponentModel;

namespace libPinHandling
{
    public class ucCRKeyHandling : ucLanguage
    {
        SmartCard myCard = null;
        CRKeyInfo myInfo = null;
        ISmartPlugIn myParent = null;
        private IContainer components = null;
        private System.Windows.Forms.ToolStripButton bPinEnter;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton bPinChange;
        private System.Windows.Forms.Panel panel1;

        /// <summary>
        /// Takes its language from the parent plugin. updateLanguage runs before myParent is set;
        /// this works because ReloadInternalData returns early while no card or key has been
        /// loaded.
        /// </summary>
        public ucCRKeyHandling(PinHandling daParent)
            : base(new mlPinHandling(daParent.Language))
        {
            InitializeComponent();
            updateLanguage(myLanguage.Language);
            myParent = daParent;
        }

        public void LoadData(CRKeyInfo Info, SmartCard Card)
        {
            myCard = Card;
            myInfo = Info;

            ReloadInternalData();
        }

        public override void updateLanguage(Languages l)
        {
            base.updateLanguage(l);

            bPinEnter.Text = myLanguage.get("ucKeyEnter");
            bPinChange.Text = myLanguage.get("ucKeyChange");

            ReloadInternalData();
        }

        /// <summary>
        /// Does nothing without both card and key, or when reading the key status throws or returns
        /// null; in that case the previous view stays in place. Otherwise the old views in the
        /// panel are disposed from last to first, since disposing a control removes it from the
        /// collection, and a new view is docked in their place.
        /// </summary>
        public void ReloadInternalData()
        {
            if (myCard == null || myInfo == null)
                return;
            KeyDRecord kDa = null;
            try
            {
                kDa = myCard.getGlobalKeyStatus(myInfo.IDAsByte, myInfo.KeyDFileAsShort);
            }
            catch
            {
            }
            if (kDa == null)
                return;
            ucParamsView win = new ucParamsView("ucKeyTitle", new mlPinHandling(myLanguage.Language));

            win.addKey(myLanguage.get("ibName"), myInfo.Name);

            if (!myInfo.GlobalKey)
                win.addKey(myLanguage.get("ibAID"), myInfo.AID);
            else
                win.addKey(myLanguage.get("ibkGlobal"), myLanguage.get("ibkTRUE"));

            win.addKey(myLanguage.get("ibkKeyID"), myInfo.ID);
            // KeyDFile and KeyFile are hex strings and are shown with a 0x prefix. The retry
            // counter appears only when the card reported one.
            win.addKey(myLanguage.get("ibkKeyDFile"), "0x" + myInfo.KeyDFile);
            win.addKey(myLanguage.get("ibkKeyFile"), "0x" + myInfo.KeyFile);
            win.addKey(myLanguage.get("ibkKeyLen"), myInfo.Keylen);

            if (kDa.FBZ != null) win.addKey(myLanguage.get("ibfbz"), System.Convert.ToString(kDa.FBZAsInt));

            for (int i = panel1.Controls.Count - 1; i >= 0; i--)
                panel1.Controls[i].Dispose();
            panel1.Controls.Clear();
            win.Parent = panel1;
            win.Dock = DockStyle.Fill;

            // Both buttons are shown when the plugin runs elevated or access control is off, and
            // hidden otherwise.
            if (myParent.RunsElevated || !myParent.UseAccessControl)
            {
                bPinChange.Visible = true;
                bPinEnter.Visible = true;
            }
            else
            {
                bPinChange.Visible = false;
                bPinEnter.Visible = false;
            }
        }

        /// <summary>
        /// Asks for a key of Keylen bytes, so Keylen must parse as an integer. The authentication
        /// result is reported as a notification.
        /// </summary>
        private void bPinEnter_Click(object sender, System.EventArgs e)
        {

            using CRKeyEnter o = new CRKeyEnter(myLanguage.get("ucEnterKey") + " (" + myInfo.Keylen + " Bytes)", int.Parse(myInfo.Keylen));
            if (o.ShowDialog() == DialogResult.OK)
            {
                if (myCard.AuthenticateCR(myInfo.IDAsByte, SBConvert.HexStringToByte(o.MyKey)).Success)
                    myParent.throwShowNotify(this, new NotifyShowEventArgs(myInfo.Name, new string[] { myLanguage.get("ucAuthSuccess") }, NotifyImages.Image_OK, 2000));
                else
                    myParent.throwShowNotify(this, new NotifyShowEventArgs(myInfo.Name, new string[] { myLanguage.get("ucAuthFail") }, NotifyImages.Image_Fail, 2000));
            }

            ReloadInternalData();
        }

        /// <summary>
        /// Authenticates with the current key first, and only then asks for the new one. It calls
        /// SelectMF, selects the key file by its hex ID and writes the new value into record 1. A
        /// failed selection or write shows a general error and returns without reloading the view.
        /// </summary>
        private void bPinChange_Click(object sender, System.EventArgs e)
        {
            using CRKeyEnter o = new CRKeyEnter(myLanguage.get("ucEnterKey") + " (" + myInfo.Keylen + " Bytes)", int.Parse(myInfo.Keylen));
            if (o.ShowDialog() == DialogResult.OK)
            {
                if (myCard.AuthenticateCR(myInfo.IDAsByte, SBConvert.HexStringToByte(o.MyKey)).Success)
                {
                    using CRKeyChange c = new CRKeyChange(myLanguage.get("ucEnterKeyNew"));
                    if (c.ShowDialog() == DialogResult.OK)
                    {
                        myCard.SelectMF();
                        if (!myCard.SelectFilebyID(SBConvert.HexStringToByte(myInfo.KeyFile)).Success)
                        {
                            MessageBox.Show(myLanguage.get("ucGenError"));
                            return;
                        }

                        byte[] newValue = SBConvert.HexStringToByte(c.MyKey);
                        CardResponse r1 = myCard.updateRecord(1, newValue);

                        if (!r1.Success)
                        {
                            MessageBox.Show(myLanguage.get("ucGenError"));
                            return;
                        }

                        MessageBox.Show(myLanguage.get("ucKeyChangeSuccess"));
                    }
                }
                else
                    MessageBox.Show(myLanguage.get("ucChangeFail"));
            }

            ReloadInternalData();
        }

        /// <summary>
        /// Disposes the designer's components container along with the control.
        /// </summary>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucCRKeyHandling));
            this.bPinEnter = new System.Windows.Forms.ToolStripButton();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.bPinChange = new System.Windows.Forms.ToolStripButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // bPinEnter
            // 
            this.bPinEnter.Image = ((System.Drawing.Image)(resources.GetObject("bPinEnter.Image")));
            this.bPinEnter.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bPinEnter.Name = "bPinEnter";
            this.bPinEnter.Size = new System.Drawing.Size(82, 51);
            this.bPinEnter.Text = "Key eingeben";
            this.bPinEnter.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.bPinEnter.Click += new System.EventHandler(this.bPinEnter_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bPinEnter,
            this.bPinChange});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip1.Size = new System.Drawing.Size(581, 54);
            this.toolStrip1.TabIndex = 8;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // bPinChange
            // 
            this.bPinChange.Image = ((System.Drawing.Image)(resources.GetObject("bPinChange.Image")));
            this.bPinChange.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bPinChange.Name = "bPinChange";
            this.bPinChange.Size = new System.Drawing.Size(70, 51);
            this.bPinChange.Text = "Key ändern";
            this.bPinChange.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.bPinChange.Click += new System.EventHandler(this.bPinChange_Click);
            // 
            // panel1
            // 
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 54);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(581, 273);
            this.panel1.TabIndex = 9;
            // 
            // ucCRKeyHandling
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.toolStrip1);
            this.Name = "ucCRKeyHandling";
            this.Size = new System.Drawing.Size(581, 327);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
