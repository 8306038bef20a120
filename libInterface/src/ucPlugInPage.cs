using System;
using System.Drawing;
using System.Windows.Forms;

namespace libInterface
{
    /// <summary>
    /// The standard page of a plug-in's top node: its name, its text, and the buttons PlugInBase
    /// adds.
    /// </summary>
    internal class ucPlugInPage : UserControl
    {
        private readonly ToolStrip tsButtons = new ToolStrip();

        public ucPlugInPage(string title, string text)
        {
            Label lText = new Label();
            lText.UseMnemonic = false;
            lText.Text = text;
            lText.Dock = DockStyle.Fill;
            lText.Padding = new Padding(6);
            Label lTitle = new Label();
            lTitle.Text = title;
            lTitle.Dock = DockStyle.Top;
            lTitle.Height = 28;
            lTitle.Padding = new Padding(6);
            lTitle.Font = new Font(Font, FontStyle.Bold);
            tsButtons.Dock = DockStyle.Top;
            tsButtons.GripStyle = ToolStripGripStyle.Hidden;
            tsButtons.Visible = false;
            // Docking runs from the last added control, so the buttons end up above the title.
            Controls.Add(lText);
            Controls.Add(lTitle);
            Controls.Add(tsButtons);
        }

        public void addButton(string text, Action click)
        {
            tsButtons.Items.Add(new ToolStripButton(text, null, (s, e) => click()));
            tsButtons.Visible = true;
        }
    }
}
