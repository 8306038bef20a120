using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using libPCSC;
using libSmartCard;

namespace libPKCS15
{
    /// <summary>
    /// The plug-in's view: the files of the DF15 application, or the decoded objects of one
    /// PKCS#15 file (private keys 4401, certificates 4402, PINs 4404, token info 5032). A double
    /// click opens the file a row points to in frmfileViewer; the button opens the listed file
    /// itself, or DF15 when the application is listed.
    /// </summary>
    public partial class ucPKCS15 : UserControl
    {
        SmartCard myCard;
        libPKCS15 myParent;
        // The file whose objects are listed; "" while the application is listed.
        string shownFile = "";

        public ucPKCS15(SmartCard card, libPKCS15 plugin)
        {
            InitializeComponent();
            myCard = card;
            myParent = plugin;
        }

        /// <summary>
        /// Lists the files DF15Init cached, one row per FCP.
        /// </summary>
        public void ListDF15()
        {
            shownFile = "";
            lHeader.Text = "DF15 (A000000063504B43532D3135)";
            setColumns("FileID", "Type", "Size", "LifeCycleStatus");
            if (myParent.myCache != null)
                foreach (FCP f in myParent.myCache.Files)
                {
                    ListViewItem i = new ListViewItem(new string[] { f.FileIDAsString, f.FileTypeAsString, f.FileSize.ToString(), f.LifeCycleAsString });
                    i.Tag = new string[] { "DF15", f.FileIDAsString };
                    lvContent.Items.Add(i);
                }
            fitColumns();
        }

        /// <summary>
        /// Reads the file from DF15 and lists its decoded objects. A file that cannot be read
        /// leaves the list empty and says so in the header.
        /// </summary>
        public void ListPKCS15FileContent(string fileId)
        {
            shownFile = fileId;
            mlPKCS15 lng = new mlPKCS15(myParent.Language);
            string title = fileId == "4401" ? "Private Keys" : fileId == "4402" ? "Certificates" : fileId == "4404" ? "Pins" : "Info";
            lHeader.Text = lng.get(title) + " (DF15/" + fileId + ")";
            setColumns(Columns(fileId));

            byte[] data = null;
            try
            {
                myCard.BeginTransaction();
                if (myCard.SelectMF().Success && myCard.SelectApplicationbyFileID(new byte[] { 0xDF, 0x15 }).Success &&
                    myCard.SelectFilebyID(fileId).Success)
                {
                    CardResponse r = myCard.readBinaryFile();
                    if (r.Success)
                        data = r.Response;
                }
            }
            finally
            {
                myCard.EndTransaction();
            }
            if (data == null)
            {
                lHeader.Text += ": not readable";
                return;
            }
            foreach (string[] row in DecodeFile(fileId, data))
            {
                ListViewItem i = new ListViewItem(row);
                i.Tag = pathToFile(fileId, row);
                lvContent.Items.Add(i);
            }
            fitColumns();
        }

        void setColumns(params string[] names)
        {
            lvContent.Items.Clear();
            lvContent.Columns.Clear();
            foreach (string n in names)
                lvContent.Columns.Add(n, 120);
        }

        /// <summary>
        /// Widens each column to its caption and its longest entry.
        /// </summary>
        void fitColumns()
        {
            foreach (ColumnHeader c in lvContent.Columns)
                c.Width = -2;
        }

        /// <summary>
        /// The DF and EF a row's path names, e.g. 3F00DF084331 gives DF08 and 4331. Rows without
        /// a path to an EF (PINs, token info) point to the PKCS#15 file itself.
        /// </summary>
        static string[] pathToFile(string fileId, string[] row)
        {
            string path = fileId == "4401" ? row[5] : fileId == "4402" ? row[2] : "";
            if (path.StartsWith("3F00"))
                path = path.Substring(4);
            if (path.Length == 4)
                return new string[] { "", path };
            if (path.Length >= 8)
                return new string[] { path.Substring(path.Length - 8, 4), path.Substring(path.Length - 4) };
            return new string[] { "DF15", fileId };
        }

