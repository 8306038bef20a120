/*
 * Borderless wait indicator whose timer advances a progress bar from 0 to 200 one step per tick
 * and wraps back to zero. IsVisible gates the ticks, and closing the form clears it, stops the
 * timer and restores the cursor.
 */
namespace libSmartCard.UI;

using System;
using System.Windows.Forms;

public partial class progressForm : Form
{
	public bool IsVisible;
	private delegate void UpdatePGBarCallback(int value);

	public progressForm(Languages l)
	{
		InitializeComponent();
		Cursor = Cursors.WaitCursor;
		timer1.Enabled = true;
		updateLanguage(l);
		IsVisible = true;
	}

    private void timer1_Tick(object sender, EventArgs e)
	{
		if (!IsVisible)
		{
			return;
		}
		// If the value was 199, the increment reaches the maximum of 200, and the bar is reset to
		// 0 so it loops.
		int taskProgress = ++progressBar2.Value;
		if (taskProgress >= progressBar2.Maximum)
		{
			UpdatePGBar(0);
		}
		else
		{
			UpdatePGBar(taskProgress);
		}
    }

	private void UpdatePGBar(int value)
	{
		// Calls from another thread are marshalled onto the bar's UI thread.
		if (progressBar2.InvokeRequired)
		{
			UpdatePGBarCallback d = UpdatePGBar;
			Invoke(d, value);
		}
		else
		{
			progressBar2.Value = value;
		}
	}

    private void progressForm_FormClosing(object sender, FormClosingEventArgs e)
	{
		IsVisible = false;
		timer1.Enabled = false;
		Cursor = Cursors.Default;
	}

	public void updateLanguage(Languages l)
	{
		if (l == Languages.English)
		{
			label1.Text = "Please wait";
		}
		else
		{
			label1.Text = "Bitte warten";
		}
	}

	private void progressForm_Shown(object sender, EventArgs e)
	{
        IsVisible = true;
    }
}
