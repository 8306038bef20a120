/*
 * Shows prompt text in a borderless, topmost window with no control box; pressing Escape closes
 * it, whether the form or the read-only text box has focus.
 */
namespace libSmartCard.UI;

using System;
using System.Windows.Forms;

public partial class PinEnterPinPad : Form
{
	public PinEnterPinPad(string pinInfo)
	{
		InitializeComponent();
        richTextBox1.Text = pinInfo;
        // With fewer than four lines of text, the window shrinks from its designer height of 163
        // to 100.
        if (richTextBox1.Lines.Length < 4)
        {
            Height = 100; 
        }
    }

    private void bOK_Click(object sender, EventArgs e)
    {
         DialogResult = DialogResult.OK;
    }

    private void PinEnterPinPad_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Escape)
        {
            Close();
        }
    }

    private void richTextBox1_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Escape)
        {
            Close();
        }
    }
}
