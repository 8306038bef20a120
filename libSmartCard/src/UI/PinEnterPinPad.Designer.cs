namespace libSmartCard.UI;

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

partial class PinEnterPinPad
{
	/// <summary>
	/// Required designer variable.
	/// </summary>
	private System.ComponentModel.IContainer components = null;

    private PictureBox pictureBox1;
    private Panel panel1;
    private Panel panel2;
    private Panel panel3;
    private RichTextBox richTextBox1;


    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	#region Windows Form Designer generated code

	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
        ComponentResourceManager resources = new ComponentResourceManager(typeof(PinEnterPinPad));
        pictureBox1 = new PictureBox();
        panel1 = new Panel();
        richTextBox1 = new RichTextBox();
        panel2 = new Panel();
        panel3 = new Panel();
        ((ISupportInitialize)pictureBox1).BeginInit();
        panel1.SuspendLayout();
        panel2.SuspendLayout();
        panel3.SuspendLayout();
        SuspendLayout();
        // 
        // pictureBox1
        // 
        pictureBox1.Image = (Image)resources.GetObject("pictureBox1.Image");
        pictureBox1.Location = new Point(308, 9);
        pictureBox1.Name = "pictureBox1";
        pictureBox1.Size = new Size(76, 76);
        pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
        pictureBox1.TabIndex = 15;
        pictureBox1.TabStop = false;
        // 
        // panel1
        // 
        panel1.BackColor = Color.Transparent;
        panel1.Controls.Add(richTextBox1);
        panel1.Location = new Point(12, 12);
        panel1.Name = "panel1";
        panel1.Size = new Size(290, 136);
        panel1.TabIndex = 17;
        // 
        // richTextBox1
        // 
        richTextBox1.BackColor = Color.White;
        richTextBox1.BorderStyle = BorderStyle.None;
        richTextBox1.Dock = DockStyle.Top;
        richTextBox1.Location = new Point(0, 0);
        richTextBox1.Name = "richTextBox1";
        richTextBox1.ReadOnly = true;
        richTextBox1.ScrollBars = RichTextBoxScrollBars.None;
        richTextBox1.Size = new Size(290, 136);
        richTextBox1.TabIndex = 17;
        richTextBox1.Text = "";
        richTextBox1.KeyDown += richTextBox1_KeyDown;
        // 
        // panel2
        // 
        panel2.BorderStyle = BorderStyle.FixedSingle;
        panel2.Controls.Add(panel1);
        panel2.Controls.Add(pictureBox1);
        panel2.Dock = DockStyle.Top;
        panel2.Location = new Point(1, 1);
        panel2.Name = "panel2";
        panel2.Size = new Size(395, 159);
        panel2.TabIndex = 18;
        // 
        // panel3
        // 
        panel3.BorderStyle = BorderStyle.FixedSingle;
        panel3.Controls.Add(panel2);
        panel3.Dock = DockStyle.Top;
        panel3.Location = new Point(0, 0);
        panel3.Name = "panel3";
        panel3.Padding = new Padding(1);
        panel3.Size = new Size(399, 163);
        panel3.TabIndex = 19;
        // 
        // PinEnterPinPad
        // 
        AutoScaleDimensions = new SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        BackColor = Color.White;
        ClientSize = new Size(399, 163);
        ControlBox = false;
        Controls.Add(panel3);
        FormBorderStyle = FormBorderStyle.None;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "PinEnterPinPad";
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterScreen;
        Text = "PinPad";
        TopMost = true;
        KeyDown += new KeyEventHandler(PinEnterPinPad_KeyDown);
        ((ISupportInitialize)pictureBox1).EndInit();
        panel1.ResumeLayout(false);
        panel2.ResumeLayout(false);
        panel3.ResumeLayout(false);
        ResumeLayout(false);
    }

    #endregion
}
