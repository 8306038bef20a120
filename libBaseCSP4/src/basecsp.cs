/*
 * Provides a smart-card management plugin for QUANEVIO 4 cards that builds a tree of four view
 * nodes. When a node is selected, the plugin reads fresh data from the card through quanevioVFS
 * and hands a matching user control to the host. Initialize creates the top node and fills it
 * through RefreshData, and RefreshData sets quanevioVFS.AIDCSP before any view reads the card.
 * mlBase supplies the German and English UI strings, keyed by name.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using libInterface;
using Microsoft.Win32;
using libSmartCard;
using libSmartCard.Utility;

namespace libBaseCSP4
{
    public class mlBase : libSmartCard.UI.mL
    {
        public mlBase(libSmartCard.UI.Languages l) : base(l)
        {
            // Each row holds a lookup key, then the German text, then the English text.
            sData = new string[,] {
                {"pInactive","Plugin ist nicht aktiv. Modul ist ggf. für ihre SmartCard nicht verfügbar oder es ist ein Fehler beim Laden aufgetreten", "Plugin is deactivated. Maybe this plugin does not work with this smartcard or an error occured while initiating the plugin"},
                {"MapFileNode","Belegungsübersicht", "Map File View"},
                {"ContainerInfo", "Container Informationen", "Container informations" },
                {"bSetDefault", "Default", "Default" },
                {"bDelete", "Container löschen", "Delete Container" },
                {"bCert", "Zertifikat", "Certificate" },
                {"bRenewCert", "Erneuern", "Renew" },
                {"bShowCert", "Anzeigen", "Show" },
                {"bDeleteCert", "Löschen", "Delete" },
                {"CSPRefresh", "CSP Daten zurückgesetzt", "CSP data reset success" },
                { "GenSuccess", "Erfolgreich", "Success" },
                { "ClearGlobalCache", "Cache erfolgreich gelöscht", "Success" }
            };
        }
    }

    [Plugin]
    public class libBaseCSP4 : PlugInPin
    {
        public override Type getType() { return typeof(libBaseCSP4); }

        /// <summary>
        /// LNG is always created for German, and its Language is what the default branch passes to
        /// ucContainerHandling.
        /// </summary>
        private mlBase LNG = new mlBase(libSmartCard.UI.Languages.DE);
        /// <summary>
        /// Starts as 46 empty slots and is replaced by whatever readContainerInfo returns each time
        /// the MapFile or TSECFile node is selected.
        /// </summary>
        private MiniDriverContainerInfo[] myContainer = new MiniDriverContainerInfo[46];
        private List<FileEntry> myFileEntries = new List<FileEntry>();

        public libBaseCSP4() : base("SmartCard BaseCSP 4", "Management der Karte für den BaseCSP.", @"basecsp4.rtf", "pInactive", 910, "Access.png", new libSmartCard.UI.mL(libSmartCard.UI.Languages.DE)) { }

        /// <summary>
        /// The checks run in order and stop at the first failure, so base.Initialize is skipped for
        /// cards that are not QUANEVIO 4. The tree is built only when v contains the CSP AID, and
        /// initialized is set to true only on full success.
        /// </summary>
        public override bool Initialize(SmartCard s, VersionInformation ver)
        {
            if (!s.IsQUANEVIO4Card) return false;
            if (!base.Initialize(s, ver)) return false;
            if (!v.ContainsAID(CSP.AIDCSP11)) return false;
            //set your own ui elements and reset informactions on the card
            createStandardTopNode(); //creates the top node
            RefreshData();
            return initialized = true;
        }


        public override bool NodeSelected(TreeNode t)
        {
            // When the base class accepts the node, the child list is rebuilt and true is
            // returned. Nodes that fail isDirectChild return false, and any other node is routed
            // by its Name.
            if (base.NodeSelected(t))
            {
                RefreshData();
                return true;
            }
            else if (!isDirectChild(t)) return false;

            //uebergebe den Namen der Node. Der Name ist in den Subrountinen immer unterschiedlich und kann verwendet werden
            //um und dort bei bedarf noch tiefer auf die Gegebenheiten einzugehen

            //Hier muss überprüft werden um welche Node es sich handelt.
            switch (t.Name)
            {
                case "MapFile":
                    ucMapFileView mfv = new ucMapFileView(v, this);
                    //Lese doch lieber das Container Info Nochmial von der Karte !
                    myContainer = quanevioVFS.readContainerInfo(myCard);
                    if (myContainer == null) return false;
                    mfv.LoadData(myContainer, myCard, t.Name);
                    base.throwUserControlChanged(this, new UserControlChangedArgs(mfv));
                    break;
                case "TSECFile"://Label ist quanevio spezifisch
                    ucTSECFileView tsecf = new ucTSECFileView(v, this);
                    myContainer = quanevioVFS.readContainerInfo(myCard);
                    if (myContainer == null) return false;
                    tsecf.LoadData(myContainer, myCard, t.Name);
                    base.throwUserControlChanged(this, new UserControlChangedArgs(tsecf));
                    break;
                case "FileSystem":
                    ucFileSystem ufs = new ucFileSystem(v, this);
                    // The file list is re-read on each selection and kept in myFileEntries before
                    // being passed on as an array.
                    myFileEntries = quanevioVFS.ListAllFileEntries(myCard);
                    ufs.LoadData(myFileEntries.ToArray(), myCard, t.Name);
                    base.throwUserControlChanged(this, new UserControlChangedArgs(ufs));
                    break;
                case "CSPConfig":
                    ucCSPConfig ucs = new ucCSPConfig(this, myCard, v);
                    base.throwUserControlChanged(this, new UserControlChangedArgs(ucs));
                    break;

                // Any other name is treated as a container node whose Tag holds a ContainerInfo;
                // the cast throws if Tag holds some other type.
                default:
                    ucContainerHandling ch = new ucContainerHandling(LNG.Language, this);
                    ch.LoadData((ContainerInfo)t.Tag, myCard, t.Name);
                    base.throwUserControlChanged(this, new UserControlChangedArgs(ch));
                    break;
            }

            return true;
        }

        public override void RefreshData()
        {
            // Returns early until createStandardTopNode has set myTopNode. The second argument of
            // each addChildNode call is the node name that the NodeSelected switch matches on.
            if (myTopNode == null) return;
            myTopNode.Nodes.Clear();
            if (myCard.IsQUANEVIO4Card)
            {
                // The AID is set before any view reads through quanevioVFS.
                quanevioVFS.AIDCSP = CSP.AIDCSP11;
            }
            base.addChildNode("MiniDriverQUANEVIO Info", "CSPConfig", "Computer.png", "");
            base.addChildNode("Containerübersicht", "MapFile", "Card file.png", "");
            base.addChildNode("Filesystem Viewer", "FileSystem", "Card file.png", "");
            base.addChildNode("TSEC Mapfile Viewer", "TSECFile", "Card file.png", "");
        }

        public override bool isCompatible()
        {
            // Compatibility depends on an exact match of the card type string, a separate test
            // from the IsQUANEVIO4Card check in Initialize.
            return myCard.getCardType() == "QUANEVIO 4 IDLM";
        }
        public override bool isInstalled() => true;

        /// <summary>
        /// Both install actions return false without doing anything.
        /// </summary>
        public override bool InstallApp() => false;
        public override bool UnInstallApp() => false;
    }
}
