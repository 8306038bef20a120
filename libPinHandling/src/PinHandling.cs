/*
 * Shows a smart card's PINs and challenge-response keys as a tree under the plugin's top node, and
 * opens an editing control when one of them is chosen. Initialize builds the top node and calls
 * RefreshData. RefreshData reads the PIN definitions from an XML file into a GlobalPins object,
 * queries each PIN's status inside one card transaction and picks an icon from that status. Global
 * PINs also get a toolbar button that opens the same control as selecting their tree node.
 * PinChanged turns the results of actions in that control into global card events, and
 * GlobalCardControlEvent updates a PIN node's icon when such an event arrives. The shared state is
 * myGlobals, which RefreshData replaces and DeActivate clears.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using libInterface;
using libSmartCard;
using libSmartCard.UI;
using libSmartCard.Utility;

namespace libPinHandling
{
    [Plugin()]
    public class PinHandling : PlugInBase
    {
        /// <summary>
        /// Image keys for the three PIN states. RefreshData sets them on nodes and buttons, and
        /// GlobalCardControlEvent swaps them when later events arrive.
        /// </summary>
        static string ImagePinOK = "Apply key.png";
        static string ImagePinNULL = "Key status.png";
        static string ImagePinLocked = "Delete Key.png";

        public override Type getType()
        {
            return (typeof(PinHandling));
        }

        /// <summary>
        /// The first four strings are keys of the mlPinHandling table, which is built for English
        /// here.
        /// </summary>
        public PinHandling()
            : base("PinHandling", "pDescription", "pHelpDoc", "pInactive",
            100, "Locked User.png", new mlPinHandling(Languages.en))
        {
        }


        /// <summary>
        /// Drops the PIN definitions, so getPinInfoByName returns null until RefreshData runs
        /// again.
        /// </summary>
        public override void DeActivate()
        {
            base.DeActivate();
            myGlobals = null;
        }


        /// <summary>
        /// Returns false without building anything if base initialization fails. The top node must
        /// exist before RefreshData runs, because RefreshData returns early while myTopNode is
        /// null.
        /// </summary>
        public override bool Initialize(SmartCard s, VersionInformation ver)
        {
            if (!base.Initialize(s, ver))
                return false;

            createStandardTopNode();
            RefreshData();
            updateLanguage();
            return (initialized = true);
        }

        /// <summary>
        /// Handles the toolbar buttons that RefreshData creates for global PINs. Each button's Name
        /// is the PIN name, so the sender alone identifies the PIN. Nothing is shown if the name
        /// matches no definition.
        /// </summary>
        private void bPinManage_Click(object sender, EventArgs e)
        {
            ucPinHandling lo = new ucPinHandling(this);
            PinInfo pi = myGlobals.getPinInfoByPinName(((ToolStripButton)sender).Name);
            if (pi != null)
            {
                lo.LoadData(pi, myCard);
                throwUserControlChanged(this, new UserControlChangedArgs(lo));
            }
        }


        /// <summary>
        /// Rebuilds the tree from scratch on every call. Without a top node nothing happens;
        /// without a card the old child nodes are removed and the tree stays empty.
        /// </summary>
        public override void RefreshData()
        {
            if (myTopNode == null) return;
            myTopNode.Nodes.Clear();

            if (myCard == null)
                return;

            try
            {
                DataSet pinInfo = new DataSet();
                // The definitions file is read from the configured folder on every refresh, so
                // edits to it take effect on the next call. A missing or malformed file lands in
                // the catch block below.
                pinInfo.ReadXml(v.PathToConfig + "libPinHandling.xml");
                myGlobals = new GlobalPins(pinInfo, v.Applications.ToArray(), v.QuanevioMajorVersion, v.QuanevioMinorVersion);

                // Buttons from the previous refresh are discarded before new ones are built for
                // the global PINs found this time.
                myItems.Clear();
                // All status queries of this refresh run inside one card transaction, which the
                // finally block closes.
                myCard.BeginTransaction();
                // Remembers the application of the first global PIN processed; later global PINs
                // are limited to that one application.
                string lastApp = "";

                if (myGlobals != null)
                {
                    // Pins holen
                    foreach (PinInfo p in myGlobals.Pins)
                    {
                        // Non-global PINs are always processed. Global PINs pass only while
                        // lastApp is empty or equals their application. For global PINs of app A,
                        // then B, then A: the first sets lastApp to A, the B entry is skipped and
                        // the second A entry is kept.
                        if (!p.GlobalPin || (lastApp == "" || lastApp == p.AppName))
                        {
                            TreeNode myAppNode = myTopNode;
                            // A non-global PIN lives inside an application, so that application is
                            // selected first. Its node goes under a folder node named after the
                            // application, created on first use. Global PINs hang directly under
                            // the top node.
                            if (!p.GlobalPin)
                            {
                                CardResponse r = myCard.SelectApplicationbyAppID(p.AID);

                                if (myTopNode.Nodes[p.AppName] != null)
                                    myAppNode = myTopNode.Nodes[p.AppName];
                                else
                                {
                                    TreeNode nAppNode = new TreeNode(p.AppName);
                                    nAppNode.Name = p.AppName;
                                    nAppNode.Tag = Name;
                                    nAppNode.SelectedImageKey = nAppNode.ImageKey = "User folder v2.png";
                                    myAppNode = nAppNode;
                                    myTopNode.Nodes.Add(nAppNode);
                                }
                            }
                            else lastApp = p.AppName;

                            // Only PINs the card reports as found get a node. A null status skips
                            // the PIN entirely, including the reset check below.
                            PinStatus pS = myCard.getPinStatus(p.IDAsByte);
                            if (pS != null)
                            {
                                if (pS.Found)
                                {
                                    TreeNode nPinNode = new TreeNode(p.Name);
                                    nPinNode.Name = p.Name;

                                    // The null-PIN state takes precedence over locked, and locked
                                    // takes precedence over the normal icon.
                                    if (pS.NullPin)
                                        nPinNode.SelectedImageKey = nPinNode.ImageKey = ImagePinNULL;
                                    else if (pS.Locked)
                                        nPinNode.SelectedImageKey = nPinNode.ImageKey = ImagePinLocked;
                                    else nPinNode.SelectedImageKey = nPinNode.ImageKey = ImagePinOK;

                                    myAppNode.Nodes.Add(nPinNode);

                                    // Toolstripbutton erstellen for Preferences Button
                                    if (p.GlobalPin)
                                    {
                                        // The button's Name is the PIN name, which
                                        // bPinManage_Click looks up. The button reuses the node's
                                        // icon key.
                                        ToolStripButton but = new ToolStripButton(p.Name, null, bPinManage_Click, p.Name);
                                        but.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                                        but.TextImageRelation = TextImageRelation.ImageAboveText;
                                        but.ImageScaling = ToolStripItemImageScaling.None;
                                        but.ImageKey = nPinNode.ImageKey;
                                        but.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
                                        myItems.Add(but);
                                    }
                                }

                                // If the PIN named as this PIN's reset credential is not found on
                                // the card, the reset reference is cleared in the shared
                                // definition. It stays cleared for as long as this GlobalPins
                                // instance is kept.
                                if (p.ResetBy != "")
                                {
                                    PinStatus pR = myCard.getPinStatus(p.ResetByAsByte);
                                    if (pR != null && !pR.Found)
                                    {
                                        p.ResetBy = "";
                                        p.ResetbyName = "";
                                    }
                                }
                            }
                        }
                    }

                    // CRKeys holen
                    if (myGlobals.GlobalCRKeys != null)
                    {
                        // Challenge-response keys become leaf nodes under the top node without any
                        // card query; the key's name serves as both node text and node key.
                        foreach (CRKeyInfo CRKey in myGlobals.GlobalCRKeys)
                        {
                            addChildNode(CRKey.Name, CRKey.Name, "Key and lock.png", "");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // On any failure the partly built tree is removed, the message is shown with the
                // plugin name in the caption, and the card connection is re-established.
                myTopNode.Nodes.Clear();
                MessageBox.Show(e.Message, Name + "-Plugin", MessageBoxButtons.OK, MessageBoxIcon.Error);
                myCard.Reconnect();
            }
            finally
            {
                myCard.EndTransaction();
            }
        }

        /// <summary>
        /// Receives a PIN and the outcome of an action on it. Login and unlock are forwarded as the
        /// matching global events. For a wrong entry the card is asked again for the PIN status,
        /// selecting the application first for non-global PINs, so a PIN that this try has locked
        /// is reported as locked rather than as a wrong try. Exceptions raised here are swallowed,
        /// and no event is sent.
        /// </summary>
        public void PinChanged(PinInfo p, ControlCode c)
        {
            try
            {
                if (myCard != null)
                {
                    if (c == ControlCode.ControlPinLogin)
                        throwGlobalCardControl(this, GlobalCardControlArgs.PinLogin(Name, myCard.Reader, p.AppName, p.ID, p.Name, p.GlobalPin));
                    
                    else if (c == ControlCode.ControlPinWrong)
                    {
                        if (!p.GlobalPin)
                            myCard.SelectApplicationbyAppID(p.AID);

                        PinStatus pS = myCard.getPinStatus(p.IDAsByte);

                        if (pS.Locked)
                            throwGlobalCardControl(this, GlobalCardControlArgs.PinLocked(Name, myCard.Reader, p.AppName, p.ID, p.Name, p.GlobalPin));
                        else
                            throwGlobalCardControl(this, GlobalCardControlArgs.PinWrongTry(Name, myCard.Reader, p.AppName, p.ID, p.Name, p.GlobalPin));
                    }

                    else if (c == ControlCode.ControlPinUnLock)
                        throwGlobalCardControl(this, GlobalCardControlArgs.PinUnLocked(Name, myCard.Reader, p.AppName, p.ID, p.Name, p.GlobalPin));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reacts to lock, unlock and wrong-try events by setting the matching icon on the named
        /// PIN node and selecting that node; a wrong try keeps the normal icon. Any other event
        /// returns at once without touching the tree.
        /// </summary>
        public override void GlobalCardControlEvent(GlobalCardControlArgs args)
        {
            string nImage = ImagePinOK;
            bool changed = false;

            switch (args.Event)
            {
                case ControlCode.ControlPinLocked:
                    nImage = ImagePinLocked;
                    changed = true;
                    break;
                case ControlCode.ControlPinUnLock:
                    nImage = ImagePinOK;
                    changed = true;
                    break;
                case ControlCode.ControlPinWrong:
                    nImage = ImagePinOK;
                    changed = true;
                    break;
                default:
                    nImage = ImagePinOK;
                    return;
            }

            if (changed)
            {
                // Parameters are read from the event by name. Global PINs are searched directly
                // under the top node; other PINs are searched under the child node whose name
                // equals the AID value. Nothing changes if either node is absent.
                string AID = args.Params.Get("AID");
                string PinName = args.Params.Get("PINNAME");
                string GlobalPin = args.Params.Get("GLOBALPIN");

                if (GlobalPin.ToUpper() == "TRUE")
                {
                    if (myTopNode.Nodes[PinName] != null)
                    {
                        myTopNode.Nodes[PinName].ImageKey = myTopNode.Nodes[PinName].SelectedImageKey = nImage;
                        myTopNode.TreeView.SelectedNode = myTopNode.Nodes[PinName];
                    }
                }
                else if (myTopNode.Nodes[AID] != null && myTopNode.Nodes[AID].Nodes[PinName] != null)
                {
                    myTopNode.Nodes[AID].Nodes[PinName].ImageKey = myTopNode.Nodes[AID].Nodes[PinName].SelectedImageKey = nImage;
                    myTopNode.TreeView.SelectedNode = myTopNode.Nodes[AID].Nodes[PinName];
                }
            }

            // Forces the tree to repaint so the new icon shows at once.
            myTopNode.TreeView.Update();
        }

        /// <summary>
        /// Returns null until RefreshData has loaded definitions, and again after DeActivate.
        /// </summary>
        public PinInfo getPinInfoByName(string name)
        {
            if (myGlobals != null)
            {
                return myGlobals.getPinInfoByPinName(name);
            }
            else return null;
        }
        /// <summary>
        /// Decides from a node's depth which control to open, and returns true when one was shown.
        /// A leaf directly under the top node is treated as a global PIN if its text starts with
        /// Pin, Puk or PW, and is looked up as a challenge-response key otherwise. A node two
        /// levels down is a PIN inside an application folder. Application folders, the top node and
        /// names without a definition yield false.
        /// </summary>
        public override bool NodeSelected(TreeNode t)
        {
            if (base.NodeSelected(t)) return true;

            if (myCard == null)
                return false;

            if (t.Parent == null)
                return false;

            if (t.Parent.Name == Name)
            {
                // check for pins & puk and crkeys
                if (t.Nodes.Count <= 0)
                {
                    if (t.Text.StartsWith("Pin") || t.Text.StartsWith("Puk") || t.Text.StartsWith("PW"))
                    {
                        ucPinHandling lo = new ucPinHandling(this);
                        PinInfo pi = myGlobals.getPinInfoByPinName(t.Text);
                        if (pi != null)
                        {
                            lo.LoadData(pi, myCard);
                            throwUserControlChanged(this, new UserControlChangedArgs(lo));
                            return true;
                        }
                    }
                    else
                    {
                        ucCRKeyHandling ckeyControl = new ucCRKeyHandling(this);
                        CRKeyInfo ckeyInfo = myGlobals.getCRKeyInfoByKeyName(t.Text);
                        if (ckeyInfo != null)
                        {
                            ckeyControl.LoadData(ckeyInfo, myCard);
                            throwUserControlChanged(this, new UserControlChangedArgs(ckeyControl));
                            return true;
                        }
                    }
                }
            }
            else if (t.Parent.Parent != null && t.Parent.Parent.Name == Name)
            {
                ucPinHandling lo = new ucPinHandling(this);
                PinInfo pi = myGlobals.getPinInfoByPinName(t.Text);
                if (pi != null)
                {
                    lo.LoadData(pi, myCard);
                    throwUserControlChanged(this, new UserControlChangedArgs(lo));
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// The plugin reports itself as compatible and installed for every card, and offers no
        /// install or uninstall step.
        /// </summary>
        public override bool isCompatible()
        {
            return true;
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
