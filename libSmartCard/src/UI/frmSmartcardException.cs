/*
 * Shows a SmartCardException in a small dialog: its Destionation in a label and its Message in a
 * borderless rich text box under a fixed German heading. OK closes the form, and as the
 * AcceptButton it also answers Enter.
 */
namespace libSmartCard.UI
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;


    /// <summary>
    /// Fehlermeldung anzeigen 
    /// </summary>
    public class frmSmartcardException : Form
    {
        /// <summary>
        /// Never assigned in InitializeComponent, so Dispose finds it null and skips it.
        /// </summary>
        private IContainer components;
        #region Kinder
        private Panel panel1;

        private Button bOK;
        #endregion

        private Label label1;

        private Label lDestination;

        private RichTextBox rtbDescription;

        /// <summary>
        /// Initialisiert eine neue Instanz der frmSmartcardException Klasse.
        /// </summary>
        /// <param name="ex">übergibt die Exception, damit ihr Inahlt angezeigt werden kann</param>
        public frmSmartcardException(SmartCardException ex)
        {
            // Must come first; lDestination and rtbDescription are null until the controls are
            // created.
            InitializeComponent();
            // Replaces the "Destination" placeholder text set during layout.
            lDestination.Text = ex.Destionation;
            rtbDescription.Text = ex.Message;
        }

        /// <summary>
        /// Fenster schließen
        /// </summary>
        /// <param name="sender">wird nicht verwendet</param>
        /// <param name="e">wird nicht verwendet</param>
        private void bOK_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        #region Disposing
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">determines wether the Object is Disposed normally or in case of a crash</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Lays out the heading, destination label and description box, with the OK button in a
        /// panel docked at the bottom.
        /// </summary>
        private void InitializeComponent()
        {
            panel1 = new Panel();
            bOK = new Button();
            label1 = new Label();
            lDestination = new Label();
            rtbDescription = new RichTextBox();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // panel1
            // 
            panel1.BackColor = SystemColors.Control;
            panel1.Controls.Add(bOK);
            panel1.Dock = DockStyle.Bottom;
            panel1.Location = new System.Drawing.Point(0, 140);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(427, 49);
            panel1.TabIndex = 0;
            // 
            // bOK
            // 
            bOK.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            bOK.Location = new System.Drawing.Point(315, 12);
            bOK.Name = "bOK";
            bOK.Size = new System.Drawing.Size(100, 25);
            bOK.TabIndex = 0;
            bOK.Text = "OK";
            bOK.UseVisualStyleBackColor = true;
            bOK.Click += new EventHandler(bOK_Click);
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 9);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(386, 13);
            label1.TabIndex = 1;
            label1.Text = "Während der Verarbeitung ist in der Smartcard Bibliothek ein Fehler aufgetreten !";
            // 
            // lDestination
            // 
            lDestination.AutoSize = true;
            lDestination.Location = new System.Drawing.Point(12, 42);
            lDestination.Name = "lDestination";
            lDestination.Size = new System.Drawing.Size(60, 13);
            lDestination.TabIndex = 2;
            lDestination.Text = "Destination";
            // 
            // rtbDescription
            // 
            rtbDescription.BorderStyle = BorderStyle.None;
            rtbDescription.Location = new System.Drawing.Point(15, 58);
            rtbDescription.Name = "rtbDescription";
            rtbDescription.Size = new System.Drawing.Size(383, 76);
            rtbDescription.TabIndex = 4;
            rtbDescription.Text = "";
            // 
            // frmSmartcardException
            // 
            AcceptButton = bOK;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = SystemColors.Window;
            ClientSize = new System.Drawing.Size(427, 189);
            Controls.Add(rtbDescription);
            Controls.Add(lDestination);
            Controls.Add(label1);
            Controls.Add(panel1);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            Name = "frmSmartcardException";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Smartcard Library Fehler";
            panel1.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
