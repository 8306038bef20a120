/*
 * Shows a smart card's key containers in a grid and runs container and certificate actions on the
 * selected row. LoadData must be called first: it stores the card, the container array and the
 * node name in fields, probes the card for each non-null container's files and appends one row per
 * container. Selecting a row maps it back to its container through the TSECID cell and enables
 * toolbar items from the container's flags and the row's hidden file flags. The create,
 * set-default and delete handlers ask the parent plugin for a PIN, call the CSP helpers on the
 * card and then have the parent reload the node.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using libSmartCard;
using libInterface;
using libSmartCard.Utility;
using Utility = libSmartCard.Utility;

namespace libBaseCSP
{
    /// <summary>
    /// Panel listing the card's key containers, one grid row per non-null entry. Two hidden
    /// checkbox columns, Cert and Key, keep each row's file-existence flags so the selection
    /// handler can read them back without going to the card again.
    /// </summary>
    public class ucMapFileView : UserControl
    {
        /// <summary>
        /// Card handle, set only by LoadData; every card call in the selection and action handlers
        /// goes through it, so those handlers assume LoadData has run.
        /// </summary>
        global::libSmartCard.SmartCard myCard;
        /// <summary>
        /// Owning plugin, used for PIN prompts and for reloading the node after a change.
        /// </summary>
        libBaseCSP parent;
        /// <summary>
        /// This stays null until LoadData runs; the lookup helpers return null in that case.
        /// </summary>
        libSmartCard.Utility.ContainerInfo[] myContainer = null;
        /// <summary>
        /// Node name handed back to parent.ReloadPlugin after each successful change, so the plugin
        /// rebuilds this view.
        /// </summary>
        string NodeName;
        /// <summary>
        /// Read only in the constructor, to decide whether the action buttons are hidden.
        /// </summary>
        VersionInformation myVersion;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public ucMapFileView(VersionInformation v, libBaseCSP PlugIn)
        {
            // This must run before any button or column is touched below.
            InitializeComponent();
            parent  = PlugIn;
            myVersion = v;

            // Internet Explorer darf die Buttons nicht anzeigen. Aufruf aufrufen muss aus dem	
            // jeweiligen eID PlugIn/IIntrfacer angestossen werden. 
            if (myVersion.Versiontype == VersionType.VersionIE)
            {
                // bKeyPair is already hidden by the designer, so for this version type this line
                // only restates that.
                bContainer.Visible = false;
                bKeyPair.Visible = false;
                bStoreImport.Visible = false;
                bRenewCertificate.Visible = false;
            }

            // Applies the standard view at start so the detail columns begin hidden. The event
            // arguments are not used by the handler, so null is accepted.
            this.standardToolStripMenuItem_Click(this, null);
        }

        /// <summary>
        /// Lädt die Liste
        /// </summary>
        public void LoadData(global::libSmartCard.Utility.ContainerInfo[] cInfo, SmartCard Card, String Node)
        {
            // Rows are appended to the grid. The grid is not cleared here, and a null cInfo makes
            // the foreach throw.
            myCard = Card;
            // Kept for getContainerbyTSECIndex and getContainerbyGUID; null entries in the array
            // are skipped here and in both lookups.
            myContainer = cInfo;
            NodeName = Node;

            foreach (Utility.ContainerInfo container in myContainer)
            {
                if (container != null)
                {
                    // Decimal text, so Id 3 shows as "3"; the set-default and delete handlers
                    // parse this text back with Convert.ToInt32.
                    String id = container.Id.ToString();
                    // Id 0xff is displayed as "--" instead of 255.
                    if (container.Id == 0xff)
                    {
                        id = "--";
                    }

                    // The application must be selected first; the file selections below depend on
                    // it.
                    myCard.SelectApplicationbyAppID(container.AID);
                    // A file counts as present when selecting it returns Success; any failed
                    // selection shows the empty image.
                    bool certExists = myCard.SelectFilebyID(container.FileIDCert).Success;

                    // Containers without an external key count as having their key files.
                    bool keyFilesExists = true;
                    if (container.ExternalKey == true)
                    {
                        // With an external key, both the private key file and the certificate file
                        // must select successfully, and the && stops after the first failure.
                        keyFilesExists = myCard.SelectFilebyID(container.FileIDPrivate).Success && myCard.SelectFilebyID(container.FileIDCert).Success;
                    }

                    // The order of these values must match the column order in the designer's
                    // Columns.AddRange: Certificate, KeyFiles, Valid, Default, ID, Usage,
                    // Application, KeyID, AlgoID, KeySizeSize, Type, CertFile, GUID, TSECID, Cert,
                    // Key. The last two are the raw bools behind the first two images. KeyID 26
                    // shows as "0x1A", while FileIDCert is shown in hex without the prefix.
                    dgvData.Rows.Add(new object[] {YesOrNo(certExists),
                        YesOrNo(keyFilesExists),
                        YesOrNo(container.Valid),
                        YesOrNo(container.Default),
                        id,
                        container.KeyUsageAsString,
                        container.AIDAsString,
                        "0x" + container.KeyID.ToString("X"),
                        "0x" + container.AlgoID.ToString("X"),
                        container.KeySize,
                        container.KeyType,
                        container.FileIDCert.ToString("X"),
                        container.GuidAsString,
                        container.TSECIndex,
                        certExists,
                        keyFilesExists});
                }

            }

        }



        /// <summary>
        /// Runs before each row is painted; because the colour is written into the row's own style,
        /// it stays set after the first paint.
        /// </summary>
        private void dgvData_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            // Only even rows, 0, 2, 4 and so on, get a background. The colour is stored on the
            // row's style, and odd rows keep the grid default.
            if ((e.RowIndex % 2) == 0)
            {
                dgvData.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.BlanchedAlmond;
            }

        }

        /// <summary>
        /// Index 0 is "empty.png" and index 1 is "Yes v3.png", as keyed in InitializeComponent.
        /// </summary>
        public Image YesOrNo(bool bValue)
        {

            if (bValue == true)
            {
                // Any true value maps to index 1; the four image columns of each row get their
                // pictures from here.
                return this.ilMain.Images[1];
            }
            else
            {
                return this.ilMain.Images[0];
            }

        }

        private void dgvData_SelectionChanged(object sender, EventArgs e)
        {
            // This returns null unless exactly one row is selected and its TSECID matches a
            // container. All menu states then stay as they were.
            Utility.ContainerInfo myContainerInfo = getSelected();
            // Also reached when no data has been loaded yet, because the lookup then returns null.
            if (myContainerInfo == null)
            {
                return;
            }

            // Cells["Cert"] looks up the column by Name, which is the hidden checkbox column; the
            // visible image column whose header also reads "Cert" is named "Certificate". The cast
            // works because LoadData stored a bool here.
            bool certExists = (bool)dgvData.SelectedRows[0].Cells["Cert"].Value;
            // Example: a valid, non-default container with a certificate enables Set Default,
            // Delete and the Container menu, leaves Create disabled, and enables view, renew and
            // store import under the certificate menu.
            bool keyFilesExists = (bool)dgvData.SelectedRows[0].Cells["Key"].Value;

            // Der Button "als Default" im Kontextmenu Container soll frei gegeben werden, wenn: 
            //
            //  A) der Container gültig ist UND 
            //  B) der Container nicht als Default markiert ist
            bSetDefault.Enabled = ((myContainerInfo.Valid == true) && (myContainerInfo.Default == false));

            //Container erstellen soll nur möglich sein wenn 
            //
            //  A) der Container noch nicht gültig ist UND
            //  B) ein Zertifikat direkt oder indirekt in der Karte gefunden wird
            bCreateContainer.Enabled = ((myContainerInfo.Valid == false) && (certExists == true));

            //Bestellte/Erzeugte Schlüssel importieren nur möglich wenn: 
            //
            //  A) der Container noch nicht gültig ist UND
            //  B) er aber extern (nicht auf der Karte) erzeugte Daten enthält 
            bImport.Enabled = ((myContainerInfo.Valid == false) && ((myContainerInfo.ExternalKey == true)));

            //Löschen der Schlüssel (bereits vorhandener) Schlüssel nur wenn:
            //
            //  A) der Container bereits extern (nicht auf der Karte) erzeugte Daten enthält UND
            //  B) Schlüsseldateien auf der Karte gefunden wurden
            bdeleteKeyPair.Enabled = ((myContainerInfo.ExternalKey == true) && (keyFilesExists == true));

            //Container löschen ist immer möglich, wenn der Container bereits existiert
            bDeleteContainer.Enabled = (myContainerInfo.Valid == true);

            //Gesamtes Container Menue schalten
            bContainer.Enabled = (bCreateContainer.Enabled || bSetDefault.Enabled || bDeleteContainer.Enabled);


            // This is an assignment, not a comparison. It sets bCert.Enabled and enters the block
            // only when certExists is true. When it is false, the sub-items keep their previous
            // state but cannot be reached through the disabled parent.
            if (bCert.Enabled = certExists)
            {
                // Inside this block certExists is true, so both items are simply enabled.
                bViewCertificate.Enabled = certExists;
                bRenewCertificate.Enabled = certExists;

                // certExists is always true inside this block, so only Valid decides here.
                bStoreImport.Enabled = ((certExists == true) && (myContainerInfo.Valid == true));
            }

            return;
        }


        /// <summary>
        /// Compares case-insensitively by upper-casing both sides, so "ab" matches "AB"; the GUID
        /// argument must not be null, since ToUpper is called on it.
        /// </summary>
        private Utility.ContainerInfo getContainerbyGUID(String GUID)
        {
            if (myContainer == null)
            {
                return null;
            }

            // Mach einen ein string, keine Rücksicht auf Gross und Kleinschreibung
            string upperGUID = GUID.ToUpper();

            foreach (Utility.ContainerInfo container in myContainer)
            {
                if (container != null && container.GuidAsString.ToUpper() == upperGUID)
                {
                    return container;
                }
            }

            return null;
        }

        /// <summary>
        /// Linear search over the array from LoadData; returns null when nothing is loaded or no
        /// non-null entry has the index.
        /// </summary>
        private Utility.ContainerInfo getContainerbyTSECIndex(int Index)
        {
            if (myContainer == null)
            {
                return null;
            }

            foreach (Utility.ContainerInfo container in myContainer)
            {
                // The first container with this TSECIndex wins, so indexes are expected to be
                // unique.
                if (container != null && container.TSECIndex == Index)
                {
                    return container;
                }
            }

            return null;
        }


        /// <summary>
        /// MultiSelect is false and full-row selection is on in the designer, so the count is
        /// normally 0 or 1.
        /// </summary>
        private Utility.ContainerInfo getSelected()
        {
            //kein Eintrag ausgewählt?
            if (dgvData.SelectedRows.Count != 1)
            {
                return null;
            }

            // This unboxes the TSECID cell, so TSECIndex must have been stored as an int; any
            // other boxed type throws InvalidCastException.
            Int32 Index = (int)dgvData.SelectedRows[0].Cells["TSECID"].Value;
            // Goes through the stored array, not the row cells, so the returned object carries
            // fields the grid does not show, such as SignatureKey and ExternalKey.
            return getContainerbyTSECIndex(Index);
        }


        /// <summary>
        /// Creates the container on the card for the selected row; the steps are PIN, activation,
        /// link file, then reload.
        /// </summary>
        private void anlegenToolStripMenuItem_Click(object sender, EventArgs e)
        {

            // The PIN is requested before anything else; if it is not entered, nothing is changed
            // on the card.
            if (!parent.PinEnterIfNeeded(false))
            {
                return;
            }

            // Receives activateContainer's result; a non-negative value such as 5 is then stored
            // as the container's byte Id, and values above 255 keep only their low eight bits.
            int ContainerIndex = -1;

            // This local hides the myContainer field for the rest of the method.
            Utility.ContainerInfo myContainer = getSelected();
            if (myContainer == null)
            {
                return;
            }

            // activateContainer returns a negative value on failure and otherwise the new
            // container number. The key size is narrowed to Int16 for the call.
            if ((ContainerIndex = Utility.CSP.activateContainer(myContainer.TSECIndex, myCard, (Int16)myContainer.KeySize, myContainer.SignatureKey)) < 0)
            {
                // No link file is created on this path and the card is left as the activation call
                // left it.
                MessageBox.Show("Creating container failed", "Creating container", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            //Aktuelle Containernummer soll gespeichert werden
            myContainer.Id = (byte)ContainerIndex;

            //Link File erstellen
            if (!Utility.CSP.createLinkFile(myCard, myContainer.FileIDLink, myContainer.AID, myContainer.FileIDCert))
            {
                // Activation has already succeeded when this is reached, and the list is not
                // reloaded on this path.
                MessageBox.Show("Creating container failed", "Creating container", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }


            MessageBox.Show("Creating container succeeded", "Creating container", MessageBoxButtons.OK, MessageBoxIcon.Information);

            // The list is rebuilt from the card only after both steps succeeded.
            parent.ReloadPlugin(NodeName);
            return;
        }

        /// <summary>
        /// The Cont.ID text is parsed with Convert.ToInt32, so a row showing "--" raises
        /// FormatException instead of reaching the error box; the menu item is enabled only for
        /// valid, non-default containers.
        /// </summary>
        private void alsDefaultMarkierenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!parent.PinEnterIfNeeded(false))
            {
                return;
            }

            // Eintrag ausgewählt?
            if ((dgvData.SelectedRows.Count == 1) && (Utility.CSP.setDefaultContainer(System.Convert.ToInt32(dgvData.SelectedRows[0].Cells["ID"].Value), this.myCard)))
            {
                // The reload rebuilds the rows, so the Default image moves to the new container.
                MessageBox.Show("Setting the default container succeeded", "Setting default container", MessageBoxButtons.OK, MessageBoxIcon.Information);
                parent.ReloadPlugin(NodeName);
                return;
            }
            else
            {
                // Shown both when no single row is selected and when the card call returns false,
                // because of the short-circuit && above.
                MessageBox.Show("An error occured while setting the default container", "Setting default container", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Removes the selected container by invalidating it on the card; the menu item is enabled
        /// only for valid containers.
        /// </summary>
        private void löschenToolStripMenuItem_Click(object sender, EventArgs e)
        {

            if (!parent.PinEnterIfNeeded(false))
            {
                return;
            }

            //kein Eintrag ausgewählt?
            if (dgvData.SelectedRows.Count != 1)
            {
                return;
            }


            // This parses the Cont.ID text as in setting the default, so the same "--"
            // precondition applies.
            if (!Utility.CSP.invalidateContainer(System.Convert.ToInt32(dgvData.SelectedRows[0].Cells["ID"].Value), this.myCard))
            {
                MessageBox.Show("Deleting container failed", "Deleting container", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            //Löschen erfolgreich
            MessageBox.Show("Deleting container succeeded", "Deleting container", MessageBoxButtons.OK, MessageBoxIcon.Information);

            // Reloading rebuilds the grid from the card, so the row's Valid image reflects the
            // change.
            parent.ReloadPlugin(NodeName);
            return;
        }


        /// <summary>
        /// Reads the certificate file from the card each time rather than using cached data.
        /// </summary>
        private void bViewCertificate_Click(object sender, EventArgs e)
        {
            Utility.ContainerInfo myContainer = getSelected();

            if (myContainer == null)
            {
                return;
            }

            // When no certificate could be loaded, no dialog is shown.
            X509Certificate2 MyCertificate = CertificateManager.LoadCert(myCard, myContainer.AIDAsString, myContainer.FileIDCertAsString);
            if (MyCertificate != null)
            {
                // The control's window handle is passed as the owner of the certificate dialog.
                X509Certificate2UI.DisplayCertificate(MyCertificate, this.Handle);
            }
        }

        /// <summary>
        /// Passes the German text language constant to the certificate manager and the container's
        /// application and file IDs as strings.
        /// </summary>
        private void bRenewCertificate_Click(object sender, EventArgs e)
        {
            Utility.ContainerInfo myContainer = getSelected();

            if (myContainer == null)
            {
                return;
            }

            //Zertifikat neu laden
            CertificateManager.Overwrite(global::libSmartCard.UI.Languages.kDeTextLanguage, myCard, myContainer.AIDAsString, myContainer.FileIDCertAsString);

            // No reload follows, so the grid keeps its earlier flags until the node is reloaded
            // elsewhere.
            return;
        }

        /// <summary>
        /// Copies the selected container's certificate into the user's private store, then reloads
        /// the node.
        /// </summary>
        private void bPrivateStore_Click(object sender, EventArgs e)
        {
            Utility.ContainerInfo myContainer = getSelected();

            if (myContainer == null)
            {
                return;
            }

            // The certificate is loaded from the card and handed on directly, together with the
            // container GUID and key usage.
            CertStore.AddCertToPrivateStore(CertificateManager.LoadCert(myCard, myContainer.AIDAsString, myContainer.FileIDCertAsString), myContainer.GuidAsString, myContainer.KeyUsage);

            // Reload happens whatever the store call did, since its result is not checked.
            parent.ReloadPlugin(NodeName);

            return;
        }

        private void bMachineStore_Click(object sender, EventArgs e)
        {

        }

        private void bImport_Click(object sender, EventArgs e)
        {
            Utility.ContainerInfo myContainer = getSelected();

            if (myContainer == null)
            {
                return;
            }

            KeyManager myKeyManager = new KeyManager(myCard, global::libSmartCard.UI.Languages.kDeTextLanguage);

            return;
        }

        private void standardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // This handler and mProfessional_Click must stay in step. The column keys are the
            // designer Name values, and an unknown name makes the indexer return null.
            mStandard.Checked = true;
            mProfessional.Checked = false;

            dgvData.Columns["Application"].Visible = mProfessional.Checked;
            dgvData.Columns["KeyID"].Visible = mProfessional.Checked;
            dgvData.Columns["AlgoID"].Visible = mProfessional.Checked;
            dgvData.Columns["TSECID"].Visible = mProfessional.Checked;
            dgvData.Columns["GUID"].Visible = mProfessional.Checked;
        }

        /// <summary>
        /// Mirrors standardToolStripMenuItem_Click with the flags swapped; ID, Usage, the image
        /// columns, Size, KeyType and CertFile stay visible in both views, and Cert and Key stay
        /// hidden. The check marks are set by hand here because the items do not check themselves
        /// on click.
        /// </summary>
        private void mProfessional_Click(object sender, EventArgs e)
        {
            mStandard.Checked = false;
            mProfessional.Checked = true;

            dgvData.Columns["Application"].Visible = mProfessional.Checked;
            dgvData.Columns["KeyID"].Visible = mProfessional.Checked;
            dgvData.Columns["AlgoID"].Visible = mProfessional.Checked;
            dgvData.Columns["TSECID"].Visible = mProfessional.Checked;
            dgvData.Columns["GUID"].Visible = mProfessional.Checked;
        }

        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            new Utility.serializedCardCMAPData(libPCSC.HelperClass.HexStringToByte("380039003400390030003100370031003500300030003000330031003000360039003600340030002D00300030003000300044004600300032002D003000300030003000430030003000300000000000030000010000380039003400390030003100370031003500300030003000330031003000360039003600340030002D00300030003000300044004600300032002D003000300030003000430035003000300000000000010000010000380039003400390030003100370031003500300030003000330031003000360039003600340030002D00300030003000300044004600300032002D00300030003000300043003200300030000000000001000000"));
            return;
        }


        /// <summary>
        /// Component Designer Variable
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Resources der Komponente freigeben
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components only holds the image list, which is created with the container.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucMapFileView));
            this.dgvData = new System.Windows.Forms.DataGridView();
            this.Certificate = new System.Windows.Forms.DataGridViewImageColumn();
            this.KeyFiles = new System.Windows.Forms.DataGridViewImageColumn();
            this.Valid = new System.Windows.Forms.DataGridViewImageColumn();
            this.Default = new System.Windows.Forms.DataGridViewImageColumn();
            this.ID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Usage = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Application = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.KeyID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AlgoID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.KeySizeSize = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Type = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CertFile = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.GUID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TSECID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Cert = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Key = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.bContainer = new System.Windows.Forms.ToolStripDropDownButton();
            this.bCreateContainer = new System.Windows.Forms.ToolStripMenuItem();
            this.bSetDefault = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.bDeleteContainer = new System.Windows.Forms.ToolStripMenuItem();
            this.bCert = new System.Windows.Forms.ToolStripDropDownButton();
            this.bViewCertificate = new System.Windows.Forms.ToolStripMenuItem();
            this.bStoreImport = new System.Windows.Forms.ToolStripMenuItem();
            this.bPrivateStore = new System.Windows.Forms.ToolStripMenuItem();
            this.bMachineStore = new System.Windows.Forms.ToolStripMenuItem();
            this.bRenewCertificate = new System.Windows.Forms.ToolStripMenuItem();
            this.bKeyPair = new System.Windows.Forms.ToolStripDropDownButton();
            this.bImport = new System.Windows.Forms.ToolStripMenuItem();
            this.bdeleteKeyPair = new System.Windows.Forms.ToolStripMenuItem();
            this.bInitMSCP = new System.Windows.Forms.ToolStripButton();
            this.bAnsicht = new System.Windows.Forms.ToolStripDropDownButton();
            this.mStandard = new System.Windows.Forms.ToolStripMenuItem();
            this.mProfessional = new System.Windows.Forms.ToolStripMenuItem();
            this.ofp12 = new System.Windows.Forms.OpenFileDialog();
            this.pHeader = new System.Windows.Forms.Panel();
            this.lHeader = new System.Windows.Forms.Label();
            this.ofCert = new System.Windows.Forms.OpenFileDialog();
            this.ilMain = new System.Windows.Forms.ImageList(this.components);
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            ((System.ComponentModel.ISupportInitialize)(this.dgvData)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.pHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgvData
            // 
            this.dgvData.AllowUserToAddRows = false;
            this.dgvData.AllowUserToDeleteRows = false;
            this.dgvData.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dgvData.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCells;
            this.dgvData.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvData.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgvData.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.dgvData.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dgvData.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvData.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Certificate,
            this.KeyFiles,
            this.Valid,
            this.Default,
            this.ID,
            this.Usage,
            this.Application,
            this.KeyID,
            this.AlgoID,
            this.KeySizeSize,
            this.Type,
            this.CertFile,
            this.GUID,
            this.TSECID,
            this.Cert,
            this.Key});
            this.dgvData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvData.Location = new System.Drawing.Point(0, 82);
            this.dgvData.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.dgvData.MultiSelect = false;
            this.dgvData.Name = "dgvData";
            this.dgvData.ReadOnly = true;
            this.dgvData.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dgvData.RowHeadersVisible = false;
            this.dgvData.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            this.dgvData.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvData.ShowEditingIcon = false;
            this.dgvData.Size = new System.Drawing.Size(988, 467);
            this.dgvData.TabIndex = 1;
            this.dgvData.RowPrePaint += new System.Windows.Forms.DataGridViewRowPrePaintEventHandler(this.dgvData_RowPrePaint);
            this.dgvData.SelectionChanged += new System.EventHandler(this.dgvData_SelectionChanged);
            // 
            // Certificate
            // 
            this.Certificate.HeaderText = "Cert";
            this.Certificate.Name = "Certificate";
            this.Certificate.ReadOnly = true;
            this.Certificate.Width = 35;
            // 
            // KeyFiles
            // 
            this.KeyFiles.HeaderText = "Key";
            this.KeyFiles.Name = "KeyFiles";
            this.KeyFiles.ReadOnly = true;
            this.KeyFiles.Width = 32;
            // 
            // Valid
            // 
            this.Valid.HeaderText = "Valid";
            this.Valid.Name = "Valid";
            this.Valid.ReadOnly = true;
            this.Valid.Width = 38;
            // 
            // Default
            // 
            this.Default.HeaderText = "Default";
            this.Default.Name = "Default";
            this.Default.ReadOnly = true;
            this.Default.Width = 51;
            // 
            // ID
            // 
            this.ID.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.ID.HeaderText = "Cont.ID";
            this.ID.Name = "ID";
            this.ID.ReadOnly = true;
            this.ID.Width = 72;
            // 
            // Usage
            // 
            this.Usage.FillWeight = 130F;
            this.Usage.HeaderText = "Usage";
            this.Usage.Name = "Usage";
            this.Usage.ReadOnly = true;
            this.Usage.Width = 64;
            // 
            // Application
            // 
            this.Application.FillWeight = 130F;
            this.Application.HeaderText = "Application";
            this.Application.Name = "Application";
            this.Application.ReadOnly = true;
            this.Application.Width = 93;
            // 
            // KeyID
            // 
            this.KeyID.HeaderText = "KeyID";
            this.KeyID.Name = "KeyID";
            this.KeyID.ReadOnly = true;
            this.KeyID.Width = 62;
            // 
            // AlgoID
            // 
            this.AlgoID.HeaderText = "AlgoID";
            this.AlgoID.Name = "AlgoID";
            this.AlgoID.ReadOnly = true;
            this.AlgoID.Width = 68;
            // 
            // KeySizeSize
            // 
            this.KeySizeSize.HeaderText = "Size";
            this.KeySizeSize.Name = "KeySizeSize";
            this.KeySizeSize.ReadOnly = true;
            this.KeySizeSize.Width = 52;
            // 
            // Type
            // 
            this.Type.HeaderText = "KeyType";
            this.Type.Name = "Type";
            this.Type.ReadOnly = true;
            this.Type.Width = 75;
            // 
            // CertFile
            // 
            this.CertFile.HeaderText = "CertFile";
            this.CertFile.Name = "CertFile";
            this.CertFile.ReadOnly = true;
            this.CertFile.Width = 72;
            // 
            // GUID
            // 
            this.GUID.FillWeight = 130F;
            this.GUID.HeaderText = "GUID";
            this.GUID.Name = "GUID";
            this.GUID.ReadOnly = true;
            this.GUID.Width = 59;
            // 
            // TSECID
            // 
            this.TSECID.HeaderText = "TSECID";
            this.TSECID.Name = "TSECID";
            this.TSECID.ReadOnly = true;
            this.TSECID.Width = 69;
            // 
            // Cert
            // 
            this.Cert.HeaderText = "Cert";
            this.Cert.Name = "Cert";
            this.Cert.ReadOnly = true;
            this.Cert.Visible = false;
            this.Cert.Width = 32;
            // 
            // Key
            // 
            this.Key.HeaderText = "Key";
            this.Key.Name = "Key";
            this.Key.ReadOnly = true;
            this.Key.Visible = false;
            this.Key.Width = 31;
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bContainer,
            this.bCert,
            this.bKeyPair,
            this.bInitMSCP,
            this.bAnsicht,
            this.toolStripButton1});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip1.Size = new System.Drawing.Size(988, 54);
            this.toolStrip1.TabIndex = 7;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // bContainer
            // 
            this.bContainer.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bCreateContainer,
            this.bSetDefault,
            this.toolStripMenuItem2,
            this.bDeleteContainer});
            this.bContainer.Image = ((System.Drawing.Image)(resources.GetObject("bContainer.Image")));
            this.bContainer.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bContainer.Name = "bContainer";
            this.bContainer.Size = new System.Drawing.Size(72, 51);
            this.bContainer.Text = "Container";
            this.bContainer.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            // 
            // bCreateContainer
            // 
            this.bCreateContainer.Name = "bCreateContainer";
            this.bCreateContainer.Size = new System.Drawing.Size(187, 22);
            this.bCreateContainer.Text = "Anlegen";
            this.bCreateContainer.Click += new System.EventHandler(this.anlegenToolStripMenuItem_Click);
            // 
            // bSetDefault
            // 
            this.bSetDefault.Name = "bSetDefault";
            this.bSetDefault.Size = new System.Drawing.Size(187, 22);
            this.bSetDefault.Text = "Als Default markieren";
            this.bSetDefault.Click += new System.EventHandler(this.alsDefaultMarkierenToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(184, 6);
            // 
            // bDeleteContainer
            // 
            this.bDeleteContainer.Name = "bDeleteContainer";
            this.bDeleteContainer.Size = new System.Drawing.Size(187, 22);
            this.bDeleteContainer.Text = "Löschen";
            this.bDeleteContainer.Click += new System.EventHandler(this.löschenToolStripMenuItem_Click);
            // 
            // bCert
            // 
            this.bCert.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bViewCertificate,
            this.bStoreImport,
            this.bRenewCertificate});
            this.bCert.Image = ((System.Drawing.Image)(resources.GetObject("bCert.Image")));
            this.bCert.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bCert.Name = "bCert";
            this.bCert.Size = new System.Drawing.Size(67, 51);
            this.bCert.Text = "Zertifikat";
            this.bCert.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            // 
            // bViewCertificate
            // 
            this.bViewCertificate.Name = "bViewCertificate";
            this.bViewCertificate.Size = new System.Drawing.Size(211, 22);
            this.bViewCertificate.Text = "Anzeigen";
            this.bViewCertificate.Click += new System.EventHandler(this.bViewCertificate_Click);
            // 
            // bStoreImport
            // 
            this.bStoreImport.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bPrivateStore,
            this.bMachineStore});
            this.bStoreImport.Name = "bStoreImport";
            this.bStoreImport.Size = new System.Drawing.Size(211, 22);
            this.bStoreImport.Text = "Lokaler Zertifikatsspeicher";
            // 
            // bPrivateStore
            // 
            this.bPrivateStore.Name = "bPrivateStore";
            this.bPrivateStore.Size = new System.Drawing.Size(176, 22);
            this.bPrivateStore.Text = "Privater Speicher";
            this.bPrivateStore.Click += new System.EventHandler(this.bPrivateStore_Click);
            // 
            // bMachineStore
            // 
            this.bMachineStore.Name = "bMachineStore";
            this.bMachineStore.Size = new System.Drawing.Size(176, 22);
            this.bMachineStore.Text = "Maschinenspeicher";
            this.bMachineStore.Click += new System.EventHandler(this.bMachineStore_Click);
            // 
            // bRenewCertificate
            // 
            this.bRenewCertificate.Name = "bRenewCertificate";
            this.bRenewCertificate.Size = new System.Drawing.Size(211, 22);
            this.bRenewCertificate.Text = "Erneuern";
            this.bRenewCertificate.Click += new System.EventHandler(this.bRenewCertificate_Click);
            // 
            // bKeyPair
            // 
            this.bKeyPair.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bImport,
            this.bdeleteKeyPair});
            this.bKeyPair.Image = ((System.Drawing.Image)(resources.GetObject("bKeyPair.Image")));
            this.bKeyPair.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bKeyPair.Name = "bKeyPair";
            this.bKeyPair.Size = new System.Drawing.Size(91, 51);
            this.bKeyPair.Text = "Schlüsselpaar";
            this.bKeyPair.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.bKeyPair.Visible = false;
            // 
            // bImport
            // 
            this.bImport.Name = "bImport";
            this.bImport.Size = new System.Drawing.Size(136, 22);
            this.bImport.Text = "Importieren";
            this.bImport.Click += new System.EventHandler(this.bImport_Click);
            // 
            // bdeleteKeyPair
            // 
            this.bdeleteKeyPair.Name = "bdeleteKeyPair";
            this.bdeleteKeyPair.Size = new System.Drawing.Size(136, 22);
            this.bdeleteKeyPair.Text = "Löschen";
            // 
            // bInitMSCP
            // 
            this.bInitMSCP.Image = ((System.Drawing.Image)(resources.GetObject("bInitMSCP.Image")));
            this.bInitMSCP.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bInitMSCP.Name = "bInitMSCP";
            this.bInitMSCP.Size = new System.Drawing.Size(49, 51);
            this.bInitMSCP.Text = "Update";
            this.bInitMSCP.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.bInitMSCP.ToolTipText = "Scannt die Karte nach neuen Zertifikaten";
            this.bInitMSCP.Visible = false;
            // 
            // bAnsicht
            // 
            this.bAnsicht.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mStandard,
            this.mProfessional});
            this.bAnsicht.Image = ((System.Drawing.Image)(resources.GetObject("bAnsicht.Image")));
            this.bAnsicht.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bAnsicht.Name = "bAnsicht";
            this.bAnsicht.Size = new System.Drawing.Size(60, 51);
            this.bAnsicht.Text = "Ansicht";
            this.bAnsicht.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            // 
            // mStandard
            // 
            this.mStandard.Checked = true;
            this.mStandard.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mStandard.Name = "mStandard";
            this.mStandard.Size = new System.Drawing.Size(121, 22);
            this.mStandard.Text = "Standard";
            this.mStandard.Click += new System.EventHandler(this.standardToolStripMenuItem_Click);
            // 
            // mProfessional
            // 
            this.mProfessional.Name = "mProfessional";
            this.mProfessional.Size = new System.Drawing.Size(121, 22);
            this.mProfessional.Text = "Erweitert";
            this.mProfessional.Click += new System.EventHandler(this.mProfessional_Click);
            // 
            // ofp12
            // 
            this.ofp12.Filter = "PKCS#12|*.p12||*.*";
            this.ofp12.InitialDirectory = "E:\\Mein Repository\\Wichtig\\Zertifikate";
            this.ofp12.Title = "PKCS#12 Datei auswählen";
            // 
            // pHeader
            // 
            this.pHeader.BackColor = System.Drawing.SystemColors.ControlDark;
            this.pHeader.Controls.Add(this.lHeader);
            this.pHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pHeader.Location = new System.Drawing.Point(0, 54);
            this.pHeader.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.pHeader.Name = "pHeader";
            this.pHeader.Size = new System.Drawing.Size(988, 28);
            this.pHeader.TabIndex = 8;
            // 
            // lHeader
            // 
            this.lHeader.AutoSize = true;
            this.lHeader.BackColor = System.Drawing.Color.Transparent;
            this.lHeader.ForeColor = System.Drawing.Color.White;
            this.lHeader.Location = new System.Drawing.Point(6, 7);
            this.lHeader.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lHeader.Name = "lHeader";
            this.lHeader.Size = new System.Drawing.Size(107, 15);
            this.lHeader.TabIndex = 0;
            this.lHeader.Text = "Map-File Übersicht";
            // 
            // ofCert
            // 
            this.ofCert.Filter = "Zertifikate|*.crt|Alle Dateien|*.*";
            this.ofCert.Title = "Wählen Sie ein Zertifikat aus";
            // 
            // ilMain
            // 
            this.ilMain.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.ilMain.Images.AddRange(new System.Drawing.Image[] { new System.Drawing.Bitmap(16, 16), new System.Drawing.Bitmap(16, 16) });
            this.ilMain.TransparentColor = System.Drawing.Color.Transparent;
            this.ilMain.Images.SetKeyName(0, "empty.png");
            this.ilMain.Images.SetKeyName(1, "Yes v3.png");
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton1.Image")));
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(36, 51);
            this.toolStripButton1.Text = "toolStripButton1";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // ucMapFileView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dgvData);
            this.Controls.Add(this.pHeader);
            this.Controls.Add(this.toolStrip1);
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.Name = "ucMapFileView";
            this.Size = new System.Drawing.Size(988, 549);
            ((System.ComponentModel.ISupportInitialize)(this.dgvData)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.pHeader.ResumeLayout(false);
            this.pHeader.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        # endregion

        /// <summary>
        /// Handlers look columns up by their Name values declared below, not by HeaderText, and the
        /// grid is read-only with one selected row at most.
        /// </summary>
        private DataGridView dgvData;
        private ToolStrip toolStrip1;
        private OpenFileDialog ofp12;
        private ToolStripDropDownButton bCert;
        private ToolStripMenuItem bViewCertificate;
        private ToolStripMenuItem bRenewCertificate;
        private Panel pHeader;
        private Label lHeader;
        private OpenFileDialog ofCert;
        /// <summary>
        /// Holds two blank 16x16 bitmaps created in InitializeComponent; YesOrNo picks between them
        /// by index.
        /// </summary>
        private ImageList ilMain;
        private ToolStripDropDownButton bContainer;
        private ToolStripMenuItem bCreateContainer;
        private ToolStripMenuItem bSetDefault;
        private ToolStripMenuItem bDeleteContainer;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem bStoreImport;
        private ToolStripMenuItem bPrivateStore;
        private ToolStripMenuItem bMachineStore;
        private ToolStripDropDownButton bKeyPair;
        private ToolStripMenuItem bImport;
        private ToolStripMenuItem bdeleteKeyPair;
        private ToolStripButton bInitMSCP;
        private ToolStripDropDownButton bAnsicht;
        private ToolStripMenuItem mStandard;
        private ToolStripMenuItem mProfessional;
        private DataGridViewImageColumn Certificate;
        private DataGridViewImageColumn KeyFiles;
        private DataGridViewImageColumn Valid;
        private DataGridViewImageColumn Default;
        /// <summary>
        /// Holds the Cont.ID text that the set-default and delete handlers convert back to an
        /// integer.
        /// </summary>
        private DataGridViewTextBoxColumn ID;
        private DataGridViewTextBoxColumn Usage;
        private DataGridViewTextBoxColumn Application;
        private DataGridViewTextBoxColumn KeyID;
        private DataGridViewTextBoxColumn AlgoID;
        private DataGridViewTextBoxColumn KeySizeSize;
        private DataGridViewTextBoxColumn Type;
        private DataGridViewTextBoxColumn CertFile;
        private DataGridViewTextBoxColumn GUID;
        /// <summary>
        /// Holds the boxed int that getSelected unboxes to find the row's container, so its value
        /// type must stay int.
        /// </summary>
        private DataGridViewTextBoxColumn TSECID;
        /// <summary>
        /// Hidden; stores certExists as a bool for dgvData_SelectionChanged.
        /// </summary>
        private DataGridViewCheckBoxColumn Cert;
        /// <summary>
        /// Hidden; stores keyFilesExists as a bool for dgvData_SelectionChanged.
        /// </summary>
        private DataGridViewCheckBoxColumn Key;
        private ToolStripButton toolStripButton1;
    }
}
