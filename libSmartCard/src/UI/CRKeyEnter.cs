/*
 * Shows a dialog where the user types a key as hex digits and returns it through MyKey. KeyPress
 * filters single keys: it lets only hex digits through, caps their count at pinlength * 2, and
 * turns backspace into a rewrite of the text. Every text change, typed or pasted, runs formatBox
 * to regroup the digits into pairs and lines, then validateBox to decide whether OK is enabled.
 * Clicking OK copies the digits, without separators, into myPin.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace libSmartCard.UI {
    /// <summary>
    /// Single-entry form. OK is enabled only when the box holds exactly pinlength * 2 hex digits.
    /// </summary>
    public class CRKeyEnter : Form {
        /// <summary>
        /// Stays empty until OK is clicked, so a cancelled dialog returns an empty string.
        /// </summary>
        public string MyKey { get { return myPin; } }

        private string myPin = "";
        private int pinlength;
        private IContainer components;
        private PictureBox pictureBox1;
        private Panel panel1;
        private Button bOK;
        private Button bCancel;
        private Label lKeyInfo;
        private RichTextBox rtbCR;

        /// <summary>
        /// iPinLength counts bytes, so the box takes twice as many hex digits. For example, 16
        /// means 32 digits.
        /// </summary>
        public CRKeyEnter( string sPinText, int iPinLength ) {
            InitializeComponent();
            lKeyInfo.Text = sPinText;
            pinlength = iPinLength;
            this.Text = UIlanguage.get("uiKeyEnterTitle");
            bCancel.Text = UIlanguage.get("gnCancel");
        }

        private void bOK_Click( object sender, EventArgs e ) {
            // Strips the grouping that formatBox adds.
            myPin = rtbCR.Text.Replace(" ", "").Replace("\n", "");
        }

        private void rtbCR_KeyPress( object sender, KeyPressEventArgs e ) {
            string sIn = rtbCR.Text;
            // Only the digits are counted, so the spaces and newlines that formatBox adds never
            // count toward the limit.
            sIn = sIn.Replace(" ", "").Replace("\n", "").ToUpper();
            // Backspace takes the last digit; formatBox groups the rest again.
            if( e.KeyChar == (char)8 && sIn.Length > 0 ) {
                // Setting Text raises TextChanged, which regroups the shortened digits. Handled
                // keeps the box from deleting a second character itself.
                rtbCR.Text = sIn.Substring(0, sIn.Length - 1);
                e.Handled = true;
                return;
            }
            // Once the digit count reaches pinlength * 2, any further typed character is rejected.
            if( sIn.Length >= this.pinlength * 2 ) {
                e.Handled = true;
                return;
            }
            // Lower-case a to f pass here and are upper-cased by formatBox. Other characters are
            // swallowed, as is backspace on an empty box.
            e.Handled = !(validateChar(e.KeyChar));
        }

        private Boolean validateChar( Char c ) {
            if( (Char.IsDigit(c)) || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F') )
                return true;
            else
                return false;
        }

        private Boolean validateBox() {
            string sIn = rtbCR.Text;
            sIn = sIn.Replace(" ", "").Replace("\n", "").ToUpper();
            for( int i = 0; i < sIn.Length; i++ ) {
                if( validateChar(sIn[i]) )
                    continue;
                else
                    return false;
            }
            // Every character must be hex and the count must match exactly. With pinlength 16,
            // both 31 and 33 digits fail.
            return (sIn.Length == (this.pinlength * 2));
        }

        /// <summary>
        /// Same grouping as in CRKeyChange: a space after each pair, and a newline after the 8th
        /// and 16th pair (i = 14, 30).
        /// </summary>
        private void formatBox() {
            string sIn = rtbCR.Text;
            sIn = sIn.Replace(" ", "").Replace("\n", "").ToUpper();
            string sOut = "";
            // Example: 18 digits become "00 11 22 33 44 55 66 77\n88 ", with a trailing space. An
            // odd last digit gets no separator.
            for( int i = 0; i < sIn.Length; i = i + 2 ) {
                sOut = sOut + sIn[i];
                if( (i + 1) < sIn.Length ) {
                    sOut = sOut + sIn[i + 1];
                    if( i == 14 || i == 30 ) {
                        sOut = sOut + "\n";
                    } else {
                        sOut = sOut + " ";
                    }
                }
            }
            this.rtbCR.Clear();
            rtbCR.Text = sOut;
        }

        private void rtbCR_TextChanged( object sender, EventArgs e ) {
            // formatBox sets Text again, so the handler is detached meanwhile (Mono raises TextChanged for it).
            rtbCR.TextChanged -= rtbCR_TextChanged;
            formatBox();
            rtbCR.TextChanged += rtbCR_TextChanged;
            // formatBox replaces the whole text, so the caret is moved back to the end.
            rtbCR.SelectionStart = rtbCR.Text.Length;
            rtbCR.SelectionLength = 0;
            // Validation runs on every text change, so pasted text is checked as well as typed
            // keys.
            this.bOK.Enabled = this.validateBox();
        }

        protected override void Dispose( bool disposing ) {
            if( disposing && (this.components != null) )
                this.components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// OK starts disabled and only rtbCR_TextChanged enables it. Its DialogResult ends a modal
        /// ShowDialog with OK once the click is handled.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CRKeyEnter));
            this.pictureBox1 = new PictureBox();
            this.panel1 = new Panel();
            this.bOK = new Button();
            this.bCancel = new Button();
            this.lKeyInfo = new Label();
            this.rtbCR = new RichTextBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            this.pictureBox1.Image = (Image)resources.GetObject("pictureBox1.Image");
            this.pictureBox1.Location = new Point(291, 31);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(76, 76);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 14;
            this.pictureBox1.TabStop = false;
            this.panel1.BackColor = SystemColors.Control;
            this.panel1.Controls.Add(this.bOK);
            this.panel1.Controls.Add(this.bCancel);
            this.panel1.Dock = DockStyle.Bottom;
            this.panel1.Location = new Point(0, 137);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(383, 32);
            this.panel1.TabIndex = 13;
            this.bOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.bOK.DialogResult = DialogResult.OK;
            this.bOK.Enabled = false;
            this.bOK.Location = new Point(174, 4);
            this.bOK.Name = "bOK";
            this.bOK.Size = new Size(100, 25);
            this.bOK.TabIndex = 1;
            this.bOK.Text = "OK";
            this.bOK.UseVisualStyleBackColor = true;
            this.bOK.Click += this.bOK_Click;
            this.bCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.bCancel.DialogResult = DialogResult.Cancel;
            this.bCancel.Location = new Point(280, 4);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new Size(100, 25);
            this.bCancel.TabIndex = 2;
            this.bCancel.Text = "Abbrechen";
            this.bCancel.UseVisualStyleBackColor = true;
            this.lKeyInfo.AutoSize = true;
            this.lKeyInfo.Location = new Point(9, 15);
            this.lKeyInfo.Name = "lKeyInfo";
            this.lKeyInfo.Size = new Size(78, 13);
            this.lKeyInfo.TabIndex = 12;
            this.lKeyInfo.Text = "label1\\n\\r\\nsfs";
            this.rtbCR.BorderStyle = BorderStyle.FixedSingle;
            this.rtbCR.Font = new System.Drawing.Font("Courier New", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.rtbCR.Location = new Point(12, 38);
            this.rtbCR.Name = "rtbCR";
            this.rtbCR.Size = new Size(239, 69);
            this.rtbCR.TabIndex = 0;
            this.rtbCR.Text = "";
            this.rtbCR.TextChanged += this.rtbCR_TextChanged;
            this.rtbCR.KeyPress += this.rtbCR_KeyPress;
            this.AcceptButton = this.bOK;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Window;
            this.CancelButton = this.bCancel;
            this.ClientSize = new Size(383, 169);
            this.Controls.Add(this.rtbCR);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.lKeyInfo);
            this.Name = "CRKeyEnter";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Geben Sie den Schlüssel ein";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
