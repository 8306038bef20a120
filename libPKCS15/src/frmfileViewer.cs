/*
 * Shows details of one card file, or of a directory when no file ID is given, in a modal tabbed
 * dialog. The FCP is fetched from the card once, on the first call of tcMain_SelectedIndexChanged.
 * The constructor makes that call itself, so the first tab is filled at once. Later tab changes
 * build each page from that cached FCP. The content tab reads data through the selection made
 * while fetching the FCP, and RecordScroll_Scroll swaps the shown record when the user steps
 * through a record file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using libSmartCard;
using libPCSC;
using libSmartCard.Types;
using libInterface;
using libSmartCard.UI;


namespace libPKCS15
{
    public partial class frmfileViewer : Form
    {
        /// <summary>
        /// Card connection passed in by the caller; the read calls below pass no file ID and rely
        /// on the selection made while fileFCP was loaded.
        /// </summary>
        SmartCard myCard;
        /// <summary>
        /// Directory file ID; an empty value means the MF is selected as parent instead.
        /// </summary>
        string aFid;
        /// <summary>
        /// Null until the first handler call loads it; it is never reloaded after that.
        /// </summary>
        FCP fileFCP = null;
        /// <summary>
        /// The single hex view on the content tab, created on the first content read and then
        /// refilled through ReloadData.
        /// </summary>
        ucHexView CurrentRecordView;
        string Fid = "";
        /// <summary>
        /// True when a file ID was given, choosing file details over directory details and keeping
        /// the content tab.
        /// </summary>
        bool fileView = false;
        
        Languages myLanguage;
        
        public frmfileViewer(SmartCard Card, string AFID, string FID, Languages l)
        {
            InitializeComponent();
            myLanguage = l;
            myCard = Card;
            aFid = AFID;
            // An empty file ID switches to directory mode, which has no content to read, so the
            // content tab is removed.
            if (FID != "")
            {
                fileView = true;
                Fid = FID;
                this.Text = "File Details " + FID;
            }
            else 
            {
                this.Text = "Directory Details " + AFID;
                tcMain.TabPages.Remove(tpContent);
            }
            // Loads the FCP and builds the properties page, the selected tab at start; the handler
            // ignores its sender and event arguments.
            tcMain_SelectedIndexChanged(this , null);
        }

        private void bExit_Click(object sender, EventArgs e)
        {
            // Assigning DialogResult closes the dialog when it is shown modally, and the caller
            // receives OK.
            this.DialogResult = DialogResult.OK;
        }

        private void tcMain_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Each branch selects the parent first: the application, or the MF when there is none.
            // Only then does it select the target with FCP output requested.
            if (fileFCP == null)
            {
                if (fileView)
                {
                    if (aFid != "")
                    {
                        myCard.SelectApplicationbyFileID(aFid, eFileInfo.fiNone);
                    }
                    else
                    {
                        myCard.SelectMF();
                    } 
                        // Only this selection asks for FCP data; the parent was selected with
                        // fiNone.
                        fileFCP = myCard.getFCPFromData(myCard.SelectFilebyID(Fid, eFileInfo.fiFCP).Response);
                }
                else
                {
                    myCard.SelectMF();
                    // For a directory, the FCP comes from selecting the application itself,
                    // starting from the MF.
                    fileFCP = myCard.getFCPFromData(myCard.SelectApplicationbyFileID(aFid, eFileInfo.fiFCP).Response); 
                }
            }

            // A page is built on its first showing only; the FCP does not change, so it is kept.
            if (tcMain.SelectedTab == tpProperties && tpProperties.Controls.Count == 0)
            {
                if (fileView)
                {
                    ucParamsView paramPage = new libInterface.ucParamsView("File Details", new mL(myLanguage));
                    paramPage.addKey("FileID", fileFCP.FileIDAsString);
                    paramPage.addKey("Type", fileFCP.FileTypeAsString);
                    paramPage.addKey("Size", fileFCP.FileSize.ToString());
                    paramPage.addKey("Binary", fileFCP.isBinaryFile);
                    paramPage.addKey("Record", fileFCP.isRecord);
                    // Record size and count are listed only for record files.
                    if (fileFCP.isRecord)
                    {
                        paramPage.addKey("Record Size", fileFCP.RecordSize.ToString());
                        paramPage.addKey("Records max.", fileFCP.RecordCount.ToString());
                    }
                    paramPage.addKey("KeyFile", fileFCP.isKeyFile);
                    paramPage.addKey("PasswordFile", fileFCP.isPasswordFile);
                    paramPage.addKey("LifeCycleStatus", fileFCP.LifeCycleAsString);
                    paramPage.addKey("Short EF", fileFCP.ShortEFAsString);
                    paramPage.addKey("Type", fileFCP.TypeAsString);
                    paramPage.Parent = tpProperties;
                    paramPage.Dock = DockStyle.Fill;
                }
                else 
                {
                    ucParamsView paramPage = new libInterface.ucParamsView("File Details", new mL(myLanguage));
                    paramPage.addKey("AID", fileFCP.AIDAsString);
                    paramPage.addKey("FileID", fileFCP.FileIDAsString);
                    paramPage.addKey("Type", fileFCP.FileTypeAsString);
                    paramPage.addKey("LifeCycleStatus", fileFCP.LifeCycleAsString);
                    paramPage.Parent = tpProperties;
                    paramPage.Dock = DockStyle.Fill;
                }
            }
            else if (tcMain.SelectedTab == tpFCP && tpFCP.Controls.Count == 0)
            {
                ucHexView fcpPage = new libInterface.ucHexView("File Control Parameter", fileFCP.DATA, myLanguage);
                fcpPage.Parent = tpFCP;
                fcpPage.Dock = DockStyle.Fill;
            }
            else if (tcMain.SelectedTab == tpAccess && tpAccess.Controls.Count == 0)
            {
                byte[] d = null;
                // A file without access rules yields a null array, which is handed to the hex view
                // unchanged.
                if (fileFCP.AccessRules != null)
                    d = fileFCP.AccessRules.DATA;
                ucHexView fcpPage = new libInterface.ucHexView("Access Rights", d , myLanguage);
                fcpPage.Parent = tpAccess;
                fcpPage.Dock = DockStyle.Fill;
            }
            else if (tcMain.SelectedTab == tpContent && fileView == true)
            {
                byte[] TmpData = null;
                String Header = "Inhalt";
                if (fileFCP.isRecord == true)
                {
                    // Record 1 is read once to test readability, and again to get its data.
                    if (myCard.readRecord(1).Success)
                    {
                        Header += " Record 1";
                        // With LargeChange 2, a scroll bar's highest user value is Maximum minus
                        // 1. So for RecordCount 5, a Maximum of 6 lets the user pick records 1 to
                        // 5.
                        RecordScroll.Maximum = fileFCP.RecordCount + 1;
                        TmpData = myCard.readRecord(1).Response;
                    }
                    else
                    {
                        // An unreadable record file hides the scroll bar and shows a
                        // not-readable-in-current-card-state message with no data.
                        RecordScroll.Visible = false;
                        Header = "File ist im aktuellen Kartenstatus nicht lesbar !";
                        TmpData = null;
                    }
                }
                else
                {
                    // Non-record files have no records to step through.
                    RecordScroll.Visible = false;
                    // A read with argument 1 serves as the readability test before the full read
                    // without arguments.
                    if (myCard.readBinaryFile(1).Success)
                    {
                        TmpData = myCard.readBinaryFile().Response;
                    }
                    else
                    {
                        Header = "File ist im aktuellen Kartenstatus nicht lesbar !";
                        TmpData = null;
                    }
                }
                // Both this path and the scroll handler create the view only when it is missing,
                // so only one view is placed on the page.
                if (CurrentRecordView == null)
                {
                    CurrentRecordView = new ucHexView(Header, TmpData, myLanguage);
                    CurrentRecordView.Parent = tpContent;
                    CurrentRecordView.Dock = DockStyle.Fill;
                    CurrentRecordView.BringToFront();
                }
                else
                {
                    CurrentRecordView.ReloadData(Header, TmpData);
                }
            }
        }

        /// <summary>
        /// Shows the record at the scroll bar's value, which starts at 1 because Minimum is 1. The
        /// read's Response is passed to the view as it is.
        /// </summary>
        private void RecordScroll_Scroll(object sender, ScrollEventArgs e)
        {
            byte[] TmpData = null;
            int i = RecordScroll.Value;
            string Header = "Inhalt Record " + i;
            TmpData = myCard.readRecord(i).Response;
            // Same create-or-reload step as on the content tab.
            if (CurrentRecordView == null)
            {
                CurrentRecordView = new ucHexView(Header, TmpData, myLanguage);
                CurrentRecordView.Parent = tpContent;
                CurrentRecordView.Dock = DockStyle.Fill;
                CurrentRecordView.BringToFront();
            }
            else
            {
                CurrentRecordView.ReloadData(Header, TmpData);
            }
        }
    }
}
