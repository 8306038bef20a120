/*
 * Lists drives that can be matched to a USB vendor and product ID and writes the chosen pair into
 * the ifd_tsecscv3.bundle Info.plist. check() clears the grid and, for each drive from
 * DriveInfo.GetDrives, asks getVIDandPID for the IDs, which it finds by searching profiler XML for
 * the volume label. Each listed row keeps the returned array in its Tag. A double-click on a row,
 * or the Save button using the row last recorded by RowEnter, runs the same handler, which edits
 * the plist's ifdVendorID and ifdProductID values and colours the row green or red. check()
 * removes the CellDoubleClick handler before adding it again, so the handler is attached at most
 * once.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using static libSmartCard.UI.UIlanguage;

namespace libSmartCard.UI;

public class frmMacIfdInstaller : Form
{
    /// <summary>
    /// Result of RunningPlatform; Unknown covers every PlatformID other than Unix, MacOSX and
    /// Win32NT.
    /// </summary>
    public enum Platform
    {
        Windows,
        Linux,
        MacOS,
        Unknown
    }

    private IContainer components;
    private ToolStrip toolStrip1;
    private ToolStripButton toolStripButton1;
    private ToolStripButton toolStripButton2;
    private DataGridView dgvDrives;
    private ImageList ilStatus;
    private DataGridViewTextBoxColumn StatusIcon;
    private DataGridViewTextBoxColumn Drive;
    private ToolStripButton toolStripButton3;

    /// <summary>
    /// Column and row of the last row entered, set by dgvDrives_RowEnter; -1 means none, and the
    /// Save button then does nothing.
    /// </summary>
    private int col = -1;
    private int row = -1;

    public frmMacIfdInstaller()
    {
        InitializeComponent();
        // Only macOS and Windows change the scaling; Linux and Unknown keep the designer values.
        switch (RunningPlatform())
        {
            case Platform.MacOS:
                AutoScaleDimensions = new SizeF(4f, 11f);
                AutoScaleMode = AutoScaleMode.Font;
                ResumeLayout();
                break;
            case Platform.Windows:
                SuspendLayout();
                AutoScaleDimensions = new SizeF(6f, 13f);
                AutoScaleMode = AutoScaleMode.Font;
                ResumeLayout();
                break;
        }

        // The detected platform is appended to the designer title, e.g. " | MacOS".
        Text = Text + " | " + RunningPlatform();
        toolStripButton1.Text = get("uiMacIfdts1");
        toolStripButton2.Text = get("uiMacIfdts2");
        toolStripButton3.Text = get("uiMacIfdts3");
        dgvDrives.Columns[0].HeaderText = get("uiMacIfddgvDrive");
        dgvDrives.Columns[1].HeaderText = get("uiMacIfddgvComment");
        // The grid is filled before the form is shown, and check also decides whether
        // double-clicks and Save are live.
        check();
    }

    private void toolStripButton2_Click(object sender, EventArgs e)
    {
        Close();
    }

    private void toolStripButton1_Click(object sender, EventArgs e)
    {
        check();
    }

    /// <summary>
    /// Returns {vendor_id, product_id, display name}, all empty when nothing matches. The display
    /// name is the label followed by the drive name in brackets, e.g. label DATA on /Volumes/DATA
    /// gives "DATA (/Volumes/DATA)"; with an empty label it is just the drive name. Callers treat
    /// an empty vendor_id as no match.
    /// </summary>
    private string[] getVIDandPID(DriveInfo d)
    {
        var VIDandPID = new string[3] { "", "", "" };
        if (RunningPlatform() == Platform.MacOS)
        {
            // system_profiler prints the USB device tree as plist XML, which is loaded straight
            // from its standard output.
            var startInfo = new ProcessStartInfo("system_profiler", " SPUSBDataType -xml");
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            var process = Process.Start(startInfo);
            var xmlDocument = new XmlDocument();
            xmlDocument.Load(process.StandardOutput);
            // When nothing matches, this returns null, and the first dereference below throws
            // inside the try. The label goes in as concat() of quoted parts, so a quote in it stays
            // text.
            var xmlNode = xmlDocument.SelectSingleNode("//*[text()[contains(.,concat('" + d.VolumeLabel.Replace("'", "',\"'\",'") + "',''))]]");
            try
            {
                // Five ParentNode steps climb from the element holding the label to the dictionary
                // that also holds the device's product_id and vendor_id keys; each value is the
                // element right after its key.
                VIDandPID[1] = xmlNode.ParentNode.ParentNode.ParentNode.ParentNode.ParentNode
                    .SelectSingleNode("./key[text()[contains(.,'product_id')]]").NextSibling.InnerText;
                VIDandPID[0] = xmlNode.ParentNode.ParentNode.ParentNode.ParentNode.ParentNode
                    .SelectSingleNode("./key[text()[contains(.,'vendor_id')]]").NextSibling.InnerText;
                VIDandPID[2] = d.VolumeLabel == "" ? d.Name : d.VolumeLabel + " (" + d.Name + ")";
            }
            catch (Exception)
            {
                // If product_id was found but vendor_id was not, the array comes back with [1] set
                // and [0] empty, and check skips the drive because it tests only [0].
                return VIDandPID;
            }

            xmlDocument = null;
        }
        else
        {
            var xmlDocument = new XmlDocument();
            if (File.Exists("C:\\temp\\usb.xml")) xmlDocument.Load("C:\\temp\\usb.xml");
            // Off macOS, a fixed XML file and the fixed text 'SD_QUANEVIO' stand in for the profiler
            // output and the volume label; without the file no drive is listed.
            var xmlNode = xmlDocument.SelectSingleNode("//*[text()[contains(.,'SD_QUANEVIO')]]");
            try
            {
                VIDandPID[1] = xmlNode.ParentNode.ParentNode.ParentNode.ParentNode.ParentNode
                    .SelectSingleNode("./key[text()[contains(.,'product_id')]]").NextSibling.InnerText;
                VIDandPID[0] = xmlNode.ParentNode.ParentNode.ParentNode.ParentNode.ParentNode
                    .SelectSingleNode("./key[text()[contains(.,'vendor_id')]]").NextSibling.InnerText;
                VIDandPID[2] = d.VolumeLabel == "" ? d.Name : d.VolumeLabel + " (" + d.Name + ")";
            }
            catch (Exception)
            {
                return VIDandPID;
            }

            xmlDocument = null;
        }

        return VIDandPID;
    }

    /// <summary>
    /// Rebuilds the grid from scratch. On macOS without the driver bundle it shows one message row
    /// and disables the grid and Save; otherwise it lists each drive for which getVIDandPID returns
    /// a vendor_id.
    /// </summary>
    private void check()
    {
        dgvDrives.Rows.Clear();
        // The rows are listed anew, so the row entered before no longer counts for Save.
        row = -1;
        if (RunningPlatform() == Platform.MacOS &&
            !Directory.Exists("/usr/local/libexec/SmartCardServices/drivers/ifd_tsecscv3.bundle"))
        {
            // With the handler detached and the grid disabled, the message row cannot start a
            // write.
            dgvDrives.CellDoubleClick -= dgvDrives_CellDoubleClick;
            dgvDrives.Rows.Insert(0, "", get("uiMacIfdNoIFD"));
            dgvDrives.Rows[0].Cells[1].ToolTipText = get("uiMacIfdNoIFD");
            dgvDrives.Enabled = false;
            toolStripButton3.Enabled = false;
        }
        else
        {
            // The grid takes double-clicks again, e.g. once the bundle has been installed.
            dgvDrives.Enabled = true;
            // Removing before adding keeps the handler attached exactly once whether or not it was
            // attached before, since removing a handler that is not attached does nothing.
            dgvDrives.CellDoubleClick -= dgvDrives_CellDoubleClick;
            dgvDrives.CellDoubleClick += dgvDrives_CellDoubleClick;
            var drives = DriveInfo.GetDrives();
            foreach (var driveInfo in drives)
            {
                if (RunningPlatform() == Platform.MacOS)
                {
                    // Called once per drive, so system_profiler runs once for each mounted drive.
                    var VIDandPID = getVIDandPID(driveInfo);
                    if (VIDandPID[0] != "")
                    {
                        dgvDrives.Rows.Add(VIDandPID[2], "vid: " + VIDandPID[0] + " pid: " + VIDandPID[1]);
                        // The Tag keeps the whole array for the double-click handler, which writes
                        // [0] and [1] into the plist.
                        dgvDrives.Rows[dgvDrives.Rows.Count - 1].Tag = VIDandPID;
                    }
                }
                else
                {
                    var VIDandPID = getVIDandPID(driveInfo);
                    if (VIDandPID[0] != "")
                    {
                        // Same row content as on macOS, built from a clone of the row template
                        // instead of Rows.Add with values.
                        var dataGridViewRow = (DataGridViewRow)dgvDrives.RowTemplate.Clone();
                        dataGridViewRow.CreateCells(dgvDrives);
                        dataGridViewRow.Cells[0].Value = VIDandPID[2];
                        dataGridViewRow.Cells[1].Value = "vid: " + VIDandPID[0] + " pid: " + VIDandPID[1];
                        dataGridViewRow.Tag = VIDandPID;
                        dgvDrives.Rows.Add(dataGridViewRow);
                    }
                }
            }

            // Save is only switched on here; with zero rows it keeps its previous state, and its
            // handler does nothing while row is -1.
            if (dgvDrives.Rows.Count > 0) toolStripButton3.Enabled = true;
        }

        dgvDrives.AutoResizeColumns();
        dgvDrives.AutoResizeRows(DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders);
        dgvDrives.Refresh();
    }

    /// <summary>
    /// On macOS the runtime can report PlatformID.Unix, so Unix counts as macOS only when all four
    /// top-level directories exist and as Linux otherwise. The single &amp; evaluates every
    /// Directory.Exists call, and each call of this method touches the file system again.
    /// </summary>
    public static Platform RunningPlatform()
    {
        switch (Environment.OSVersion.Platform)
        {
            case PlatformID.Unix:
                if ((Directory.Exists("/Applications") & Directory.Exists("/System")) &
                    Directory.Exists("/Users") & Directory.Exists("/Volumes"))
                    return Platform.MacOS;
                return Platform.Linux;
            case PlatformID.MacOSX:
                return Platform.MacOS;
            case PlatformID.Win32NT:
                return Platform.Windows;
            default:
                return Platform.Unknown;
        }
    }

    /// <summary>
    /// Writes the row's IDs into the driver bundle's Info.plist. The outcome shows as the row
    /// colour: green with a success text, or red, with an error text when an exception was caught.
    /// </summary>
    private void dgvDrives_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
    {
        // RowIndex is -1 for a double-click on the column header.
        if (e.RowIndex < 0) return;
        // The bundle may have gone since the last check; then the row turns red and the whole grid
        // stays disabled until check runs again.
        if (RunningPlatform() == Platform.MacOS &&
            !Directory.Exists("/usr/local/libexec/SmartCardServices/drivers/ifd_tsecscv3.bundle"))
        {
            dgvDrives.Rows[e.RowIndex].Selected = false;
            dgvDrives.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.Red;
            dgvDrives.Rows[e.RowIndex].Cells[1].Value = get("uiMacIfdNoIFD");
            dgvDrives.Rows[e.RowIndex].Cells[1].ToolTipText = get("uiMacIfdNoIFD");
            dgvDrives.Enabled = false;
            dgvDrives.AutoResizeRows(DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders);
            dgvDrives.Refresh();
        }
        else if (RunningPlatform() == Platform.MacOS)
        {
            try
            {
                // A Tag that is null or not a string array fails here or on the next line and
                // lands in the catch below.
                var VIDandPID = (string[])dgvDrives.Rows[e.RowIndex].Tag;
                if (VIDandPID[0] != "" &&
                    File.Exists("/usr/local/libexec/SmartCardServices/drivers/ifd_tsecscv3.bundle/Contents/Info.plist"))
                {
                    var xmlDocument = new XmlDocument();
                    xmlDocument.XmlResolver = null;
                    // FileShare.None keeps other processes from opening the plist while it is
                    // being rewritten.
                    var fileStream = new FileStream(
                        "/usr/local/libexec/SmartCardServices/drivers/ifd_tsecscv3.bundle/Contents/Info.plist",
                        FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                    xmlDocument.Load(fileStream);
                    // Each key element is found by its text and its NextSibling holds the value.
                    // Substring(0, 6) keeps the first six characters, e.g. "0x04e6 (Vendor)"
                    // becomes "0x04e6"; a missing key or a value shorter than six throws and ends
                    // in the catch.
                    xmlDocument.SelectSingleNode("//*[text()[contains(.,'ifdVendorID')]]").NextSibling.InnerText =
                        VIDandPID[0].Substring(0, 6);
                    xmlDocument.SelectSingleNode("//*[text()[contains(.,'ifdProductID')]]").NextSibling.InnerText =
                        VIDandPID[1].Substring(0, 6);
                    // Save writes from position 0 and the file is cut where it ends. The file is
                    // then read back and written again in full with FileMode.Truncate.
                    fileStream.Seek(0L, SeekOrigin.Begin);
                    xmlDocument.Save(fileStream);
                    fileStream.SetLength(fileStream.Position);
                    fileStream.Flush();
                    fileStream.Close();
                    xmlDocument = null;
                    fileStream = new FileStream(
                        "/usr/local/libexec/SmartCardServices/drivers/ifd_tsecscv3.bundle/Contents/Info.plist",
                        FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                    var streamReader = new StreamReader(fileStream);
                    var text = streamReader.ReadToEnd();
                    streamReader.Close();
                    // Only the first "[" and the first "]" anywhere in the text are removed, e.g.
                    // "a[]b[c]" becomes "ab[c]".
                    if (text.IndexOf("[") != -1) text = text.Remove(text.IndexOf("["), 1);
                    if (text.IndexOf("]") != -1) text = text.Remove(text.IndexOf("]"), 1);
                    // FileMode.Truncate empties the existing file, so the cleaned text replaces
                    // its whole content.
                    fileStream = new FileStream(
                        "/usr/local/libexec/SmartCardServices/drivers/ifd_tsecscv3.bundle/Contents/Info.plist",
                        FileMode.Truncate, FileAccess.ReadWrite, FileShare.ReadWrite);
                    var streamWriter = new StreamWriter(fileStream);
                    streamWriter.Write(text);
                    streamWriter.Flush();
                    streamWriter.Close();
                    dgvDrives.Rows[e.RowIndex].Selected = false;
                    dgvDrives.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.Green;
                    // Once this is detached, double-clicks do nothing until the next check. The
                    // Save button still calls this handler directly, so it can write again.
                    dgvDrives.CellDoubleClick -= dgvDrives_CellDoubleClick;
                    dgvDrives.Rows[e.RowIndex].Cells[1].Value = get("uiMacIfdSuccess");
                    dgvDrives.Rows[e.RowIndex].Cells[1].ToolTipText = get("uiMacIfdSuccess");
                }
                else
                {
                    // A Tag without a vendor_id or a missing Info.plist turns the row red without
                    // changing its text.
                    dgvDrives.Rows[e.RowIndex].Selected = false;
                    dgvDrives.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.Red;
                    dgvDrives.AutoResizeRows(DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders);
                    dgvDrives.Refresh();
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading, editing or writing the plist ends here; the cell
                // shows the error prefix plus the exception message, the tooltip only the prefix.
                dgvDrives.Rows[e.RowIndex].Selected = false;
                dgvDrives.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.Red;
                dgvDrives.Rows[e.RowIndex].Cells[1].Value = get("uiMacIfdError") + ex.Message;
                dgvDrives.Rows[e.RowIndex].Cells[1].ToolTipText = get("uiMacIfdError");
                dgvDrives.AutoResizeRows(DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders);
                dgvDrives.Refresh();
            }
        }
        else
        {
            // Off macOS the same edit goes to a bundle at a fixed Windows path.
            var VIDandPID = (string[])dgvDrives.Rows[e.RowIndex].Tag;
            if (VIDandPID[0] != "" && File.Exists("Z:\\tg\\ifd_tsecscv3.bundle\\Contents\\Info.plist"))
            {
                var xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                // Every open in this branch uses FileShare.ReadWrite, so the file can be opened
                // again while an earlier stream on it is still open.
                var fileStream = new FileStream("Z:\\tg\\ifd_tsecscv3.bundle\\Contents\\Info.plist", FileMode.Open,
                    FileAccess.ReadWrite, FileShare.ReadWrite);
                xmlDocument.Load(fileStream);
                xmlDocument.SelectSingleNode("//*[text()[contains(.,'ifdVendorID')]]").NextSibling.InnerText =
                    VIDandPID[0].Substring(0, 6);
                xmlDocument.SelectSingleNode("//*[text()[contains(.,'ifdProductID')]]").NextSibling.InnerText =
                    VIDandPID[1].Substring(0, 6);
                fileStream.Seek(0L, SeekOrigin.Begin);
                // The XmlWriter writes UTF-8 with indentation instead of XmlDocument's default
                // formatting.
                var settings = new XmlWriterSettings
                {
                    Encoding = Encoding.UTF8,
                    CheckCharacters = true,
                    ConformanceLevel = ConformanceLevel.Document,
                    Indent = true
                };
                // Disposing the writer flushes it, but by default it leaves the stream open, so
                // SetLength can still trim the file to what was written.
                using (var writer = XmlWriter.Create(fileStream, settings))
                {
                    xmlDocument.Save(writer);
                    writer.Flush();
                }
                fileStream.SetLength(fileStream.Position);

                xmlDocument = null;
                fileStream =
                    new FileStream("Z:\\tg\\ifd_tsecscv3.bundle\\Contents\\Info.plist", FileMode.Open,
                        FileAccess.ReadWrite, FileShare.ReadWrite);
                var streamReader = new StreamReader(fileStream);
                var text = streamReader.ReadToEnd();
                streamReader.Close();
                if (text.IndexOf("[") != -1) text = text.Remove(text.IndexOf("["), 1);
                if (text.IndexOf("]") != -1) text = text.Remove(text.IndexOf("]"), 1);
                fileStream = new FileStream("Z:\\tg\\ifd_tsecscv3.bundle\\Contents\\Info.plist", FileMode.Truncate,
                    FileAccess.ReadWrite, FileShare.ReadWrite);
                var streamWriter = new StreamWriter(fileStream);
                streamWriter.Write(text);
                streamWriter.Close();
                dgvDrives.Rows[e.RowIndex].Selected = false;
                dgvDrives.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.Green;
                dgvDrives.CellDoubleClick -= dgvDrives_CellDoubleClick;
                dgvDrives.Rows[e.RowIndex].Cells[1].Value = get("uiMacIfdSuccess");
                dgvDrives.AutoResizeRows(DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders);
            }
            else
            {
                dgvDrives.Rows[e.RowIndex].Selected = false;
                dgvDrives.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.Red;
                dgvDrives.AutoResizeRows(DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders);
                dgvDrives.Refresh();
            }
        }
    }

    /// <summary>
    /// Records the entered cell so the Save button can replay the double-click on it.
    /// </summary>
    private void dgvDrives_RowEnter(object sender, DataGridViewCellEventArgs e)
    {
        col = e.ColumnIndex;
        row = e.RowIndex;
    }

    private void toolStripButton3_Click(object sender, EventArgs e)
    {
        // Both col and row must be set; check resets row to -1, so Save does nothing until a row
        // is entered again.
        if (row != -1 && col != -1) dgvDrives_CellDoubleClick(sender, new DataGridViewCellEventArgs(col, row));
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) components.Dispose();
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the controls, subscribes CellDoubleClick once (check later removes and re-adds it)
    /// and starts Save disabled. The German button and header texts are replaced by get() in the
    /// constructor. Column 0, named StatusIcon, shows the drive text and column 1, named Drive, the
    /// vid/pid comment.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        var resources = new ComponentResourceManager(typeof(frmMacIfdInstaller));
        toolStrip1 = new ToolStrip();
        toolStripButton1 = new ToolStripButton();
        toolStripButton3 = new ToolStripButton();
        toolStripButton2 = new ToolStripButton();
        dgvDrives = new DataGridView();
        StatusIcon = new DataGridViewTextBoxColumn();
        Drive = new DataGridViewTextBoxColumn();
        ilStatus = new ImageList(components);
        toolStrip1.SuspendLayout();
        ((ISupportInitialize)dgvDrives).BeginInit();
        SuspendLayout();
        toolStrip1.Items.AddRange(new ToolStripItem[] { toolStripButton1, toolStripButton3, toolStripButton2 });
        toolStrip1.Location = new Point(0, 0);
        toolStrip1.Name = "toolStrip1";
        toolStrip1.Size = new Size(386, 54);
        toolStrip1.TabIndex = 0;
        toolStrip1.Text = "toolStrip1";
        toolStripButton1.Image = (Image)resources.GetObject("toolStripButton1.Image");
        toolStripButton1.ImageScaling = ToolStripItemImageScaling.None;
        toolStripButton1.ImageTransparentColor = Color.Magenta;
        toolStripButton1.Name = "toolStripButton1";
        toolStripButton1.Size = new Size(83, 51);
        toolStripButton1.Text = "Erneut prüfen";
        toolStripButton1.TextImageRelation = TextImageRelation.ImageAboveText;
        toolStripButton1.Click += toolStripButton1_Click;
        toolStripButton3.Enabled = false;
        toolStripButton3.Image = (Image)resources.GetObject("toolStripButton3.Image");
        toolStripButton3.ImageScaling = ToolStripItemImageScaling.None;
        toolStripButton3.ImageTransparentColor = Color.Magenta;
        toolStripButton3.Name = "toolStripButton3";
        toolStripButton3.Size = new Size(63, 51);
        toolStripButton3.Text = "Speichern";
        toolStripButton3.TextDirection = ToolStripTextDirection.Horizontal;
        toolStripButton3.TextImageRelation = TextImageRelation.ImageAboveText;
        toolStripButton3.Click += toolStripButton3_Click;
        toolStripButton2.Image = (Image)resources.GetObject("toolStripButton2.Image");
        toolStripButton2.ImageScaling = ToolStripItemImageScaling.None;
        toolStripButton2.ImageTransparentColor = Color.Magenta;
        toolStripButton2.Name = "toolStripButton2";
        toolStripButton2.Size = new Size(57, 51);
        toolStripButton2.Text = "Beenden";
        toolStripButton2.TextImageRelation = TextImageRelation.ImageAboveText;
        toolStripButton2.Click += toolStripButton2_Click;
        dgvDrives.AllowUserToAddRows = false;
        dgvDrives.AllowUserToDeleteRows = false;
        dgvDrives.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        dgvDrives.BackgroundColor = Color.White;
        dgvDrives.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        dgvDrives.Columns.AddRange(new DataGridViewColumn[] { StatusIcon, Drive });
        dgvDrives.Dock = DockStyle.Fill;
        dgvDrives.Location = new Point(0, 54);
        dgvDrives.MultiSelect = false;
        dgvDrives.Name = "dgvDrives";
        dgvDrives.ReadOnly = true;
        dgvDrives.RowHeadersVisible = false;
        dgvDrives.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
        dgvDrives.RowTemplate.Height = 40;
        dgvDrives.RowTemplate.Resizable = DataGridViewTriState.False;
        dgvDrives.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        dgvDrives.ShowEditingIcon = false;
        dgvDrives.Size = new Size(386, 286);
        dgvDrives.TabIndex = 1;
        dgvDrives.CellDoubleClick += dgvDrives_CellDoubleClick;
        dgvDrives.RowEnter += dgvDrives_RowEnter;
        StatusIcon.FillWeight = 15f;
        StatusIcon.HeaderText = "Laufwerk";
        StatusIcon.Name = "StatusIcon";
        StatusIcon.ReadOnly = true;
        StatusIcon.Resizable = DataGridViewTriState.True;
        Drive.FillWeight = 15f;
        Drive.HeaderText = "Bemerkung";
        Drive.Name = "Drive";
        Drive.ReadOnly = true;
        ilStatus.ImageStream = (ImageListStreamer)resources.GetObject("ilStatus.ImageStream");
        // The status art is missing: six blank placeholders under the keys below.
        if (ilStatus.Images.Count == 0) for (var i = 0; i < 6; i++) ilStatus.Images.Add(new Bitmap(16, 16));
        ilStatus.TransparentColor = Color.Transparent;
        ilStatus.Images.SetKeyName(0, "sdok");
        ilStatus.Images.SetKeyName(1, "cdrom");
        ilStatus.Images.SetKeyName(2, "harddrive");
        ilStatus.Images.SetKeyName(3, "floppy");
        ilStatus.Images.SetKeyName(4, "removable");
        ilStatus.Images.SetKeyName(5, "network");
        ClientSize = new Size(386, 340);
        ControlBox = false;
        Controls.Add(dgvDrives);
        Controls.Add(toolStrip1);
        FormBorderStyle = FormBorderStyle.FixedToolWindow;
        Icon = (Icon)resources.GetObject("$this.Icon");
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "frmMacIfdInstaller";
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "MacOS PC/SC conguration";
        toolStrip1.ResumeLayout(false);
        toolStrip1.PerformLayout();
        ((ISupportInitialize)dgvDrives).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }
}
