/*
 * Lists every ready drive in a grid with an icon and a description, and marks volumes that pass a
 * V1 or V3 check. The constructor builds the controls and adds the detected platform to the title.
 * It then runs check once, and the rescan button reruns it. check clears the grid, walks
 * DriveInfo.GetDrives and picks a row by platform and drive type. The string keys check passes to
 * ilStatus.Images must match the key names InitializeComponent gives the six image slots.
 */
namespace libSmartCard.UI
{
    using System;
    using System.Windows.Forms;
    using System.Drawing;
    using System.ComponentModel;
    using System.IO;
    using libPCSC;

    /// <summary>
    /// shows all drives and marks the ones which are microSD smartcard volumes
    /// </summary>
    public class frmSDViewer : System.Windows.Forms.Form
    {
        /// <summary>
        /// Owns ilStatus, which is created with it, so Dispose releases the image list through this
        /// container.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.ToolStrip toolStrip1;

        /// <summary>
        /// Rescan button; its click reruns check.
        /// </summary>
        private System.Windows.Forms.ToolStripButton toolStripButton1;

        private System.Windows.Forms.ToolStripButton toolStripButton2;

        /// <summary>
        /// Three read-only columns (icon, drive name, description), refilled on every check.
        /// </summary>
        private System.Windows.Forms.DataGridView dgvDrives;

        /// <summary>
        /// Images are looked up by the keys "sdok", "cdrom", "harddrive", "floppy", "removable" and
        /// "network".
        /// </summary>
        private System.Windows.Forms.ImageList ilStatus;

        private System.Windows.Forms.DataGridViewImageColumn StatusIcon;

        private System.Windows.Forms.DataGridViewTextBoxColumn Drive;

        private System.Windows.Forms.DataGridViewTextBoxColumn Status;

        #region Konstruktor
        /// <summary>
        /// Initializes a new instance of the frmSDViewer class.
        /// </summary>
        public frmSDViewer()
        {
            // Must run first, since check writes into dgvDrives and reads ilStatus, both null
            // until this call.
            InitializeComponent();
            // On a Mac the title becomes "Kartenstatus | Currently running on MacOS".
            Text = Text + " | Currently running on " + RunningPlatform().ToString();

            // Fills the grid before the form is first shown.
            check();
        }
        #endregion

        #region Events
        /// <summary>
        /// Beenden
        /// </summary>
        /// <param name="sender">wird nicht verwendet</param>
        /// <param name="e">wird nicht verwendet</param>
        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Neu prüfen
        /// </summary>
        /// <param name="sender">wird nicht verwendet</param>
        /// <param name="e">wird nicht verwendet</param>
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            // check clears the grid itself, so a rescan replaces the rows instead of adding
            // duplicates.
            check();
        }
        #endregion

        #region private func
        /// <summary>
        /// check a volume is a QUANEVIO1 SD Volume, return true / false
        /// </summary>
        /// <param name="d">DriveInfo of the volume to check</param>
        private bool checkDriveV1(DriveInfo? d)
        {
            // A null drive counts as no V1 volume.
            if (d == null) return false;

            // Both marker files must be in the volume root; one alone does not mark a V1 volume.
            // Path.Combine adds the separator that a mount point such as "/Volumes/CARD" lacks.
            return File.Exists(Path.Combine(d.Name, "_quanevio00.dat")) && File.Exists(Path.Combine(d.Name, "_quanevio01.dat"));

        }

        /// <summary>
        /// check a volume is a QUANEVIO3 SD Volume, return true / false
        /// </summary>
        /// <param name="d">DriveInfo of the volume to check</param>
        private bool checkDriveV3(DriveInfo d)
        {
            // Called only after checkDriveV1 has returned false, and getEcho's result is returned
            // unchanged; it gets the drive's root name.
            return pcscWrapper.pcscWrapperuSDv3.getEcho(d.Name);
        }

