/*
 * A Windows Forms dialog that asks for a 48-digit hexadecimal key twice and hands back the first
 * entry through MyKey. The boxes never take typed text directly. Each key edits a per-box
 * StringBuilder, ReplaceByteValue regroups the digits into pairs with a line break after every 16
 * digits, and the box text is replaced by the result. After every edit, checkReadyForAChange
 * enables OK only when both entries agree, ignoring case and separators, and hold 48 digits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Threading;

namespace libSmartCard.UI {
    public class CRKeyChange : Form {
        /// <summary>
        /// Returns myPin, which stays empty unless OK was clicked while both entries were ready.
        /// </summary>
        public string MyKey { get { return myPin; } }
        private IContainer components;
        private PictureBox pictureBox1;
        private Label lKeyInfo;
        private Button bOK;
        private Button bCancel;
        private RichTextBox rtbCR;
        private Panel panel1;
        private string myPin = "";
        /// <summary>
        /// Holds the formatted text of rtbCR; the handlers edit this buffer and copy it into the
        /// box, so the box follows the buffer and not the reverse.
        /// </summary>
        private StringBuilder sbCRKeyTextbox = new System.Text.StringBuilder();
        private RichTextBox rtbCR2;
        private Label label1;
        private StringBuilder sbCRKeyTextbox2 = new System.Text.StringBuilder();
        /// <summary>
        /// Shared by both KeyPress handlers; while it is set, any key press is marked handled and
        /// dropped.
        /// </summary>
        private Boolean lockTextbox = false;

        public CRKeyChange( string sText ) {
            this.InitializeComponent();
            // The controls exist only after InitializeComponent, so these texts must be set
            // afterwards; they override the designer defaults.
            lKeyInfo.Text = sText;
            this.Text = UIlanguage.get("uiKeyEnterTitle");
            this.bCancel.Text = UIlanguage.get("gnCancel");
            this.label1.Text = UIlanguage.get("pcRepeat");
        }
        /// <summary>
        /// 3 * 16 is 48 hex digits. For example, "0a 1b ..." and "0A1B..." with 48 digits each
        /// enable OK, while 46 matching digits leave it disabled. Returns the new enabled state.
        /// </summary>
        private Boolean checkReadyForAChange() {
            string key1 = this.rtbCR.Text.Replace(" ", "").Replace("\n", "");
            string key2 = this.rtbCR2.Text.Replace(" ", "").Replace("\n", "");
            bOK.Enabled = key1.ToLower() == key2.ToLower() && key1.Length == 3 * 16;
            return bOK.Enabled;
        }
        private void rtbCR_KeyPress( object sender, KeyPressEventArgs e ) {
            RichTextBox rtbSender = (RichTextBox)sender;
            // Wenn eine Threadkollision besteht, warte x sekunden und breche ab!
            while( lockTextbox ) {
                Thread.Sleep(10);
                e.Handled = true;
                return;
            }
            // The flag and the removed handler keep this method from running again while the box
            // text is being replaced.
            lockTextbox = true;
            this.rtbCR.KeyPress -= this.rtbCR_KeyPress;

            int cursorPos = this.rtbCR.Text.Length - 1;
            if( cursorPos < 0 ) { cursorPos = 0; }
            Boolean atBlank = false;
            if( cursorPos < this.rtbCR.Text.Length && this.rtbCR.Text.Substring(cursorPos, 1) == " " ) {
                atBlank = true;
            }

            // Only hex digits are accepted, and they are stored uppercase. For example, buffer "0A
            // 1" plus "b" becomes "0A 1B ".
            if( (Char.IsDigit(e.KeyChar)) || (e.KeyChar >= 'a' && e.KeyChar <= 'f') || (e.KeyChar >= 'A' && e.KeyChar <= 'F') ) {
                e.KeyChar = char.ToUpper(e.KeyChar);
                sbCRKeyTextbox.Append(e.KeyChar);
                sbCRKeyTextbox = new StringBuilder(this.ReplaceByteValue(sbCRKeyTextbox.ToString()));
                rtbSender.Text = sbCRKeyTextbox.ToString();
                if( atBlank ) {
                    cursorPos++;
                }
                rtbSender.SelectionStart = sbCRKeyTextbox.ToString().Length;
                rtbSender.SelectionLength = 0;
            } else if( e.KeyChar == (char)8 && sbCRKeyTextbox.Length > 0 ) {
                // Backspace takes the last digit; the rest is grouped again and shown.
                string digits = sbCRKeyTextbox.ToString().Replace(" ", "").Replace("\n", "");
                sbCRKeyTextbox = new StringBuilder(this.ReplaceByteValue(digits.Substring(0, digits.Length - 1)));
                rtbSender.Text = sbCRKeyTextbox.ToString();
                rtbSender.SelectionStart = sbCRKeyTextbox.ToString().Length;
            }
            // Marking the key handled stops the control from inserting the character itself. Any
            // other key, or backspace on an empty buffer, leaves the buffer unchanged.
            e.Handled = true;

            this.rtbCR.KeyPress += this.rtbCR_KeyPress;
            lockTextbox = false;
            this.checkReadyForAChange();
            e.Handled = true;
        }
        /// <summary>
        /// Walks the digits in pairs and adds a space after each complete pair, except for a line
        /// break after the pairs ending at digits 16 and 32 (i == 14, 30). An odd last digit gets
        /// no separator: "0A1" becomes "0A 1".
        /// </summary>
        private string ReplaceByteValue( string input ) {
            string raw = input.Replace(" ", "").Replace("\n", "");
            string existing = "";
            for( int i = 0; i < raw.Length; i = i + 2 ) {
                existing = existing + raw[i];
                if( (i + 1) < raw.Length ) {
                    existing = existing + raw[i + 1];
                    if( i == 14 || i == 30 ) {
                        existing = existing + "\n";
                    } else {
                        existing = existing + " ";
                    }
                }
            }
            raw = input.Replace(" ", "").Replace("\n", "");
            // Beyond 48 digits, the last two characters, the extra digit and the separator before
            // it, are cut. For example, 49 digits "... XY Z" become "... XY", so a buffer never
            // keeps more than 48 digits.
            if( raw.Length == 3 * 16 ) {
                this.bOK.Enabled = true;
            } else if( raw.Length > 3 * 16 ) {
                existing = existing.Substring(0, existing.Length - 2);
            }
            // Any non-hex character disables OK; the KeyPress handlers then call
            // checkReadyForAChange, which sets the final state.
            foreach( char c in raw.ToCharArray() ) {

                if( !((Char.IsDigit(c)) || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F')) ) {
                    this.bOK.Enabled = false;
                }
            }
            return existing;
        }
        private void bOK_Click( object sender, EventArgs e ) {
            // The key is taken from the first box with separators removed, giving the digits as
            // typed in uppercase. OK carries DialogResult.OK, so the form closes either way.
            if( this.checkReadyForAChange() ) {
                myPin = rtbCR.Text.Replace(" ", "").Replace("\n", "");
            }
        }

        private void rtbCR_KeyDown( object sender, KeyEventArgs e ) {

            RichTextBox rtbSender = (RichTextBox)sender;
            // If the buffer ends in a separator, Delete removes it together with the digit before
            // it. Otherwise it removes one character. The box then shows the buffer.
            if( (e.KeyCode == Keys.Delete) && sbCRKeyTextbox.Length > 0 ) {
                if( sbCRKeyTextbox[sbCRKeyTextbox.Length - 1].ToString() == " ") {
                    sbCRKeyTextbox = sbCRKeyTextbox.Remove(sbCRKeyTextbox.Length - 2, 2);
                } else {
                    sbCRKeyTextbox = sbCRKeyTextbox.Remove(sbCRKeyTextbox.Length - 1, 1);
                }
                rtbSender.Text = sbCRKeyTextbox.ToString();
                rtbSender.SelectionStart = rtbSender.Text.Length;
                this.checkReadyForAChange();
            }
        }

        /// <summary>
        /// Same Delete handling as rtbCR_KeyDown, but on the second buffer. A trailing line break
        /// is removed on its own, without the digit before it.
        /// </summary>
        private void rtbCR2_KeyDown( object sender, KeyEventArgs e ) {
            RichTextBox rtbSender = (RichTextBox)sender;
            if( (e.KeyCode == Keys.Delete) && sbCRKeyTextbox2.Length > 0 ) {
                if( sbCRKeyTextbox2[sbCRKeyTextbox2.Length - 1].ToString() == " ") {
                    sbCRKeyTextbox2 = sbCRKeyTextbox2.Remove(sbCRKeyTextbox2.Length - 2, 2);
                } else {
                    sbCRKeyTextbox2 = sbCRKeyTextbox2.Remove(sbCRKeyTextbox2.Length - 1, 1);
                }
                rtbSender.Text = sbCRKeyTextbox2.ToString();
                rtbSender.SelectionStart = rtbSender.Text.Length;
                this.checkReadyForAChange();
            }
        }

        private void rtbCR2_KeyPress( object sender, KeyPressEventArgs e ) {
            RichTextBox rtbSender = (RichTextBox)sender;

            // Wenn eine Threadkollision besteht, warte x sekunden und breche ab!
            while( lockTextbox ) {
                Thread.Sleep(10);
                e.Handled = true;
                return;
            }
            lockTextbox = true;
            this.rtbCR2.KeyPress -= this.rtbCR2_KeyPress;

            int cursorPos = this.rtbCR.Text.Length - 1;
            if( cursorPos < 0 ) { cursorPos = 0; }
            Boolean atBlank = false;
            if( cursorPos < this.rtbCR2.Text.Length && this.rtbCR2.Text.Substring(cursorPos, 1) == " " ) {
                atBlank = true;
            }

            // Uses the same ReplaceByteValue as the first box, so both boxes share the grouping
            // and the 48-digit limit.
            if( (Char.IsDigit(e.KeyChar)) || (e.KeyChar >= 'a' && e.KeyChar <= 'f') || (e.KeyChar >= 'A' && e.KeyChar <= 'F') ) {
                e.KeyChar = char.ToUpper(e.KeyChar);
                sbCRKeyTextbox2.Append(e.KeyChar);
                sbCRKeyTextbox2 = new StringBuilder(this.ReplaceByteValue(sbCRKeyTextbox2.ToString()));
                rtbSender.Text = sbCRKeyTextbox2.ToString();
                if( atBlank ) {
                    cursorPos++;
                }
                rtbSender.SelectionStart = sbCRKeyTextbox2.ToString().Length;
                rtbSender.SelectionLength = 0;
            } else if( e.KeyChar == (char)8 && sbCRKeyTextbox2.Length > 0 ) {
                string digits = sbCRKeyTextbox2.ToString().Replace(" ", "").Replace("\n", "");
                sbCRKeyTextbox2 = new StringBuilder(this.ReplaceByteValue(digits.Substring(0, digits.Length - 1)));
                rtbSender.Text = sbCRKeyTextbox2.ToString();
                rtbSender.SelectionStart = sbCRKeyTextbox2.ToString().Length;
            }
            e.Handled = true;

            this.rtbCR2.KeyPress += this.rtbCR2_KeyPress;
            lockTextbox = false;
            this.checkReadyForAChange();
            e.Handled = true;
        }
        /// <summary>
        /// Releases the designer component container if it was created, then lets the base form
        /// dispose its controls.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if( disposing && (this.components != null) )
                this.components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and places all controls. bOK starts disabled, and both buttons carry a
        /// DialogResult, so clicking either one closes the dialog with that result. The key
        /// handlers of both boxes are attached here.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CRKeyChange));
            this.pictureBox1 = new PictureBox();
            this.lKeyInfo = new Label();
            this.bOK = new Button();
            this.bCancel = new Button();
            this.rtbCR = new RichTextBox();
            this.panel1 = new Panel();
            this.rtbCR2 = new RichTextBox();
            this.label1 = new Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            this.pictureBox1.Image = (Image)resources.GetObject("pictureBox1.Image");
            this.pictureBox1.Location = new Point(294, 124);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(76, 76);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 18;
            this.pictureBox1.TabStop = false;
            this.lKeyInfo.AutoSize = true;
            this.lKeyInfo.Location = new Point(12, 9);
            this.lKeyInfo.Name = "lKeyInfo";
            this.lKeyInfo.Size = new Size(78, 13);
            this.lKeyInfo.TabIndex = 16;
            this.lKeyInfo.Text = "label1\\n\\r\\nsfs";
            this.bOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.bOK.DialogResult = DialogResult.OK;
            this.bOK.Enabled = false;
            this.bOK.Location = new Point(172, 4);
            this.bOK.Name = "bOK";
            this.bOK.Size = new Size(100, 25);
            this.bOK.TabIndex = 1;
            this.bOK.Text = "OK";
            this.bOK.UseVisualStyleBackColor = true;
            this.bOK.Click += this.bOK_Click;
            this.bCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.bCancel.DialogResult = DialogResult.Cancel;
            this.bCancel.Location = new Point(278, 4);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new Size(100, 25);
            this.bCancel.TabIndex = 2;
            this.bCancel.Text = "Abbrechen";
            this.bCancel.UseVisualStyleBackColor = true;
            this.rtbCR.BorderStyle = BorderStyle.FixedSingle;
            this.rtbCR.Font = new System.Drawing.Font("Courier New", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.rtbCR.Location = new Point(15, 25);
            this.rtbCR.Name = "rtbCR";
            this.rtbCR.Size = new Size(239, 69);
            this.rtbCR.TabIndex = 0;
            this.rtbCR.Text = "";
            this.rtbCR.KeyDown += this.rtbCR_KeyDown;
            this.rtbCR.KeyPress += this.rtbCR_KeyPress;
            this.panel1.BackColor = SystemColors.Control;
            this.panel1.Controls.Add(this.bOK);
            this.panel1.Controls.Add(this.bCancel);
            this.panel1.Dock = DockStyle.Bottom;
            this.panel1.Location = new Point(0, 211);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(381, 32);
            this.panel1.TabIndex = 17;
            this.rtbCR2.BorderStyle = BorderStyle.FixedSingle;
            this.rtbCR2.Font = new System.Drawing.Font("Courier New", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.rtbCR2.Location = new Point(15, 124);
            this.rtbCR2.Name = "rtbCR2";
            this.rtbCR2.Size = new Size(239, 69);
            this.rtbCR2.TabIndex = 1;
            this.rtbCR2.Text = "";
            this.rtbCR2.KeyDown += this.rtbCR2_KeyDown;
            this.rtbCR2.KeyPress += this.rtbCR2_KeyPress;
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 108);
            this.label1.Name = "label1";
            this.label1.Size = new Size(79, 13);
            this.label1.TabIndex = 20;
            this.label1.Text = "Wiederholung :";
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Window;
            this.ClientSize = new Size(381, 243);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.rtbCR2);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.lKeyInfo);
            this.Controls.Add(this.rtbCR);
            this.Controls.Add(this.panel1);
            this.Name = "CRKeyChange";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Geben Sie den Schlüssel ein";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