        void showFile(string AFID, string FID)
        {
            // frmfileViewer selects AFID from the current DF, so the MF is selected first; a file
            // that is not there is reported instead of opening an empty viewer.
            myCard.SelectMF();
            if ((AFID != "" && !myCard.SelectApplicationbyFileID(AFID, eFileInfo.fiNone).Success) ||
                (FID != "" && !myCard.SelectFilebyID(FID, eFileInfo.fiNone).Success))
            {
                MessageBox.Show("3F00" + AFID + FID + " not found", "PKCS#15");
                return;
            }
            myCard.SelectMF();
            using (frmfileViewer f = new frmfileViewer(myCard, AFID, FID, myParent.Language))
                f.ShowDialog(this);
        }

        private void lvContent_DoubleClick(object sender, EventArgs e)
        {
            if (lvContent.SelectedItems.Count == 1)
            {
                string[] p = (string[])lvContent.SelectedItems[0].Tag;
                showFile(p[0], p[1]);
            }
        }

        private void bDetails_Click(object sender, EventArgs e)
        {
            if (shownFile != "")
                showFile("DF15", shownFile);
            else if (lvContent.SelectedItems.Count == 1)
                lvContent_DoubleClick(sender, e);
            else
                showFile("DF15", "");
        }

        #region PKCS#15 decoding

        /// <summary>
        /// Column captions of DecodeFile's rows for a file.
        /// </summary>
        public static string[] Columns(string fileId)
        {
            switch (fileId)
            {
                case "4401":
                    return new string[] { "Label", "Auth ID", "ID", "Usage", "Key reference", "Path", "Record", "Key size" };
                case "4402":
                    return new string[] { "Label", "ID", "Path", "Record" };
                case "4404":
                    return new string[] { "Label", "Auth ID", "PIN flags", "Type", "Min. length", "Stored length", "Max. length", "Reference", "Path" };
                default:
                    return new string[] { "Field", "Value" };
            }
        }

        /// <summary>
        /// Decodes a PKCS#15 file: one row per private key (4401), certificate (4402) or
        /// authentication object (4404), or one row per field of the token info (5032). Objects may
        /// follow each other or sit in one outer SEQUENCE; the file ends at its first 00 or FF
        /// byte. Flags are given as the numbers of their set bits, paths and IDs as hex.
        /// </summary>
        public static List<string[]> DecodeFile(string fileId, byte[] data)
        {
            List<string[]> rows = new List<string[]>();
            foreach (TLVObject o in objects(data))
            {
                TLVObject[] common;
                TLVObject classAttr, typeAttr;
                switch (fileId)
                {
                    case "4401":
                        split(o, out common, out classAttr, out typeAttr);
                        TLVObject pathSeq = findParent(typeAttr, 0x04);
                        TLVObject keyAttr = typeAttr?.getSubObject(0x30);
                        rows.Add(new string[] {
                            text(first(common, 0x0C)), hex(first(common, 0x04)), hex(classAttr?.getSubObject(0x04)),
                            bits(classAttr?.getSubObject(0x03)), number(classAttr?.getSubObject(0x02)),
                            hex(pathSeq?.getSubObject(0x04)), number(pathSeq?.getSubObject(0x02)), number(keyAttr?.getSubObject(0x02)) });
                        break;
                    case "4402":
                        split(o, out common, out classAttr, out typeAttr);
                        TLVObject certPath = findParent(typeAttr, 0x04);
                        rows.Add(new string[] {
                            text(first(common, 0x0C)), hex(classAttr?.getSubObject(0x04)),
                            hex(certPath?.getSubObject(0x04)), number(certPath?.getSubObject(0x02)) });
                        break;
                    case "4404":
                        split(o, out common, out classAttr, out typeAttr);
                        TLVObject pin = typeAttr?.getSubObject(0x30);
                        TLVObject[] len = pin == null ? new TLVObject[0] : pin.getSubObjects(0x02);
                        TLVObject reference = pin == null ? null : pin.getSubObject(0x80) ?? pin.getSubObject(0xA0);
                        rows.Add(new string[] {
                            text(first(common, 0x0C)), hex(classAttr?.getSubObject(0x04)), bits(pin?.getSubObject(0x03)),
                            number(pin?.getSubObject(0x0A)), number(len.Length > 0 ? len[0] : null),
                            number(len.Length > 1 ? len[1] : null), number(len.Length > 2 ? len[2] : null),
                            hex(reference), hex(pin?.getSubObject(0x30)?.getSubObject(0x04)) });
                        break;
                    default:
                        // TokenInfo: version, serial number, manufacturer, label ([0], or a second
                        // UTF8String), token flags.
                        bool manufacturer = false;
                        foreach (TLVObject f in o.getSubObjects())
                        {
                            if (f.Tag == 0x02)
                                rows.Add(new string[] { "Version", number(f) });
                            else if (f.Tag == 0x04)
                                rows.Add(new string[] { "Serial number", hex(f) });
                            else if (f.Tag == 0x0C && !manufacturer)
                            {
                                rows.Add(new string[] { "Manufacturer", text(f) });
                                manufacturer = true;
                            }
                            else if (f.Tag == 0x0C || f.Tag == 0x80)
                                rows.Add(new string[] { "Label", text(f) });
                            else if (f.Tag == 0x03)
                                rows.Add(new string[] { "Token flags", bits(f) });
                        }
                        break;
                }
            }
            return rows;
        }

