/*
 * Shows a caption and key data as space-separated hex pairs in a read-only box. Byte arrays are
 * first turned into a hex string by a libPCSC helper, and strings are used as given.
 */
namespace libSmartCard.UI;

using System.Windows.Forms;

public partial class PublicKeyView : Form
{
    public PublicKeyView(string Label)
    {
        InitializeComponent();
        lKeyInfo.Text = Label;
    }

    public PublicKeyView(string Label, byte[] bKeyData) : this(Label)
    {
        string sKey = libPCSC.HelperClass.HexValuesToHexString(bKeyData);
        setText(sKey);
    }

    public PublicKeyView(string Label, string KeyData) : this(Label)
    {
        setText(KeyData);
    }

    private void setText(string sTemp)
    {
        // Null returns before the box is cleared, so the box keeps its current text.
        if (sTemp == null)
        {
            return;
        }
        // Existing spaces and line breaks are dropped, so the grouping of the input has no effect.
        sTemp = sTemp.Replace(" ", "").Replace("\r", "").Replace("\n", "");
        rtbKey.Clear();
        if (sTemp.Length == 0)
        {
            return;
        }
        // For "A1B2C" the loop appends "A1 ", then "B2 ", then "C" with no trailing space, because
        // an odd last character has no partner.
        for (int i = 0; i < sTemp.Length; i += 2)
        {
            rtbKey.Text += sTemp[i];
            if (i + 1 < sTemp.Length)
            {
                rtbKey.Text += sTemp[i + 1];
                rtbKey.Text += " ";
            }
        }
    }
}
