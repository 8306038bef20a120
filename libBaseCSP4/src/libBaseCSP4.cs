/*
 * Adds a card-management branch to the plugin tree for one card type and opens a view for
 * whichever child node is picked. Initialize checks the card type, base setup and the CSP11
 * application, then builds the top node and calls RefreshData, which clears and re-adds four fixed
 * child nodes. NodeSelected turns a click on a direct child into a view control, reading container
 * or file data from the card through quanevioVFS on each click, and hands the control on via
 * throwUserControlChanged. The plugin cannot be installed or removed here: isInstalled returns
 * true and both install methods return false.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using libInterface;


using libSmartCard;
using libSmartCard.UI;
using libSmartCard.Utility;

using System.Security.Cryptography.X509Certificates;

namespace libBaseCSP4
{
    [Plugin]
    public class libBaseCSP4 : PlugInPin
    {
        public override Type getType()
        {
            return typeof(libBaseCSP4);
        }

        /// <summary>
        /// German text table, passed only to the container handling view in the default branch of
        /// NodeSelected.
        /// </summary>
        mlBase LNG = new mlBase(Languages.Deutsch);
        /// <summary>
        /// Replaced by every map or TSEC read in NodeSelected, so the initial array is not what the
        /// views receive.
        /// </summary>
        MiniDriverContainerInfo[] myContainer = new MiniDriverContainerInfo[46];
        /// <summary>
        /// Holds the entry list from the last file system read; it is replaced on each selection.
        /// </summary>
        List<FileEntry> myFileEntries = new List<FileEntry>();

        /// <summary>
        /// "pInactive" is the key of the inactive-plugin message in mlBase's table.
        /// </summary>
        public libBaseCSP4() : base("SmartCard BaseCSP 4", "Management der Karte für den BaseCSP.", "basecsp4.rtf", "pInactive", 910, "Access.png", new mlBase(Languages.Deutsch))
        {
        }

        /// <summary>
        /// Returns false, and leaves initialized unset, unless the card is QUANEVIO 4, base setup
        /// succeeds and the CSP11 application is present. Nodes are built only after all three
        /// checks pass.
        /// </summary>
        public override bool Initialize(SmartCard s, VersionInformation ver)
        {
            if (!s.IsQUANEVIO4Card)
            {
                return false;
            }

            if (!base.Initialize(s, ver))
                return false;

            if (!v.ContainsAID(CSP.AIDCSP11))
                return false;

            // The top node must exist first, because RefreshData returns at once while myTopNode
            // is null.
            createStandardTopNode();

            RefreshData();

            return initialized = true;
        }

        public override bool NodeSelected(TreeNode t)
        {
            // check if this is standard node
            if (base.NodeSelected(t))
            {
                // Base handled the click, so the four children are cleared and rebuilt.
                RefreshData();
                return true;
            }

            // Any node that is not a direct child returns false without opening a view.
            if (!isDirectChild(t)) return false;

            switch (t.Name)
            {
                case "MapFile":

                    ucMapFileView ucMV = new ucMapFileView(v, this);

                    // Container info is read fresh from the card on each click. A null result
                    // returns false and no view is shown.
                    myContainer = quanevioVFS.readContainerInfo(myCard);
                    if (myContainer == null)
                        return false;

                    ucMV.LoadData(myContainer, myCard, t.Name); 
                    throwUserControlChanged(this, new UserControlChangedArgs(ucMV));

                    break;
                case "TSECFile":

                        ucTSECFileView ucTSEC = new ucTSECFileView(v, this);

                        myContainer = quanevioVFS.readContainerInfo(myCard);
                        if (myContainer == null)
                            return false;

                        ucTSEC.LoadData(myContainer, myCard, t.Name);
                        throwUserControlChanged(this, new UserControlChangedArgs(ucTSEC));

                    break;

                case "FileSystem":
                    ucFileSystem ucFS = new ucFileSystem(v, this);
                    // Reads every file entry anew; ToArray gives the view an array copy of the
                    // list.
                    myFileEntries = quanevioVFS.ListAllFileEntries(myCard);
                    ucFS.LoadData(myFileEntries.ToArray(), myCard, t.Name);
                    throwUserControlChanged(this, new UserControlChangedArgs(ucFS));
                    break;

                case "CSPConfig":
                    ucCSPConfig ucCSP = new ucCSPConfig(this, myCard, v);
                    throwUserControlChanged(this, new UserControlChangedArgs(ucCSP));
                    break;
                default:
                    // Any other child name lands here. Its Tag must hold a ContainerInfo, or the
                    // cast throws.
                    ucContainerHandling ucCI = new ucContainerHandling(LNG, this);
                    ucCI.LoadData((ContainerInfo)t.Tag, myCard, t.Name);
                    throwUserControlChanged(this, new UserControlChangedArgs(ucCI));
                    break;
            }

            return true;
        }

        public override void RefreshData()
        {
            if (myTopNode == null)
                return;

            // Clearing first keeps repeated refreshes from adding the four nodes twice.
            myTopNode.Nodes.Clear();

            if (myCard.IsQUANEVIO4Card)
            {
                // The application identifier is set before any child view is opened, so later
                // reads through quanevioVFS use it.
                quanevioVFS.AIDCSP = CSP.AIDCSP11;
            }

            addChildNode("MiniDriverQUANEVIO Info", "CSPConfig", "Computer.png", "");

            addChildNode("Containerübersicht", "MapFile", "Card file.png", "");
            addChildNode("Filesystem Viewer", "FileSystem", "Card file.png", "");
            addChildNode("TSEC Mapfile Viewer", "TSECFile", "Card file.png", "");

        }

        public override bool isCompatible()
        {
            // An exact, case-sensitive match against the card type string.
            return myCard.getCardType() == "QUANEVIO 4 IDLM";
        }

        public override bool isInstalled()
        {
            return true;
        }

        public override bool InstallApp()
        {
            return false;
        }

        public override bool UnInstallApp()
        {
            return false;
        }

    }
}