        /// <summary>
        /// The objects of a file. One SEQUENCE holding only SEQUENCEs is an outer wrapper
        /// around the objects.
        /// </summary>
        static List<TLVObject> objects(byte[] data)
        {
            List<TLVObject> list = new List<TLVObject>();
            int p = 0;
            while (data != null && p < data.Length && data[p] != 0x00 && data[p] != 0xFF)
            {
                byte[] rest = new byte[data.Length - p];
                Array.Copy(data, p, rest, 0, rest.Length);
                TLVObject o;
                try { o = new TLVObject(rest); }
                catch (ArgumentException) { break; }
                list.Add(o);
                p += o.LenTLV;
            }
            if (list.Count == 1 && list[0].Tag == 0x30 && list[0].getSubObjects().Length > 0 &&
                Array.TrueForAll(list[0].getSubObjects(), c => c.Tag == 0x30))
                return new List<TLVObject>(list[0].getSubObjects());
            return list;
        }

        /// <summary>
        /// Splits an object into its common object attributes, its class attributes and its type
        /// attributes (the last element). The common attributes are the first SEQUENCE or, where
        /// the object holds them directly, its leading primitive elements.
        /// </summary>
        static void split(TLVObject o, out TLVObject[] common, out TLVObject classAttr, out TLVObject typeAttr)
        {
            TLVObject[] c = o.getSubObjects();
            int i = 0;
            if (c.Length > 0 && c[0].Tag == 0x30)
            {
                common = c[0].getSubObjects();
                i = 1;
            }
            else
            {
                while (i < c.Length && (c[i].TLV[0] & 0x20) == 0)
                    i++;
                common = new TLVObject[i];
                Array.Copy(c, common, i);
            }
            classAttr = i < c.Length && c[i].Tag == 0x30 ? c[i++] : null;
            typeAttr = i < c.Length ? c[c.Length - 1] : null;
        }

        static TLVObject first(TLVObject[] list, int tag)
        {
            return Array.Find(list, t => t.Tag == tag);
        }

        /// <summary>
        /// The first element, depth first, that directly holds an element with this tag.
        /// </summary>
        static TLVObject findParent(TLVObject o, int tag)
        {
            if (o == null)
                return null;
            if (o.hasSubObject(tag))
                return o;
            foreach (TLVObject c in o.getSubObjects())
            {
                TLVObject r = findParent(c, tag);
                if (r != null)
                    return r;
            }
            return null;
        }

        static string hex(TLVObject o)
        {
            return o == null ? "" : HelperClass.HexValuesToHexString(o.Value);
        }

        static string text(TLVObject o)
        {
            return o == null ? "" : Encoding.UTF8.GetString(o.Value);
        }

        static string number(TLVObject o)
        {
            if (o == null)
                return "";
            long v = 0;
            foreach (byte b in o.Value)
                v = (v << 8) | b;
            return v.ToString();
        }

        /// <summary>
        /// Numbers of the set bits of a BIT STRING, bit 0 being the first byte's high bit.
        /// </summary>
        static string bits(TLVObject o)
        {
            if (o == null || o.Value.Length == 0)
                return "";
            List<string> set = new List<string>();
            for (int i = 0; i < (o.Value.Length - 1) * 8 - o.Value[0]; i++)
                if ((o.Value[1 + i / 8] & (0x80 >> (i % 8))) != 0)
                    set.Add(i.ToString());
            return string.Join(",", set.ToArray());
        }

        #endregion
    }
}
