/*
 * Modal dialog that reports which reset steps and which CSP files were chosen. Callers assign
 * CSPFiles, show the form and, after an OK result, read the Reset flags and the checked file
 * names. bReset closes the form with OK, while bCancel and Escape close it with Cancel through the
 * designer settings.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace libInterface
{
    public partial class frmReset : Form
    {
        /// <summary>
        /// Each reset option mirrors one checkbox; the designer disables all four, so callers get
        /// the designer defaults (map files true, cache and card apps false).
        /// </summary>
        public bool ResetCMAP
        {
            get { return cbCMapFile.Checked; }
        }
        public bool ResetTSECMAP
        {
            get { return cbTsecMapfile.Checked; }
        }
        public bool ResetCACHE
        {
            get { return cbCache.Checked; }
        }
        public bool ResetCARDAPPS
        {
            get { return cbCardApps.Checked; }
        }



        /// <summary>
        /// The setter adds every name already checked and then sorts the list, so the getter
        /// returns the checked names in sorted order.
        /// </summary>
        public string[] CSPFiles
        {
            get
            {

                List<string> f = new List<string>();
                // The foreach loop casts each checked item to string, which holds because the
                // setter adds only strings.
                foreach (string s in cbFiles.CheckedItems)
                {
                    f.Add(s);
                }

                return f.ToArray();
            }
            set
            {
                // Assigning null keeps the current items, while an empty array clears them.
                if (value is null) return;
                cbFiles.Items.Clear();
                foreach (string val in value)
                {
                    cbFiles.Items.Add(val, true);
                }
                cbFiles.Sorted = true;
            }
        }

        public frmReset()
        {
            InitializeComponent();
        }

        private void bReset_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

    }
}
