using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using libInterface;
using libPCSC;
using libSmartCard;
using libSmartCard.UI;

namespace SydaTix
{
    /// <summary>
    /// Main window: the reader menu, the card tree with one node per activated plug-in under the
    /// card node, the plug-in toolbar items and a panel for the control a plug-in raises.
    /// </summary>
    public partial class frmMain : Form
    {
        /// <summary>
        /// Name of the card node; no plug-in uses it.
        /// </summary>
        const string CardNodeName = "CardManager";
        /// <summary>
        /// Keys of the tree and toolbar images the plug-ins use. The images are blank placeholders.
        /// </summary>
        static readonly string[] ImageKeys = { "Card file.png", "Report.png", "Locked User.png", "Access.png", "Keys.png",
            "Certificate.png", "Apply Key.png", "Info.png", "Computer.png", "Key and lock.png", "User folder v2.png",
            "Key status.png", "Delete Key.png", "empty.png" };

        Languages lang = Languages.German;
        mlCardManager ml;
        CardFactory factory;
        ReaderSelectMenu readerMenu;
        plugInHandler plugins;
        SmartCard card;
        VersionInformation ver;
        TreeNode cardNode;
        TreeNode lastSelected;
        List<ToolStripItem> pluginItems = new List<ToolStripItem>();
        /// <summary>The status line that a timed notification gives way to again.</summary>
        string status = "";

        public frmMain()
        {
            InitializeComponent();
            foreach (string key in ImageKeys)
                ilIcons.Images.Add(key, new Bitmap(16, 16));
        }

        private void frmMain_Load(object sender, EventArgs e)
        {
            ml = new mlCardManager(lang);
            BuildMenus();
            UIlanguage.set(lang);
            MessageBoxes.setLanguage(lang);
            this.Text = UIlanguage.get("AppName");

            // The handlers must be in place before the plug-ins load: each plug-in takes the
            // notify delegate as it is at that moment.
            try
            {
                plugins = new plugInHandler(OnUserControlChanged, OnGlobalCardControl, OnShowNotify);
                plugins.SetLanguage(lang);
            }
            catch (Exception)
            {
                MessageBoxes.Error(ml.get("ePlugInLoad"));
            }
            Notify(ml.get("nCardManagerLoadOk"));

            try
            {
                factory = new CardFactory(!HelperClass.IsRunningOnMono());
                readerMenu = new ReaderSelectMenu(factory, OnReaderChanged, OnReaderRemoved, OnMenuUpdate, lang);
                menuStrip.Items.Insert(0, readerMenu);
                if (HelperClass.IsRunningOnMono())
                {
                    // On Mono the menu raises nothing itself: select without events and listen
                    // to manual picks here.
                    readerMenu.ReaderChanged += OnReaderChanged;
                    string reader = readerMenu.SelectFirstNoEvent();
                    if (reader != null)
                        ConnectReader(reader);
                    else
                        ShowNoCard();
                }
                else
                {
                    readerMenu.SelectFirst();
                    if (card == null)
                        ShowNoCard();
                }
            }
            catch (Exception)
            {
                MessageBoxes.Error(ml.get("eMainFormLoad"));
            }
        }

        /// <summary>
        /// No reader, or no reader holding a usable card: says so with the menu's own text.
        /// </summary>
        private void ShowNoCard()
        {
            bool anyReader = false;
            foreach (ToolStripItem i in readerMenu.DropDownItems)
                if (i.Tag is ReaderListItem) anyReader = true;
            string text = anyReader ? UIlanguage.get("ErrorReaderEmptyOrNoQUANEVIO") : UIlanguage.get("rmNotAvailable");
            ShowText(text + Environment.NewLine + ml.get("nSelectReader"));
            Notify(text);
        }

        private void ShowText(string text)
        {
            Label l = new Label();
            l.Text = text;
            l.TextAlign = ContentAlignment.MiddleCenter;
            ShowControl(l);
        }

        private void OnReaderChanged(object sender, ReaderChangeArgs e)
        {
            ConnectReader(e.Reader);
        }

