using System.Drawing;
using System.Windows.Forms;
using libSmartCard.UI;

namespace libInterface
{
    /// <summary>
    /// A table of names and values under a header. The title is a key of the text table, or the
    /// text itself when the table lacks it.
    /// </summary>
    public class ucParamsView : UserControl
    {
        private readonly ListView lvParams = new ListView();

        public ucParamsView(string title, mL language)
        {
            Label lTitle = new Label();
            lTitle.Text = language.getOrNot(title);
            lTitle.Dock = DockStyle.Top;
            lTitle.Height = 28;
            lTitle.Padding = new Padding(6);
            lTitle.Font = new Font(Font, FontStyle.Bold);
            lvParams.View = View.Details;
            lvParams.HeaderStyle = ColumnHeaderStyle.None;
            lvParams.FullRowSelect = true;
            lvParams.Dock = DockStyle.Fill;
            lvParams.Columns.Add("");
            lvParams.Columns.Add("");
            // Docking runs from the last added control, so the title takes the top first.
            Controls.Add(lvParams);
            Controls.Add(lTitle);
        }

        public void addKey(string key, string value)
        {
            lvParams.Items.Add(new ListViewItem(new[] { key, value }));
            lvParams.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
        }

        public void addKey(string key, bool value)
        {
            addKey(key, value.ToString());
        }
    }
}