        /// <summary>
        /// Rebuilds the grid on the calling thread, one row per ready drive. Each drive probe runs
        /// inline, so a slow drive delays the whole refresh.
        /// </summary>
        private void check()
        {

            // Without this, each rescan would stack new rows below the old ones.
            dgvDrives.Rows.Clear(); // zuerst alles löschen

            // A snapshot taken at call time; drives mounted later appear only after the next
            // rescan.
            DriveInfo[] allDrives = DriveInfo.GetDrives();

            // Drives that are not ready, such as an empty card slot, are skipped and get no row at
            // all.
            foreach (DriveInfo d in allDrives)
            {
                // nur aktive d durchsuchen:
                if (d.IsReady)
                {
                    // Evaluated again for each ready drive. The macOS branch differs only in also
                    // probing Fixed drives.
                    if (RunningPlatform() == Platform.MacOS)
                    {
                        // sonderwegung. QUANEVIO wird von macOS als Laufwerk im mittel DriveType.Fixed eingehangen
                        switch (d.DriveType)
                        {
                            case DriveType.CDRom:
                                dgvDrives.Rows.Add(ilStatus.Images["cdrom"], d.Name, "CD-Rom");
                                break;
                            case DriveType.Fixed:
                                // V1 marker files are tested first and the V3 probe runs only if
                                // they are absent. A fixed drive that passes neither is shown as a
                                // hard disk.
                                if (checkDriveV1(d))
                                    dgvDrives.Rows.Add(ilStatus.Images["sdok"], d.Name, "Pritazo MicroSD Drive (V1)");
                                else if (checkDriveV3(d))
                                    dgvDrives.Rows.Add(ilStatus.Images["sdok"], d.Name, "Pritazo MicroSD Drive (V3)");
                                else
                                    dgvDrives.Rows.Add(ilStatus.Images["harddrive"], d.Name, "Harddisk");
                                break;
                            case DriveType.Network:
                                dgvDrives.Rows.Add(ilStatus.Images["network"], d.Name, "Network Drive");
                                break;
                            // Same V1-then-V3 order as for fixed drives, falling back to the plain
                            // removable row.
                            case DriveType.Removable:
                                if (checkDriveV1(d))
                                    dgvDrives.Rows.Add(ilStatus.Images["sdok"], d.Name, "Pritazo MicroSD Drive (V1)");
                                else if (checkDriveV3(d))
                                    dgvDrives.Rows.Add(ilStatus.Images["sdok"], d.Name, "Pritazo MicroSD Drive (V3)");
                                else
                                    dgvDrives.Rows.Add(ilStatus.Images["removable"], d.Name, "Removable Drive");
                                break;
                            // Any other type, e.g. DriveType.Ram, is shown as "Incompatible: Ram"
                            // with the floppy icon.
                            default:
                                dgvDrives.Rows.Add(ilStatus.Images["floppy"], d.Name, "Incompatible: " + d.DriveType.ToString());
                                break;
                        }

                    }
                    else
                    { // alles ausser Macos macht die Zuordnung so:
                        // Also taken for Linux and Unknown, not just Windows.
                        switch (d.DriveType)
                        {
                            case DriveType.CDRom:
                                dgvDrives.Rows.Add(ilStatus.Images["cdrom"], d.Name, "CD-Rom");
                                break;
                            // Outside macOS, fixed drives are never probed, so a card mounted as
                            // Fixed appears as a plain hard disk.
                            case DriveType.Fixed:
                                dgvDrives.Rows.Add(ilStatus.Images["harddrive"], d.Name, "Harddisk");
                                break;
                            case DriveType.Network:
                                dgvDrives.Rows.Add(ilStatus.Images["network"], d.Name, "Network Drive");
                                break;
                            case DriveType.Removable:
                                if (checkDriveV1(d))
                                    dgvDrives.Rows.Add(ilStatus.Images["sdok"], d.Name, "Pritazo MicroSD Drive (V1)");
                                else if (checkDriveV3(d))
                                    dgvDrives.Rows.Add(ilStatus.Images["sdok"], d.Name, "Pritazo MicroSD Drive (V3)");
                                else
                                    dgvDrives.Rows.Add(ilStatus.Images["removable"], d.Name, "Removable Drive");
                                break;
                            default:
                                dgvDrives.Rows.Add(ilStatus.Images["floppy"], d.Name, "Incompatible: " + d.DriveType.ToString());
                                break;
                        }
                    }
                }
            }
            dgvDrives.AutoResizeColumns(); // alle Spaltenbreiten auf max einstellen
        }

        /// <summary>
        /// return enumeration with type of OS
        /// </summary>
        public static Platform RunningPlatform()
        {
            // Maps the runtime's PlatformID to the local enum. Unix is refined by looking for the
            // four macOS root folders.
            switch (Environment.OSVersion.Platform)
            {
                case PlatformID.Unix:
                    // Well, there are chances MacOSX is reported as Unix
                    // instead of MacOSX. Instead of platform check, we'll do a feature
                    // checks (Mac specific root folders)
                    if (Directory.Exists("/Applications")
                        & Directory.Exists("/System")
                        & Directory.Exists("/Users")
                        & Directory.Exists("/Volumes"))
                        return Platform.MacOS;
                    else
                        return Platform.Linux;
                // Reported directly as macOS, with no folder check.
                case PlatformID.MacOSX:
                    return Platform.MacOS;
                // Only Win32NT maps to Windows; Win32S, Win32Windows and WinCE fall to Unknown.
                case PlatformID.Win32NT:
                    return Platform.Windows;
                // Unknown makes check use the non-macOS branch.
                default:
                    return Platform.Unknown;
            }
        }

        #endregion