        private void OnReaderRemoved(object sender, ReaderChangeArgs e)
        {
            UnloadCard();
            Notify(ml.get("nRemoved"));
        }

        private void OnMenuUpdate(object sender, ReaderChangedArgs e)
        {
        }

        /// <summary>
        /// Reads the card in the reader and builds the tree: the card node and, under it, every
        /// activated plug-in.
        /// </summary>
        private void ConnectReader(string reader)
        {
            Notify(ml.get("nReaderConnecting") + " " + reader);
            UnloadCard();
            Cursor = Cursors.WaitCursor;
            try
            {
                card = factory.getCard(reader);
                ver = new VersionInformation();
                ver.Applications = new List<Applications>(card.ListApplications());
                ver.QuanevioMajorVersion = card.getMajorVersion();
                ver.QuanevioMinorVersion = card.getMinorVersion();
                ver.PathToConfig = Path.GetDirectoryName(typeof(frmMain).Assembly.Location) + VersionInformation.Separator + "config" + VersionInformation.Separator;
                ver.UsePinPad = menu_PinPad.Checked;
                ver.ExtendedView = bExtended.Checked;
                ver.Language = lang;
                ver.Versiontype = VersionType.CardManager;

                cardNode = new TreeNode(card.getCardType() + " " + card.getCardNumber());
                cardNode.Name = CardNodeName;
                cardNode.ImageKey = cardNode.SelectedImageKey = "Card file.png";
                tvCard.Nodes.Add(cardNode);
                LoadPlugIns();
                cardNode.Expand();
                tvCard.SelectedNode = cardNode;
                Notify(ml.get("nCurrentReader") + ": " + reader + " - " + ml.get("nCardSuccess"));
            }
            catch (SmartCardException ex)
            {
                UnloadCard();
                ShowText(ml.get("eConnFailed") + Environment.NewLine + ml.get("nSelectReader"));
                new frmSmartcardException(ex).ShowDialog();
                Notify(ml.get("eConnFailed"));
            }
            catch (Exception)
            {
                UnloadCard();
                ShowText(ml.get("eConnFailed") + Environment.NewLine + ml.get("nSelectReader"));
                MessageBoxes.Error(ml.get("eConnFailed"));
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Initializes every activated plug-in for the current card; its node goes under the card
        /// node, its items onto the toolbar.
        /// </summary>
        private void LoadPlugIns()
        {
            if (plugins == null) return;
            foreach (ISmartPlugIn p in RankedPlugIns())
            {
                if (!plugins.isActivated(p)) continue;
                try
                {
                    p.Init(cardNode, pnlPlugin);
                    p.Initialize(card, ver);
                }
                catch (Exception)
                {
                    MessageBoxes.Error(ml.get("ePlugInLoad") + ": " + p.Name);
                }
            }
            plugins.SetLanguage(lang);
            RefreshItems();
        }

        /// <summary>
        /// Replaces the plug-in items on the toolbar with the ones the plug-ins hold now.
        /// </summary>
        private void RefreshItems()
        {
            foreach (ToolStripItem i in pluginItems)
                toolStrip.Items.Remove(i);
            pluginItems.Clear();
            if (plugins != null && card != null)
            {
                foreach (ISmartPlugIn p in plugins.getPlugIns())
                {
                    ToolStripItem[] items = plugins.isActivated(p) ? plugins.getItems(p) : null;
                    if (items != null)
                        pluginItems.AddRange(items);
                }
            }
            toolStrip.Items.AddRange(pluginItems.ToArray());
            toolStrip.Visible = toolStrip.Items.Count > 0;
        }

        private void UnloadCard()
        {
            // Dropped first: while the plug-ins' nodes go, no other node is selected in their place.
            tvCard.SelectedNode = null;
            if (plugins != null)
                foreach (ISmartPlugIn p in plugins.getPlugIns())
                    p.DeActivate();
            card = null;
            RefreshItems();
            tvCard.Nodes.Clear();
            cardNode = null;
            lastSelected = null;
            ShowControl(null);
        }

        private void ReloadPlugIn(string name, string nodeName)
        {
            ISmartPlugIn p = plugins.getPlugInByName(name);
            if (p == null || card == null) return;
            // The plug-in's nodes go away: select the card node first, and read the applications
            // again, since a reload means the card changed.
            tvCard.SelectedNode = cardNode;
            p.DeActivate();
            ver.Applications = new List<Applications>(card.ListApplications());
            p.Init(cardNode, pnlPlugin);
            p.Initialize(card, ver);
            p.Language = lang;
            RefreshItems();
            TreeNode[] found = cardNode.Nodes.Find(nodeName, true);
            if (found.Length > 0)
                tvCard.SelectedNode = found[0];
        }

        private void tvCard_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // plugInHandler paints the node it hands out, but never paints it back.
            if (lastSelected != null)
            {
                lastSelected.BackColor = Color.Empty;
                lastSelected.ForeColor = Color.Empty;
            }
            lastSelected = e.Node;
            if (e.Node == cardNode)
                ShowCardInfo();
            else if (plugins != null)
                plugins.NodeSelected(e.Node);
        }

        /// <summary>
        /// The card node's page: card number, card type, chip type and ATR.
        /// </summary>
        private void ShowCardInfo()
        {
            ucParamsView v = new ucParamsView(ml.get("iHeader"), ml);
            v.addKey(ml.get("iCardNumber"), card.getCardNumber());
            v.addKey(ml.get("iCardType"), card.getCardType());
            v.addKey(ml.get("iChipType"), card.getChipType());
            v.addKey(ml.get("iATR"), BitConverter.ToString(card.getATR()).Replace("-", " "));
            ShowControl(v);
        }

        private void ShowControl(Control c)
        {
            // Not disposed: a plug-in may show the same control again.
            pnlPlugin.Controls.Clear();
            if (c != null)
            {
                c.Dock = DockStyle.Fill;
                pnlPlugin.Controls.Add(c);
            }
        }

        private void OnUserControlChanged(object sender, UserControlChangedArgs e)
        {
            if (InvokeRequired)
                BeginInvoke(new Action(() => ShowControl(e.Control)));
            else
                ShowControl(e.Control);
        }

        private void OnGlobalCardControl(object sender, GlobalCardControlArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new Action(() => OnGlobalCardControl(sender, e)));
                return;
            }
            switch (e.Event)
            {
                case ControlCode.WaitCursor:
                    Cursor = Cursors.WaitCursor;
                    break;
                case ControlCode.DefaultCursor:
                    Cursor = Cursors.Default;
                    break;
                case ControlCode.pluginConfigChanged:
                    if (card != null)
                        ConnectReader(card.Reader);
                    break;
                case ControlCode.ReloadCard:
                    ReloadPlugIn(e.Params.Get("PLUGIN"), e.Params.Get("NODE"));
                    break;
            }
            if (plugins != null)
                foreach (ISmartPlugIn p in plugins.getPlugIns())
                    p.GlobalCardControlEvent(e);
        }

        private void OnShowNotify(object sender, NotifyShowEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => OnShowNotify(sender, e)));
                return;
            }
            Notify(e.Title + ": " + string.Join(" ", e.Lines), e.Timeout);
            lNotify.Image = (e.Image == NotifyImages.Error ? SystemIcons.Error : SystemIcons.Information).ToBitmap();
        }

        /// <summary>
        /// Shows a message in the status bar; with a timeout it gives way to the last message
        /// without one after that many ms.
        /// </summary>
        private void Notify(string text, int timeout = 0)
        {
            lNotify.Image = null;
            lNotify.Text = text;
            tNotify.Stop();
            if (timeout > 0)
            {
                tNotify.Interval = timeout;
                tNotify.Start();
            }
            else
                status = text;
        }

        private void tNotify_Tick(object sender, EventArgs e)
        {
            Notify(status);
        }
    }
}
