using System;
using System.Windows.Forms;
using libInterface;
using libSmartCard.UI;

namespace SydaTix
{
    /// <summary>
    /// Plug-in management: one row per plug-in state. Ranking, activated and professional can be
    /// edited; Save hands them to plugInHandler.setPlugInStates.
    /// </summary>
    public class frmPlugins : Form
    {
        private DataGridView dgvPlugins;
        private FlowLayoutPanel pnlButtons;
        private Button btnOK;
        private Button btnCancel;

        plugInHandler plugins;

        public frmPlugins(plugInHandler plugins, mlCardManager ml)
        {
            this.plugins = plugins;
            InitializeComponent();
            Text = ml.get("pHeader");
            btnCancel.Text = UIlanguage.get("gnCancel");
            dgvPlugins.Columns.Add(new DataGridViewTextBoxColumn { Name = "hRanking", HeaderText = ml.get("hRanking"), ValueType = typeof(int) });
            dgvPlugins.Columns.Add(new DataGridViewCheckBoxColumn { Name = "hAktiv", HeaderText = ml.get("hAktiv") });
            dgvPlugins.Columns.Add(new DataGridViewCheckBoxColumn { Name = "hPro", HeaderText = ml.get("hPro") });
            foreach (string key in new[] { "hName", "hVersion", "hBeschreibung", "hDoku" })
                dgvPlugins.Columns.Add(new DataGridViewTextBoxColumn { Name = key, HeaderText = ml.get(key), ReadOnly = true });
            foreach (plugInState s in plugins.getPlugInStates())
            {
                int i = dgvPlugins.Rows.Add(s.Ranking, s.Activated, s.ProfessionalMode, s.Name, s.Version, s.Description, s.Documentation);
                dgvPlugins.Rows[i].Tag = s;
            }
            dgvPlugins.AutoResizeColumns();
        }

        /// <summary>
        /// Writes the edited values into the states and saves them: the handler writes the config
        /// file and raises pluginConfigChanged.
        /// </summary>
        public void Save()
        {
            dgvPlugins.EndEdit();
            plugInState[] states = new plugInState[dgvPlugins.Rows.Count];
            for (int i = 0; i < states.Length; i++)
            {
                DataGridViewRow r = dgvPlugins.Rows[i];
                states[i] = (plugInState)r.Tag;
                states[i].Ranking = Convert.ToInt32(r.Cells["hRanking"].Value);
                states[i].Activated = (bool)r.Cells["hAktiv"].Value;
                states[i].ProfessionalMode = (bool)r.Cells["hPro"].Value;
            }
            plugins.setPlugInStates(states);
        }

        private void InitializeComponent()
        {
            this.dgvPlugins = new System.Windows.Forms.DataGridView();
            this.pnlButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgvPlugins)).BeginInit();
            this.pnlButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgvPlugins
            // 
            this.dgvPlugins.AllowUserToAddRows = false;
            this.dgvPlugins.AllowUserToDeleteRows = false;
            this.dgvPlugins.BackgroundColor = System.Drawing.Color.White;
            this.dgvPlugins.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvPlugins.Name = "dgvPlugins";
            this.dgvPlugins.RowHeadersVisible = false;
            this.dgvPlugins.TabIndex = 0;
            // 
            // pnlButtons
            // 
            this.pnlButtons.AutoSize = true;
            this.pnlButtons.Controls.Add(this.btnCancel);
            this.pnlButtons.Controls.Add(this.btnOK);
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlButtons.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.pnlButtons.Name = "pnlButtons";
            // 
            // btnOK
            // 
            this.btnOK.Name = "btnOK";
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 2;
            // 
            // frmPlugins
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(760, 260);
            this.Controls.Add(this.dgvPlugins);
            this.Controls.Add(this.pnlButtons);
            this.MinimizeBox = false;
            this.Name = "frmPlugins";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)(this.dgvPlugins)).EndInit();
            this.pnlButtons.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
