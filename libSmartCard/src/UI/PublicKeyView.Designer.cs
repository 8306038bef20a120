namespace libSmartCard.UI;

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

partial class PublicKeyView
{
    /// <summary>
    /// Erforderliche Designervariable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    private PictureBox pictureBox1;
    private Panel panel1;
    private Button bOK;
    private Label lKeyInfo;
    private RichTextBox rtbKey;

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
        ComponentResourceManager resources = new ComponentResourceManager(typeof(PublicKeyView));
        pictureBox1 = new PictureBox();
        panel1 = new Panel();
        bOK = new Button();
        lKeyInfo = new Label();
        rtbKey = new RichTextBox();
        ((ISupportInitialize)pictureBox1).BeginInit();
        panel1.SuspendLayout();
        SuspendLayout();
        // 
        // pictureBox1
        // 
        pictureBox1.Image = (Image)resources.GetObject("pictureBox1.Image");
        pictureBox1.Location = new Point(352, 31);
        pictureBox1.Name = "pictureBox1";
        pictureBox1.Size = new Size(76, 76);
        pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
        pictureBox1.TabIndex = 14;
        pictureBox1.TabStop = false;
        // 
        // panel1
        // 
        panel1.BackColor = SystemColors.Control;
        panel1.Controls.Add(bOK);
        panel1.Dock = DockStyle.Bottom;
        panel1.Location = new Point(0, 236);
        panel1.Name = "panel1";
        panel1.Size = new Size(440, 32);
        panel1.TabIndex = 13;
        // 
        // bOK
        // 
        bOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        bOK.DialogResult = DialogResult.OK;
        bOK.Location = new Point(336, 4);
        bOK.Name = "bOK";
        bOK.Size = new Size(100, 25);
        bOK.TabIndex = 1;
        bOK.Text = "OK";
        bOK.UseVisualStyleBackColor = true;
        // 
        // lKeyInfo
        // 
        lKeyInfo.AutoSize = true;
        lKeyInfo.Location = new Point(9, 15);
        lKeyInfo.Name = "lKeyInfo";
        lKeyInfo.Size = new Size(78, 13);
        lKeyInfo.TabIndex = 12;
        lKeyInfo.Text = "label1\\n\\r\\nsfs";
        // 
        // rtbKey
        // 
        rtbKey.BorderStyle = BorderStyle.FixedSingle;
        rtbKey.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
        rtbKey.Location = new Point(12, 31);
        rtbKey.Name = "rtbKey";
        rtbKey.ReadOnly = true;
        rtbKey.Size = new Size(318, 199);
        rtbKey.TabIndex = 0;
        rtbKey.Text = "";
        // 
        // PublicKeyView
        // 
        AcceptButton = bOK;
        AutoScaleDimensions = new SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        BackColor = SystemColors.Window;
        ClientSize = new Size(440, 268);
        Controls.Add(rtbKey);
        Controls.Add(pictureBox1);
        Controls.Add(panel1);
        Controls.Add(lKeyInfo);
        Name = "PublicKeyView";
        StartPosition = FormStartPosition.CenterScreen;
        Text = "Public Key";
        ((ISupportInitialize)pictureBox1).EndInit();
        panel1.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion
}
