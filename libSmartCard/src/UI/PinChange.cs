/*
 * Shows the prompt above two masked boxes, one for the new PIN and one for its repeat. OK has no
 * DialogResult of its own, so bOK_Click decides what happens. On a mismatch it shows an error and
 * leaves the form open. On a match it stores the bytes and sets DialogResult.OK, which closes the
 * modal form. Cancel closes the form through its own DialogResult.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace libSmartCard.UI {
    /// <summary>
    /// Asks for a new PIN twice. OK closes the form only when both entries match; the PIN is then
    /// kept as ASCII bytes in MyNewPin.
    /// </summary>
    public class PinChange : Form {
        /// <summary>
        /// Stays null unless OK is clicked while both entries match.
        /// </summary>
        public byte[] MyNewPin { get { return myPin; } }

        /// <summary>
        /// Set by UIFunctions for PIN entry: then only digits can be typed.
        /// </summary>
        internal bool DigitsOnly { get; set; }

        private byte[] myPin = null;
        private Label lPinInfo;
        private TextBox tbPin;
        private Label lRepeat;
        private TextBox tbPin2;
        private Panel panel1;
        private Button bOK;
        private Button bCancel;

        public PinChange( string sText ) {
            InitializeComponent();
            lPinInfo.Text = sText;
            // A long prompt widens the form.
            this.ClientSize = new Size(Math.Max(this.ClientSize.Width, lPinInfo.PreferredWidth + 30), this.ClientSize.Height);
            this.Text = UIlanguage.get("uiPinChange");
            bCancel.Text = UIlanguage.get("gnCancel");
            lRepeat.Text = UIlanguage.get("pcRepeat");
        }

        private void bOK_Click( object sender, EventArgs e ) {
            // The form stays open until both entries match.
            if( tbPin.Text != tbPin2.Text ) {
                MessageBox.Show(UIlanguage.get("pcNoMatch"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Two empty entries also match and give an empty array. Encoding.ASCII turns each
            // non-ASCII character into '?', so "1ä2" becomes 31 3F 32.
            myPin = Encoding.ASCII.GetBytes(tbPin.Text);
            this.DialogResult = DialogResult.OK;
        }

        private void tbPin_KeyPress( object sender, KeyPressEventArgs e ) {
            // Both boxes share this handler. Control characters such as Backspace stay allowed.
            if( DigitsOnly && !Char.IsControl(e.KeyChar) && !Char.IsDigit(e.KeyChar) )
                e.Handled = true;
        }

        private void InitializeComponent() {
            this.lPinInfo = new Label();
            this.tbPin = new TextBox();
            this.lRepeat = new Label();
            this.tbPin2 = new TextBox();
            this.panel1 = new Panel();
            this.bOK = new Button();
            this.bCancel = new Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            this.lPinInfo.AutoSize = true;
            this.lPinInfo.Location = new Point(12, 12);
            this.lPinInfo.Name = "lPinInfo";
            this.tbPin.Location = new Point(15, 36);
            this.tbPin.Name = "tbPin";
            this.tbPin.Size = new Size(260, 20);
            this.tbPin.TabIndex = 0;
            this.tbPin.UseSystemPasswordChar = true;
            this.tbPin.KeyPress += this.tbPin_KeyPress;
            this.lRepeat.AutoSize = true;
            this.lRepeat.Location = new Point(12, 66);
            this.lRepeat.Name = "lRepeat";
            this.tbPin2.Location = new Point(15, 90);
            this.tbPin2.Name = "tbPin2";
            this.tbPin2.Size = new Size(260, 20);
            this.tbPin2.TabIndex = 1;
            this.tbPin2.UseSystemPasswordChar = true;
            this.tbPin2.KeyPress += this.tbPin_KeyPress;
            this.panel1.BackColor = SystemColors.Control;
            this.panel1.Controls.Add(this.bOK);
            this.panel1.Controls.Add(this.bCancel);
            this.panel1.Dock = DockStyle.Bottom;
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(290, 32);
            this.bOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.bOK.Location = new Point(80, 4);
            this.bOK.Name = "bOK";
            this.bOK.Size = new Size(100, 25);
            this.bOK.TabIndex = 2;
            this.bOK.Text = "OK";
            this.bOK.Click += this.bOK_Click;
            this.bCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.bCancel.DialogResult = DialogResult.Cancel;
            this.bCancel.Location = new Point(186, 4);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new Size(100, 25);
            this.bCancel.TabIndex = 3;
            this.bCancel.Text = "Abbrechen";
            this.AcceptButton = this.bOK;
            this.CancelButton = this.bCancel;
            this.BackColor = SystemColors.Window;
            this.ClientSize = new Size(290, 154);
            this.Controls.Add(this.tbPin2);
            this.Controls.Add(this.lRepeat);
            this.Controls.Add(this.tbPin);
            this.Controls.Add(this.lPinInfo);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PinChange";
            this.StartPosition = FormStartPosition.CenterParent;
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
