/*
 * Shows a byte array as a hex dump in a read-only, scrollable, monospace text box, with a bold
 * header label docked above it. The constructor builds both controls and then calls ReloadData.
 * ReloadData can be called again later to replace the header and the whole dump.
 */
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using libSmartCard.UI;

namespace libInterface
{
    /// <summary>
    /// Bytes as a hex dump under a header: offset, 16 bytes in hex, the same bytes as text.
    /// </summary>
    public class ucHexView : UserControl
    {
        private readonly Label lHeader = new Label();
        private readonly TextBox tbData = new TextBox();

        /// <summary>data may be null, which shows no lines.</summary>
        public ucHexView(string header, byte[] data, Languages l)
        {
            lHeader.Dock = DockStyle.Top;
            lHeader.Height = 28;
            lHeader.Padding = new Padding(6);
            lHeader.Font = new Font(Font, FontStyle.Bold);
            tbData.Multiline = true;
            tbData.ReadOnly = true;
            tbData.WordWrap = false;
            tbData.ScrollBars = ScrollBars.Both;
            tbData.Font = new Font(FontFamily.GenericMonospace, 9);
            tbData.Dock = DockStyle.Fill;
            // Docking runs from the last added control, so the header takes the top first and the
            // text box fills what remains.
            Controls.Add(tbData);
            Controls.Add(lHeader);
            ReloadData(header, data);
        }

        public void ReloadData(string header, byte[] data)
        {
            lHeader.Text = header;
            StringBuilder sb = new StringBuilder();
            // Each pass writes one 16-byte line, so the third line starts at offset 0020. Null or
            // empty data leaves the box empty.
            for (int i = 0; data != null && i < data.Length; i += 16)
            {
                StringBuilder text = new StringBuilder();
                sb.Append(i.ToString("X4")).Append("  ");
                for (int j = i; j < i + 16; j++)
                {
                    // Positions past the end get three spaces, so the text column stays aligned.
                    // With 20 bytes, the second line has 4 hex bytes and then 12 blank slots.
                    sb.Append(j < data.Length ? data[j].ToString("X2") + " " : "   ");
                    if (j < data.Length)
                        text.Append(data[j] >= 0x20 && data[j] < 0x7F ? (char)data[j] : '.');
                }
                sb.Append(' ').Append(text).Append("\r\n");
            }
            tbData.Text = sb.ToString();
        }
    }
}