        #region Disposing
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">determines wether the Object is Disposed normally or in case of a crash</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes components, and with it ilStatus, only on an explicit Dispose, not from the
            // finalizer path.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the toolbar, grid and image list and loads button images, the image stream and
        /// the icon from the form's resources. The Suspend and BeginInit calls are paired with the
        /// Resume and EndInit calls at the end.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSDViewer));
            toolStrip1 = new System.Windows.Forms.ToolStrip();
            toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            dgvDrives = new System.Windows.Forms.DataGridView();
            StatusIcon = new System.Windows.Forms.DataGridViewImageColumn();
            Drive = new System.Windows.Forms.DataGridViewTextBoxColumn();
            Status = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ilStatus = new System.Windows.Forms.ImageList(components);
            toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dgvDrives).BeginInit();
            SuspendLayout();
            // 
            // toolStrip1
            // 
            toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { toolStripButton1, toolStripButton2 });
            toolStrip1.Location = new System.Drawing.Point(0, 0);
            toolStrip1.Name = "toolStrip1";
            toolStrip1.Size = new System.Drawing.Size(386, 54);
            toolStrip1.TabIndex = 0;
            toolStrip1.Text = "toolStrip1";
            // 
            // toolStripButton1
            // 
            toolStripButton1.Image = (System.Drawing.Image)resources.GetObject("toolStripButton1.Image");
            toolStripButton1.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            toolStripButton1.Name = "toolStripButton1";
            toolStripButton1.Size = new System.Drawing.Size(83, 51);
            toolStripButton1.Text = "Erneut prüfen";
            toolStripButton1.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            toolStripButton1.Click += new EventHandler(toolStripButton1_Click);
            // 
            // toolStripButton2
            // 
            toolStripButton2.Image = (System.Drawing.Image)resources.GetObject("toolStripButton2.Image");
            toolStripButton2.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            toolStripButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            toolStripButton2.Name = "toolStripButton2";
            toolStripButton2.Size = new System.Drawing.Size(57, 51);
            toolStripButton2.Text = "Beenden";
            toolStripButton2.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            toolStripButton2.Click += new EventHandler(toolStripButton2_Click);
            // 
            // dgvDrives
            // 
            dgvDrives.AllowUserToAddRows = false;
            dgvDrives.AllowUserToDeleteRows = false;
            dgvDrives.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            dgvDrives.BackgroundColor = System.Drawing.Color.White;
            dgvDrives.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgvDrives.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { StatusIcon, Drive, Status });
            dgvDrives.Dock = System.Windows.Forms.DockStyle.Fill;
            dgvDrives.Location = new System.Drawing.Point(0, 54);
            dgvDrives.Name = "dgvDrives";
            dgvDrives.ReadOnly = true;
            dgvDrives.RowHeadersVisible = false;
            dgvDrives.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dgvDrives.RowTemplate.Height = 40;
            dgvDrives.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            dgvDrives.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            dgvDrives.ShowEditingIcon = false;
            dgvDrives.Size = new System.Drawing.Size(386, 286);
            dgvDrives.TabIndex = 1;
            // 
            // StatusIcon
            // 
            StatusIcon.FillWeight = 15F;
            StatusIcon.HeaderText = "";
            StatusIcon.Name = "StatusIcon";
            StatusIcon.ReadOnly = true;
            StatusIcon.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            StatusIcon.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // Drive
            // 
            Drive.FillWeight = 15F;
            Drive.HeaderText = "Drive";
            Drive.Name = "Drive";
            Drive.ReadOnly = true;
            // 
            // Status
            // 
            Status.HeaderText = "Status";
            Status.Name = "Status";
            Status.ReadOnly = true;
            // 
            // ilStatus
            // 
            ilStatus.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("ilStatus.ImageStream");
            // The status art is missing: six blank placeholders under the keys below.
            if (ilStatus.Images.Count == 0) for (int i = 0; i < 6; i++) ilStatus.Images.Add(new System.Drawing.Bitmap(16, 16));
            ilStatus.TransparentColor = System.Drawing.Color.Transparent;
            ilStatus.Images.SetKeyName(0, "sdok");
            ilStatus.Images.SetKeyName(1, "cdrom");
            ilStatus.Images.SetKeyName(2, "harddrive");
            ilStatus.Images.SetKeyName(3, "floppy");
            ilStatus.Images.SetKeyName(4, "removable");
            ilStatus.Images.SetKeyName(5, "network");
            // 
            // frmSDViewer
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(386, 340);
            ControlBox = false;
            Controls.Add(dgvDrives);
            Controls.Add(toolStrip1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmSDViewer";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Kartenstatus";
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)dgvDrives).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// RunningPlatform returns Windows, Linux, MacOS or Unknown.
        /// </summary>
        public enum Platform
        {
            Windows,
            Linux,
            /// <summary>
            /// Selects the branch in check that also probes fixed drives.
            /// </summary>
            MacOS,
            /// <summary>
            /// Returned for any PlatformID other than Unix, MacOSX and Win32NT.
            /// </summary>
            Unknown
        }
        #endregion
    }
}
