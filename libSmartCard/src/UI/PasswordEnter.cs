/*
 * Shows the prompt above one masked text box. OK, clicked or reached with Enter through
 * AcceptButton, runs bOK_Click to copy the box into myPassword. Its DialogResult.OK then closes
 * the dialog, and the caller reads MyPasswordAsString afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace libSmartCard.UI {
    /// <summary>
    /// Single masked entry for a password or a PIN. The entry is kept only when OK is clicked.
    /// </summary>
    public class PasswordEnter : Form {
        /// <summary>
        /// After Cancel this reads "" rather than null, because only bOK_Click assigns myPassword.
        /// </summary>
        public string MyPasswordAsString { get { return myPassword; } }

        /// <summary>
        /// Set by UIFunctions for PIN entry: then only digits can be typed.
        /// </summary>
        internal bool DigitsOnly { get; set; }

        private string myPassword = "";
        private Label lInfo;
        private TextBox tbPassword;
        private Panel panel1;
        private Button bOK;
        private Button bCancel;

        public PasswordEnter( string sPrompt ) {
            InitializeComponent();
            lInfo.Text = sPrompt;
            // A long prompt widens the form.
            this.ClientSize = new Size(Math.Max(this.ClientSize.Width, lInfo.PreferredWidth + 30), this.ClientSize.Height);
            this.Text = UIlanguage.get("pwdTitle");
            bCancel.Text = UIlanguage.get("gnCancel");
        }

        private void bOK_Click( object sender, EventArgs e ) {
            myPassword = tbPassword.Text;
        }

        private void tbPassword_KeyPress( object sender, KeyPressEventArgs e ) {
            // Control characters such as Backspace pass the filter, so typed digits can still be
            // corrected.
            if( DigitsOnly && !Char.IsControl(e.KeyChar) && !Char.IsDigit(e.KeyChar) )
                e.Handled = true;
        }

        private void InitializeComponent() {
            this.lInfo = new Label();
            this.tbPassword = new TextBox();
            this.panel1 = new Panel();
            this.bOK = new Button();
            this.bCancel = new Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            this.lInfo.AutoSize = true;
            this.lInfo.Location = new Point(12, 12);
            this.lInfo.Name = "lInfo";
            this.tbPassword.Location = new Point(15, 36);
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.Size = new Size(260, 20);
            this.tbPassword.TabIndex = 0;
            this.tbPassword.UseSystemPasswordChar = true;
            this.tbPassword.KeyPress += this.tbPassword_KeyPress;
            this.panel1.BackColor = SystemColors.Control;
            this.panel1.Controls.Add(this.bOK);
            this.panel1.Controls.Add(this.bCancel);
            this.panel1.Dock = DockStyle.Bottom;
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(290, 32);
            this.bOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.bOK.DialogResult = DialogResult.OK;
            this.bOK.Location = new Point(80, 4);
            this.bOK.Name = "bOK";
            this.bOK.Size = new Size(100, 25);
            this.bOK.TabIndex = 1;
            this.bOK.Text = "OK";
            this.bOK.Click += this.bOK_Click;
            this.bCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.bCancel.DialogResult = DialogResult.Cancel;
            this.bCancel.Location = new Point(186, 4);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new Size(100, 25);
            this.bCancel.TabIndex = 2;
            this.bCancel.Text = "Abbrechen";
            this.AcceptButton = this.bOK;
            this.CancelButton = this.bCancel;
            this.BackColor = SystemColors.Window;
            this.ClientSize = new Size(290, 100);
            this.Controls.Add(this.tbPassword);
            this.Controls.Add(this.lInfo);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PasswordEnter";
            this.StartPosition = FormStartPosition.CenterParent;
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
