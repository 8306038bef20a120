namespace libSmartCard.UI;

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

partial class progressForm
{
	/// <summary>
	/// Required designer variable.
	/// </summary>
	private IContainer components = null;

    private Timer timer1;
    private PictureBox pictureBox2;
    private Label label1;
    private ProgressBar progressBar2;


    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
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
        components = new System.ComponentModel.Container();
        ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(progressForm));
        timer1 = new Timer(components);
        pictureBox2 = new PictureBox();
        label1 = new Label();
        progressBar2 = new ProgressBar();
        ((ISupportInitialize)pictureBox2).BeginInit();
        SuspendLayout();
        // 
        // timer1
        // 
        timer1.Tick += new EventHandler(timer1_Tick);
        // 
        // pictureBox2
        // 
        pictureBox2.Image = (Image)resources.GetObject("pictureBox2.Image");
        pictureBox2.Location = new Point(93, 3);
        pictureBox2.Name = "pictureBox2";
        pictureBox2.Size = new Size(65, 46);
        pictureBox2.TabIndex = 2;
        pictureBox2.TabStop = false;
        // 
        // label1
        // 
        label1.AutoSize = true;
        label1.Location = new Point(90, 54);
        label1.Name = "label1";
        label1.Size = new Size(63, 13);
        label1.TabIndex = 3;
        label1.Text = "Bitte warten";
        // 
        // progressBar2
        // 
        progressBar2.Dock = DockStyle.Bottom;
        progressBar2.ForeColor = Color.Goldenrod;
        progressBar2.Location = new Point(0, 75);
        progressBar2.Maximum = 200;
        progressBar2.Name = "progressBar2";
        progressBar2.Size = new Size(259, 18);
        progressBar2.Step = 1;
        progressBar2.Style = ProgressBarStyle.Continuous;
        progressBar2.TabIndex = 4;
        // 
        // progressForm
        // 
        AutoScaleDimensions = new SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        BackColor = Color.White;
        ClientSize = new Size(259, 93);
        Controls.Add(progressBar2);
        Controls.Add(label1);
        Controls.Add(pictureBox2);
        FormBorderStyle = FormBorderStyle.None;
        Name = "progressForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterScreen;
        Text = "progressForm";
        TransparencyKey = Color.White;
        FormClosing += new FormClosingEventHandler(progressForm_FormClosing);
        Shown += new EventHandler(progressForm_Shown);
        ((ISupportInitialize)pictureBox2).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion
}
