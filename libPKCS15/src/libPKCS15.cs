/*
 * Plug-in that shows the PKCS#15 application (DF15) of IDKey 1.0 and QUANEVIO 4 IDLM cards as a
 * tree and can install or remove it. Initialize loads per-key settings from an XML config into
 * myKeys, then DF15Init lists the DF15 files into child nodes and the directory cache.
 * NodeSelected rebuilds those nodes or hands a file ID to the ucPKCS15 viewer. InstallApp picks a
 * creation routine by major version: the QUANEVIO 3 routine combines PKCS15ScriptPartsQUANEVIO3
 * scripts with direct card calls and writes one TLV entry per key into file 4401, while version 4
 * delegates to PKCS15ScriptPartsQUANEVIO4. Multi-step card sequences run between BeginTransaction
 * and an EndTransaction in a finally block.
 */
using libInterface;
using libPCSC;
using libPKCS15.classes;
using libSmartCard;
using libSmartCard.Types;
using libSmartCard.UI;
using libSmartCard.Utility;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace libPKCS15
{
    [Plugin]
    public class libPKCS15 : PlugInPin
    {
        #region --- constants ---
        /// <summary>
        /// Used as the top node's tooltip and as the child-node name that NodeSelected treats as
        /// the DF15 listing.
        /// </summary>
        static string MFNodeName = "DF15";
        #endregion

        #region --- fields ---
        public bool MSCP = false;
        #endregion

        #region --- properties ---

        #endregion

        #region --- events ---

        #endregion

        #region --- constructor ---

        public libPKCS15()
            : base(
            "PKCS15",
            "pDescription",
            "pHelpDoc",
            "pInactive",
            105,
            "Report.png",
            new mlPKCS15(Languages.german)
            )
        {
            needsElevated = false;
        }

        #endregion

        #region --- interface implementations  ---

        public override Type getType()
        {
            return typeof(libPKCS15);
        }

        #endregion

        #region --- PlugInBase ---

        /// <summary>
        /// Filled by DF15Init with the FCP of each DF15 file that it lists and does not skip.
        /// </summary>
        public browserCache myCache;
        /// <summary>
        /// Receives DF15 listings and file IDs from NodeSelected.
        /// </summary>
        public ucPKCS15 myViewer;
        /// <summary>
        /// Built by readConfig with one entry per Key row; createDF15QUANEVIO3 writes one TLV entry
        /// per element into file 4401.
        /// </summary>
        public PKCS15KeyInfo[] myKeys;

        /// <summary>
        /// Order matters: base initialization and the card type check come before any card access,
        /// readConfig runs before the tree is built, and myViewer and myCache must exist before
        /// DF15Init, which adds to myCache. Any exception turns into a false result with
        /// initialized cleared.
        /// </summary>
        public override bool Initialize(SmartCard s, VersionInformation ver)
        {
            try
            {
                if (!base.Initialize(s, ver))
                    return false;

                if (!isCompatible())
                    return false;

                readConfig();
                createStandardTopNode();

                myViewer = new ucPKCS15(myCard, this);
                myCache = new browserCache();

                PinID = 0;

                DF15Init();

                // The tooltip is set after DF15Init, which clears only the child nodes, not the
                // top node itself.
                myTopNode.ToolTipText = MFNodeName;
                // QUANEVIO 4 cards are not offered for deletion; UnInstallApp also returns at once for
                // them.
                if (!s.IsQUANEVIO4Card)
                    deleteable = true;
                else
                    deleteable = false;
                return initialized = true;
            }
            catch (Exception)
            {
                return initialized = false;
            }
        }

        /// <summary>
        /// initialisiert die Kindknoten, auch bei Standardinitalisierungder Hauptanwendung erforderlich!
        /// </summary>
        void initChildNodes()
        {
            ((PlugInBase)this).Initialize(myCard, v);
            // After Initialize runs again, selecting the top node goes through NodeSelected; when
            // the base class accepts that node, the child nodes are rebuilt by DF15Init unless its
            // Tag is "Disabled".
            NodeSelected(myTopNode);
        }

        public override void updateLanguage()
        {
            base.updateLanguage();
            if (myTopNode != null)
                myTopNode.Text = myLanguage.get("PKCS15");
        }

        /// <summary>
        /// Reads libPKCS15QUANEVIO4IDLM.xml for QUANEVIO 4 cards and libPKCS15.xml otherwise, both
        /// under v.PathToConfig, and maps each row of the Key table to a PKCS15KeyInfo.
        /// </summary>
        bool readConfig()
        {
            List<PKCS15KeyInfo> myKeyList = new List<PKCS15KeyInfo>();
            try
            {
                // Returns false before reading any file when the version information has no
                // application list.
                if (v.Applications == null)
                    return false;
                myKeyList.Clear();
                DataSet myDataSet = new DataSet();
                if (myCard.IsQUANEVIO4Card)
                    myDataSet.ReadXml(v.PathToConfig+"libPKCS15QUANEVIO4IDLM.xml");
                else
                    myDataSet.ReadXml(v.PathToConfig + "libPKCS15.xml");
                int i = 0;
                foreach (DataRow r in myDataSet.Tables["Key"].Rows)
                {
                    PKCS15KeyInfo theKey = new PKCS15KeyInfo(myCard);
                    theKey.Application = "PKCS15";
                    // Ids are assigned in row order as decimal strings ("0", "1", "2", …) and do
                    // not come from any column.
                    theKey.Id = (i++).ToString();
                    theKey.Name = (String)r["name"];
                    // Column names come straight from the XML; a missing column or a DBNull cell
                    // throws on the cast and ends in the catch below.
                    theKey.QUANEVIOId = (String)r["tcosid"];
                    // The "private" column holds "file" or "file-record". For "AAAA-BB",
                    // PrivateKeyFile is "AAAA" and PublicKeyRecord is "BB". With no dash,
                    // PublicKeyRecord is empty, and createDF15QUANEVIO3 then leaves out the record
                    // element.
                    String[] s = ((String)r["private"]).Split("-".ToCharArray());
                    theKey.PrivateKeyFile = s[0];
                    if (s.Length > 1)
                        theKey.PublicKeyRecord = s[1];
                    else
                        theKey.PublicKeyRecord = "";

                    theKey.PublicKeyFile = (String)r["public"];
                    theKey.PintoUse = (String)r["pinid"];
                    // The hex text of the apppath column becomes bytes here; createDF15QUANEVIO3
                    // turns them back into hex between "3F00" and the private key file.
                    theKey.ApplicationPathBytes = HelperClass.HexStringToByte((String)r["apppath"]);
                    myKeyList.Add(theKey);
                }
                // myKeys is assigned only after every row has succeeded; on any exception it keeps
                // its previous value, null on the first call, and the method returns false.
                myKeys = myKeyList.ToArray();
                return true;
            }
            catch (Exception)
            {

            }
            return false;
        }
        /// <summary>
        /// When the base class accepts the node, the child nodes are rebuilt. Otherwise the node is
        /// handled only if its parent's Name equals this plug-in's Name.
        /// </summary>
        public override bool NodeSelected(TreeNode t)
        {
            if (base.NodeSelected(t))
            {
                // A Tag of "Disabled" skips the rebuild but still returns true; without a card, a
                // not-found notice is raised and false returned.
                if ((String)t.Tag != "Disabled")
                {
                    if (myCard == null)
                    {
                        throwInfoNotify(this, myLanguage.get("PKCS15NotFound"), myLanguage.get("PKCS15"));
                        return false;
                    }

                    DF15Init();
                }
                return true;
            }

            if (myCard == null)
                return false;

            if (t.Parent != null)
            {
                // A child named MFNodeName shows the DF15 listing. Any other child passes its Tag,
                // the file ID string set in DF15Init, to the viewer.
                if (t.Parent.Name == this.Name && t.Name == MFNodeName)
                {
                    if (myViewer != null)
                    {
                        myViewer.ListDF15();
                        throwUserControlChanged(this, new UserControlChangedArgs(myViewer));
                        throwInfoNotify(this, myLanguage.get("Success"), t.Text);
                    }
                }
                else if (t.Parent.Name == this.Name)
                {
                    if (myViewer != null)
                    {
                        myViewer.ListPKCS15FileContent((String)t.Tag);
                        throwInfoNotify(this, myLanguage.get("Success"), t.Text);
                    }
                    throwUserControlChanged(this, new UserControlChangedArgs(myViewer));
                    return true;

                }
            }
            // Also reached after the DF15 listing branch and for nodes that have no parent or
            // another parent.
            return false;
        }

        private void DF15Init()
        {
            myTopNode.Nodes.Clear();
            bool PKCS15App = false;
            // The presence check runs only when the configured applications include the PKCS#15
            // AID, and it stops at the first match. Without a match, or when DF15 cannot be
            // selected, the tree stays empty and a not-found notice is shown.
            foreach (Applications a in v.Applications)
                if (a.AID == "A000000063504B43532D3135")
                {
                    myCard.BeginTransaction();
                    try
                    {
                        myCard.SelectMF();
                        PKCS15App = myCard.SelectApplicationbyFileID(new byte[] { 0xDF, 0x15 }).Success;
                    }
                    finally
                    {
                        myCard.EndTransaction();
                    }
                    break;
                }
            if (!PKCS15App)
            {
                throwInfoNotify(this, myLanguage.get("PKCS15NotFound"), myLanguage.get("PKCS15"));
                return;
            }

            myCard.BeginTransaction();
            try
            {
                myCard.SelectMF();
                myCard.SelectApplicationbyFileID(new byte[] { 0xDF, 0x15 });
                // A null listing leaves the tree empty without any notice.
                String[] s = myCard.ListFiles();
                if (s != null)
                    foreach (String t in s)
                    {
                        // DF15 is selected again before each file, so every SelectFilebyID starts
                        // from DF15 regardless of what the previous iteration selected.
                        myCard.SelectApplicationbyFileID(new byte[] { 0xDF, 0x15 });
                        FCP f = myCard.getFCPFromData(myCard.SelectFilebyID(t, eFileInfo.FCP).Response);
                        TreeNode newNode = null;
                        // Files 5031 and 5345 are skipped entirely: no node, no cache entry, no
                        // notice. An ID not listed here gets no node but is still notified and
                        // cached. Each node's Tag holds the file ID for NodeSelected.
                        switch (t)
                        {
                            case "5031":
                                continue;
                            case "5345":
                                continue;
                            case "4401":
                                newNode = new TreeNode(myLanguage.get("Private Keys"));
                                newNode.ImageKey = "Keys.png";
                                newNode.SelectedImageKey = "Keys.png";
                                newNode.ToolTipText = myLanguage.get("Private Keys");
                                newNode.Tag = t;
                                break;
                            case "4402":
                                newNode = new TreeNode(myLanguage.get("Certificates"));
                                newNode.ImageKey = "Certificate.png";
                                newNode.SelectedImageKey = "Certificate.png";
                                newNode.ToolTipText = myLanguage.get("Certificates");
                                newNode.Tag = t;
                                break;
                            case "4404":
                                newNode = new TreeNode(myLanguage.get("Pins"));
                                newNode.ToolTipText = t;
                                newNode.ImageKey = "Apply Key.png";
                                newNode.SelectedImageKey = "Apply Key.png";
                                newNode.ToolTipText = myLanguage.get("Pins");
                                newNode.Tag = t;
                                break;
                            case "5032":
                                newNode = new TreeNode(myLanguage.get("Info"));
                                newNode.ToolTipText = myLanguage.get("Info");
                                newNode.ImageKey = "Info.png";
                                newNode.SelectedImageKey = "Info.png";
                                newNode.Tag = t;
                                break;
                        }
                        if (newNode != null)
                            myTopNode.Nodes.Add(newNode);
                        // Raised once per file that reaches this point, so a DF15 with five such
                        // files produces five notices.
                        throwInfoNotify(this, myLanguage.get("PKCS15Loaded"), myLanguage.get("PKCS15"));
                        myCache.addDirectory(f);
                    }
            }
            finally
            {
                myCard.EndTransaction();
            }
        }

        /// <summary>
        /// Accepts only these two card type strings, compared exactly; Initialize stops early for
        /// any other card.
        /// </summary>
        public override bool isCompatible()
        {
            bool comp = false;
            if (myCard.getCardType() == "IDKey 1.0" || myCard.getCardType() == "QUANEVIO 4 IDLM")
                comp = true;
            return comp;
        }

        public override bool isInstalled()
        {
            // Presence is judged only by selecting the PKCS#15 AID; the files inside are not
            // checked.
            return myCard.SelectApplicationbyAppID("A000000063504B43532D3135").Success;
        }
        /// <summary>
        /// Shows the wait cursor, runs the creation routine for the card's major version, then
        /// restores the cursor and requests a reload of this plug-in's node whether or not creation
        /// worked.
        /// </summary>
        public override bool InstallApp()
        {
            GlobalCardControlArgs gccA = new GlobalCardControlArgs(ControlCode.WaitCursor, null);
            GlobalCardControlArgs gccB = new GlobalCardControlArgs(ControlCode.DefaultCursor, null);
            throwGlobalCardControl(this, gccA);
            throwInfoNotify(this, myLanguage.getOrNot("CreateButton"), myLanguage.getOrNot("PKCS15"));
            bool createSuccess = false;
            // Any major version other than 3 or 4 leaves createSuccess false, which leads to the
            // removal path and the error box.
            if (myCard.getMajorVersion() == 3)
                createSuccess = createDF15QUANEVIO3();
            else if (myCard.getMajorVersion() == 4)
                createSuccess = createDF15QUANEVIO4();

            if (createSuccess)
                throwOKNotify(this, myLanguage.getOrNot("Created"), myLanguage.getOrNot("PKCS15"));
            else
            {
                // A failed creation is undone through UnInstallApp, which returns at once on
                // QUANEVIO 4 cards.
                UnInstallApp();
                MessageBox.Show("Fehler beim anlegen der App!");
            }
            throwGlobalCardControl(this, gccB);
            throwGlobalCardControl(this, GlobalCardControlArgs.ReloadCardControlCode(this.Name, myTopNode.Name));
            return createSuccess;
        }
        /// <summary>
        /// Creates DF15 on a QUANEVIO 3 card. It refuses while the PIN with ID 0 is still a NULL PIN.
        /// Returns true when PIN entry is declined, because nothing was attempted.
        /// </summary>
        bool createDF15QUANEVIO3()
        {
            Byte PinIDAdmin = 0;
            if (myCard.getPinStatus(PinIDAdmin).NullPin)
            {
                MessageBox.Show(myLanguage.get("msgNULLPIN"), "NULL PIN");
                return false;
            }
            if (PinEnterIfNeeded(false))
            {
                string[] cs = null;
                SmartAPDU s = null;
                CardResponse r = null;

                try
                {
                    // The transaction begins inside the try block, so the finally block ends it on
                    // every return below, including the early false results.
                    myCard.BeginTransaction();
                    r = myCard.SelectMF();
                    if (!r.Success)
                        return false;
                    //df0700
                    r = myCard.SelectApplicationbyFileID(new byte[] { 0xDF, 0x07 });
                    // TranslateDF is sent on one path only: DF07 selectable without 544F, then
                    // DF08 selectable without 544F. If DF07 cannot be selected, or either DF
                    // already holds 544F, nothing is sent and creation continues.
                    if (r.Success)
                    {
                        //544F
                        r = myCard.SelectFilebyID(new byte[] { 0x54, 0x4F });
                        if (!r.Success)
                        {
                            r = myCard.SelectMF();
                            //df0800
                            r = myCard.SelectApplicationbyFileID(new byte[] { 0xDF, 0x08 });
                            if (r.Success)
                            {
                                //544F
                                r = myCard.SelectFilebyID(new byte[] { 0x54, 0x4F });
                                if (!r.Success)
                                {
                                    cs = PKCS15ScriptPartsQUANEVIO3.TranslateDF();
                                    s = new SmartAPDU(cs, myCard);
                                    // The result of the script is not checked; creation goes on to
                                    // EF_DIR either way.
                                    s.SendCommands();
                                }
                            }
                        }
                    }
                    //DF15 Anlegen....
                    r = myCard.SelectMF();
                    if (!r.Success)
                        return false;
                    //EF_DIR

                    //Pfad: 3F002F00 
                    r = myCard.SelectFilebyID(new byte[] { 0x2F, 0x00 });
                    // If EF_DIR cannot be selected, the EF_DIR step is skipped and the application
                    // script is still sent.
                    if (r.Success)
                    {
                        // Records are read from 1 upward until a read fails or a match is found.
                        // For example, if records 1 and 2 exist and neither matches, reading
                        // record 3 fails and the loop ends with App050FSet false.
                        int i = 1;
                        bool App050FSet = false;
                        do
                        {
                            r = myCard.readRecord(i);
                            if (r.Success)
                            {
                                // The search string is the PKCS#15 AID followed by 50, matched
                                // anywhere in the record's hex text.
                                if (r.ResponseHexString.IndexOf("A000000063504B43532D313550") >= 0)
                                {
                                    App050FSet = true;
                                    break;
                                }
                            }
                            i++;
                        } while (r != null && r.Success);

                        if (!App050FSet)
                        {
                            cs = PKCS15ScriptPartsQUANEVIO3.EFDIR();
                            s = new SmartAPDU(cs, myCard);
                            // Only when appending fails does it fall back to overwriting a blank
                            // record.
                            if (!s.SendCommands())
                            {
                                r = myCard.SelectFilebyID(new byte[] { 0x2F, 0x00 });
                                if (r.Success)
                                {
                                    i = 1;
                                    App050FSet = false;
                                    do
                                    {
                                        r = myCard.readRecord(i);
                                        if (r.Success)
                                        {
                                            // The first readable record whose hex text contains
                                            // 6100 anywhere is reused. The break leaves i on that
                                            // record, so a match in record 3 sends the update to
                                            // record 3.
                                            if (r.ResponseHexString.IndexOf("6100") >= 0)
                                            {
                                                App050FSet = true;
                                                break;
                                            }
                                        }
                                        i++;
                                    } while (r != null && r.Success);

                                    if (App050FSet)
                                    {
                                        // These bytes equal the EFDIR script's last entry after
                                        // its first five bytes, so the reused slot receives the
                                        // same record an append would have added.
                                        byte[] appinfo = HelperClass.HexStringToByte("61214F0CA000000063504B43532D3135500B54434F5320504B4353313551043F00DF15");
                                        r = myCard.updateRecord(i, appinfo);
                                        if (!r.Success)
                                            return false;
                                    }
                                    else
                                    {
                                        // No blank record is available, so creation returns false
                                        // and InstallApp then runs UnInstallApp.
                                        return false;
                                    }
                                }
                            }
                        }


                    }

                    cs = PKCS15ScriptPartsQUANEVIO3.ApplikationAnlegen();
                    for (int i = 0; i < cs.Length; i++)
                    {
                        // Only the first entry containing all six markers is edited; the break
                        // ends the scan after it.
                        if (cs[i].IndexOf("!!") != -1 &&
                            cs[i].IndexOf(@"$$") != -1 &&
                            cs[i].IndexOf(@"§§") != -1 &&
                            cs[i].IndexOf(@"((") != -1 &&
                            cs[i].IndexOf(@"??") != -1 &&
                            cs[i].IndexOf(@"))") != -1)
                        {
                            String cardnumber = myCard.getCardNumber();
                            // The card number is padded to an even length, and "!!" gets its byte
                            // count in two hex digits. For example, "1234567" becomes "12345670",
                            // so l = 4 and "!!" becomes "04".
                            if (cardnumber.Length % 2 != 0)
                                cardnumber += "0";

                            cs[i] = cs[i].Replace("$$", cardnumber);
                            int l = cardnumber.Length / 2;
                            String str = l.ToString("X2");
                            cs[i] = cs[i].Replace("!!", str);

                            String labelHex;
                            // The prefix "IDKey Card " has 11 characters and cardnumber already
                            // has an even length, so the label length is odd here and the '0' is
                            // appended; for "12345670" the text converted is "IDKey Card
                            // 123456700".
                            if (("IDKey Card " + cardnumber).Length % 2 != 0)
                                labelHex = HelperClass.StringToHexString("IDKey Card " + cardnumber + "0");
                            else
                                labelHex = HelperClass.StringToHexString("IDKey Card " + cardnumber);
                            int j = labelHex.Length / 2;
                            cs[i] = cs[i].Replace(@"??", j.ToString("X2"));
                            cs[i] = cs[i].Replace(@"))", labelHex);
                            // "§§" becomes 31 + l + j + 2 and "((" two more, each as two hex
                            // digits; with l = 4 and j = 20 they become 39 and 3B.
                            cs[i] = cs[i].Replace(@"§§", (31 + l + j + 2).ToString("X2"));
                            cs[i] = cs[i].Replace(@"((", (31 + l + j + 2 + 2).ToString("X2"));
                            break;
                        }
                    }

                    s = new SmartAPDU(cs, myCard);
                    // Sent once, after the TokenInfo entry has been filled in; its result is not
                    // checked.
                    s.SendCommands();
                    List<Byte[]> tlvObjects = new List<byte[]>();
                    // Builds one TLV entry per configured key. Every entry is rebuilt and written,
                    // even when the script above failed (e.g. on a DF15 that exists already); a DF15
                    // or 4401 that is missing then fails the create below.
                    foreach (PKCS15KeyInfo key in myKeys)
                    {

                        Byte[] DFPath = HelperClass.HexStringToByte("DF084E02");
                        if (DFPath == null)
                        {
                            throw SmartCardException.InvalidConversion("SelectFilePath()");
                        }
                        else
                        {
                            if (DFPath.Length < 2)
                            {
                                throw SmartCardException.InvalidConversion("SelectFilePath()");
                            }
                        }
                        r = myCard.SelectFilePath(DFPath, eFileInfo.DFNames);
                        if (r.Success)
                            r = myCard.readBinaryFile();

                        // key1, va and vb make up the first inner sequence: the key name under tag
                        // 0C, a fixed tag 03 value and the pinid column value under tag 04.
                        Byte[] key1 = TLVObject.generateTLVObject((Byte)0x0C, SBConvert.StringToHexValues(key.Name));
                        Byte[] va = TLVObject.generateTLVObject((Byte)0x03, SBConvert.HexStringToByte("0080"));
                        Byte[] vb = TLVObject.generateTLVObject((Byte)0x04, SBConvert.HexStringToByte(key.PintoUse));
                        Byte[] key2 = TLVObject.generateTLVObject((Byte)0x04, SBConvert.HexStringToByte(key.Id));

                        Byte[] oa = TLVObject.generateTLVObject((Byte)0x03, SBConvert.HexStringToByte("0070"));
                        Byte[] ob = TLVObject.generateTLVObject((Byte)0x02, SBConvert.HexStringToByte(key.QUANEVIOId));
                        Byte[] oc = TLVObject.generateTLVObject((Byte)0x02, (Byte)0x04);
                        // A key without a SubjectKeyHash still gets a tag 04 element, with a
                        // zero-length value.
                        Byte[] od = TLVObject.generateTLVObject((Byte)0x04, key.SubjectKeyHash ?? new byte[0]);
                        // The path is "3F00", the app path hex and the private key file, wrapped
                        // in tag 04 inside tag 30. With apppath "1234" and private "5678-02" it is
                        // 3F0012345678, and a tag 02 element holding 02 is appended after the tag
                        // 30, not inside it.
                        Byte[] pathTLV = TLVObject.generateTLVObject((Byte)0x30, TLVObject.generateTLVObject((Byte)0x04, SBConvert.HexStringToByte("3F00" + SBConvert.HexValuesToHexString(key.ApplicationPathBytes) + key.PrivateKeyFile)));
                        if (key.PublicKeyRecord != "")
                        {
                            Byte[] ia = TLVObject.generateTLVObject((Byte)0x02, SBConvert.HexStringToByte(key.PublicKeyRecord));
                            pathTLV = SBConvert.Combine(pathTLV, ia);
                        }
                        Byte[] xa = TLVObject.generateTLVObject((Byte)0x02, SBConvert.HexStringToByte("0800"));
                        Byte[] p1 = TLVObject.generateTLVObject((Byte)0x30, SBConvert.Combine(key1, va, vb));
                        Byte[] p2 = TLVObject.generateTLVObject((Byte)0x30, SBConvert.Combine(key2, oa, ob));
                        Byte[] p3 = TLVObject.generateTLVObject((Byte)0xA0, TLVObject.generateTLVObject((Byte)0x30, TLVObject.generateTLVObject((Byte)0xA0, TLVObject.generateTLVObject((Byte)0x30, SBConvert.Combine(oc, od)))));
                        Byte[] p4 = TLVObject.generateTLVObject((Byte)0xA1, TLVObject.generateTLVObject((Byte)0x30, SBConvert.Combine(pathTLV, xa)));
                        // Each entry is a tag 30 holding, in order, p1 (tag 30 of name, 03, pin),
                        // p2 (tag 30 of Id, 03, QUANEVIOId), p3 (A0, 30, A0, 30 around tag 02 with
                        // 04 and the hash) and p4 (A1, then 30 around the path element, optional
                        // record and the fixed tag 02 value).
                        Byte[] tlvObject = TLVObject.generateTLVObject((Byte)0x30, SBConvert.Combine(p1, p2, p3, p4));
                        tlvObjects.Add(tlvObject);
                    }
                    // Entries are concatenated in myKeys order with nothing between them; with no
                    // keys, the array is empty.
                    Byte[] DODF06 = SBConvert.Combine(tlvObjects.ToArray());
                    r = myCard.SelectMF();
                    if (!r.Success)
                        return false;

                    // The concatenation replaces the content of file 4401 in DF15 through
                    // writeBinaryFileResize; if either select or the write fails, creation returns
                    // false.
                    Byte[] pathDODF06 = HelperClass.HexStringToByte("DF15");
                    r = myCard.SelectApplicationbyFileID(pathDODF06);
                    if (r.Success)
                    {
                        r = myCard.SelectFilebyID(new byte[] { 0x44, 0x01 });
                        if (r.Success)
                            r = myCard.writeBinaryFileResize(DODF06, new byte[] { 0x44, 0x01 });
                    }
                    if (!r.Success)
                        return false;
                }
                catch (Exception)
                {
                    // Any exception, including one raised while building the TLV entries, reports
                    // CreatePKCS15failed and returns false.
                    throwErrorNotify(this, myLanguage.getOrNot("CreatePKCS15failed"), myLanguage.getOrNot("PKCS15"));
                    return false;
                }
                finally
                {
                    myCard.EndTransaction();
                }

            }
            return true;
        }

        /// <summary>
        /// On QUANEVIO 4, the whole update is delegated to the script class with the config directory.
        /// The same NULL PIN refusal and PIN entry apply as on QUANEVIO 3.
        /// </summary>
        bool createDF15QUANEVIO4()
        {
            Byte PinIDAdmin = 0x00;
            if (myCard.getPinStatus(PinIDAdmin).NullPin)
            {
                MessageBox.Show(myLanguage.get("msgNULLPIN"), "NULL PIN");
                return false;
            }

            if (PinEnterIfNeeded(false))
            {
                return PKCS15ScriptPartsQUANEVIO4.ApplikationAktualisieren(myCard, v.PathToConfig);
            }
            return false;
        }
        /// <summary>
        /// Removes the QUANEVIO 3 layout: deletes file 544F in DF07 and DF08 where present, blanks
        /// EF_DIR records holding the AID string, then sends the removal script. Failed selects or
        /// deletes are passed over; only a failed record update or an exception returns false.
        /// </summary>
        public override bool UnInstallApp()
        {
            // QUANEVIO 4 cards return true at once, before any notice, PIN entry or reload.
            if (myCard.IsQUANEVIO4Card)
                return true;
            throwInfoNotify(this, myLanguage.getOrNot("DeleteButton"), myLanguage.getOrNot("PKCS15"));
            // Declining PIN entry skips all card work but still reloads, reports Deleted and
            // returns true.
            if (PinEnterIfNeeded(false))
            {
                try
                {
                    myCard.BeginTransaction();
                    string[] cs;
                    SmartAPDU s;
                    CardResponse r = null;

                    r = myCard.SelectMF();
                    if (!r.Success)
                        return false;
                    //df0700
                    r = myCard.SelectApplicationbyFileID(new byte[] { 0xDF, 0x07 });
                    if (r.Success)
                    {
                        //544F
                        r = myCard.SelectFilebyID(new byte[] { 0x54, 0x4F });
                        if (r.Success)
                            r = myCard.deleteFile(); //544F anwaehlbar
                    }
                    r = myCard.SelectMF();
                    if (r.Success)
                    {
                        //df0800
                        r = myCard.SelectApplicationbyFileID(new byte[] { 0xDF, 0x08 });
                        if (r.Success)
                        {
                            //544F
                            r = myCard.SelectFilebyID(new byte[] { 0x54, 0x4F });
                            if (r.Success)
                                r = myCard.deleteFile();//544F anwaehlbar
                        }
                    }
                    r = myCard.SelectMF();
                    if (r.Success)
                    {
                        //3F002F00 Anwaehlbar (EF_DIR) 

                        r = myCard.SelectFilebyID(new byte[] { 0x2F, 0x00 });
                        if (r.Success)
                        {
                            int i = 1;

                            do
                            {
                                r = myCard.readRecord(i);
                                if (r.Success)
                                {
                                    // The scan continues after a match, so each matching record is
                                    // blanked in turn until a read fails.
                                    if (r.ResponseHexString.IndexOf("A000000063504B43532D313550") >= 0)
                                    {
                                        // The record is blanked to an empty 61 00 template rather
                                        // than removed; createDF15QUANEVIO3 later looks for this
                                        // template to reuse the slot.
                                        byte[] appinfodo = new byte[2] { 0x61, 0x00 };
                                        r = myCard.SelectFilebyID(new byte[] { 0x2F, 0x00 });
                                        r = myCard.updateRecord(i, appinfodo);
                                        if (!r.Success)
                                            return false;
                                    }
                                }
                                i++;
                            } while (r != null && r.Success);
                        }
                    }
                    cs = PKCS15ScriptPartsQUANEVIO3.ApplikationLoeschen();
                    s = new SmartAPDU(cs, myCard);
                    // The result of the removal script is not checked, and the method goes on to
                    // report success.
                    s.SendCommands();
                }
                catch (Exception)
                {
                    // An exception returns false before the reload and the Deleted notice.
                    return false;
                }
                finally
                {
                    myCard.EndTransaction();
                }
            }
            throwGlobalCardControl(this, GlobalCardControlArgs.ReloadCardControlCode(this.Name, myTopNode.Name));
            throwInfoNotify(this, myLanguage.getOrNot("Deleted"), myLanguage.getOrNot("PKCS15"));
            return true;
        }
        #endregion

    }
}
