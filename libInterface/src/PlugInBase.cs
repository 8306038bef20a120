using System;
using System.Collections.Generic;
using System.Windows.Forms;
using libSmartCard;
using libSmartCard.UI;
using libSmartCard.Utility;

namespace libInterface
{
    /// <summary>
    /// Base of every plug-in: its top node under the card node, its text table, its toolbar items,
    /// the standard page of its top node, and the raising of the three host events.
    /// </summary>
    public abstract class PlugInBase : ISmartPlugIn
    {
        public VersionInformation v;
        protected SmartCard myCard;
        protected TreeNode myTopNode;
        protected mL myLanguage;
        protected List<ToolStripItem> myItems = new List<ToolStripItem>();
        protected GlobalPins myGlobals;
        protected bool initialized;
        protected bool deleteable;
        protected bool needsElevated;
        /// <summary>Name of the plug-in's node selected last.</summary>
        public string selectedNodeName;

        private TreeNode myParentNode;
        private readonly string descriptionKey;
        private readonly string documentationKey;
        private readonly string inactiveKey;
        private readonly string imageKey;

        /// <summary>
        /// The keys are looked up in language; a text the table lacks is shown as given.
        /// </summary>
        protected PlugInBase(string name, string descriptionKey, string documentationKey, string inactiveKey, int ranking, string imageKey, mL language)
        {
            Name = name;
            this.descriptionKey = descriptionKey;
            this.documentationKey = documentationKey;
            this.inactiveKey = inactiveKey;
            Ranking = ranking;
            this.imageKey = imageKey;
            myLanguage = language;
        }

        public event EventHandler<UserControlChangedArgs> UserControlChanged;
        public event EventHandler<GlobalCardControlArgs> GlobalCardControl;
        public event EventHandler<NotifyShowEventArgs> ShowNotify;

        /// <summary>Also the name of the top node and the key of its text.</summary>
        public string Name { get; }
        public string VersionString => getType().Assembly.GetName().Version.ToString();
        public string Description => myLanguage.getOrNot(descriptionKey);
        public string Documentation => myLanguage.getOrNot(documentationKey);
        public int Ranking { get; }
        public bool NeedsElevatedRights => needsElevated;
        public bool RunsElevated => Helper.IsProcessElevated;
        /// <summary>No plug-in turns it on: key changes are then offered without elevation.</summary>
        public bool UseAccessControl { get; protected set; }
        public ToolStripItem[] Items => myItems.ToArray();

        public Languages Language
        {
            get { return myLanguage.Language; }
            set
            {
                myLanguage.Language = value;
                updateLanguage();
            }
        }

        public abstract Type getType();
        public abstract bool isCompatible();
        public abstract bool isInstalled();
        public abstract bool InstallApp();
        public abstract bool UnInstallApp();

        public void Init(TreeNode parent, Panel panel)
        {
            myParentNode = parent;
        }

        /// <summary>
        /// Takes the card and the host's information; false for no card or a card the plug-in
        /// is not compatible with.
        /// </summary>
        public virtual bool Initialize(SmartCard s, VersionInformation ver)
        {
            myCard = s;
            v = ver;
            return s != null && isCompatible();
        }

        /// <summary>
        /// Drops the card and the items and empties the top node; the node itself keeps its place
        /// under the card node, so that a reload puts the plug-in back where it was.
        /// </summary>
        public virtual void DeActivate()
        {
            initialized = false;
            myCard = null;
            myItems.Clear();
            if (myTopNode != null)
                myTopNode.Nodes.Clear();
        }

        /// <summary>
        /// Rebuilds the plug-in's nodes; the base has the host load the plug-in again.
        /// </summary>
        public virtual void RefreshData()
        {
            ReloadPlugin(Name);
        }

        public virtual void GlobalCardControlEvent(GlobalCardControlArgs args)
        {
        }

        /// <summary>
        /// Records the name of every node of the plug-in. For the top node it shows the standard
        /// page and returns true; a plug-in that is not initialized marks that node "Disabled".
        /// </summary>
        public virtual bool NodeSelected(TreeNode t)
        {
            for (TreeNode n = t; n != null; n = n.Parent)
                if (n == myTopNode)
                    selectedNodeName = t.Name;
            if (myTopNode == null || t != myTopNode)
                return false;

            t.Tag = initialized ? Name : "Disabled";
            ucPlugInPage page = new ucPlugInPage(myLanguage.getOrNot(Name), myLanguage.getOrNot(initialized ? descriptionKey : inactiveKey));
            if (initialized)
            {
                // The buttons are offered only by a plug-in whose text table names them; delete
                // only while there is something the plug-in may delete.
                if (hasText("CreateButton"))
                    page.addButton(myLanguage.get("CreateButton"), () => InstallApp());
                if (hasText("RefreshButton"))
                    page.addButton(myLanguage.get("RefreshButton"), () => RefreshData());
                if (hasText("DeleteButton") && deleteable && isInstalled())
                    page.addButton(myLanguage.get("DeleteButton"), () => UnInstallApp());
            }
            throwUserControlChanged(this, new UserControlChangedArgs(page));
            return true;
        }

        private bool hasText(string key)
        {
            return myLanguage.getOrNot(key) != key;
        }

        /// <summary>
        /// Sets the texts to the current language.
        /// </summary>
        public virtual void updateLanguage()
        {
            if (myTopNode != null)
                myTopNode.Text = myLanguage.getOrNot(Name);
        }

        /// <summary>
        /// Creates the top node under the host's card node, or takes the one already there.
        /// </summary>
        protected void createStandardTopNode()
        {
            if (myTopNode == null || myTopNode.Parent != myParentNode)
            {
                myTopNode = new TreeNode();
                if (myParentNode != null)
                    myParentNode.Nodes.Add(myTopNode);
            }
            myTopNode.Name = Name;
            myTopNode.Text = myLanguage.getOrNot(Name);
            myTopNode.ImageKey = myTopNode.SelectedImageKey = imageKey;
        }

        protected void addChildNode(string text, string name, string imageKey, string toolTip)
        {
            TreeNode n = new TreeNode(text);
            n.Name = name;
            n.ImageKey = n.SelectedImageKey = imageKey;
            n.ToolTipText = toolTip;
            myTopNode.Nodes.Add(n);
        }

        protected bool isDirectChild(TreeNode t)
        {
            return myTopNode != null && t.Parent == myTopNode;
        }

        /// <summary>
        /// Asks the host to load the plug-in again for the current card and select nodeName.
        /// </summary>
        public void ReloadPlugin(string nodeName)
        {
            throwGlobalCardControl(this, GlobalCardControlArgs.ReloadCardControlCode(Name, nodeName));
        }

        protected void throwUserControlChanged(object sender, UserControlChangedArgs e)
        {
            UserControlChanged?.Invoke(sender, e);
        }

        protected void throwGlobalCardControl(object sender, GlobalCardControlArgs e)
        {
            GlobalCardControl?.Invoke(sender, e);
        }

        public void throwShowNotify(object sender, NotifyShowEventArgs e)
        {
            ShowNotify?.Invoke(sender, e);
        }

        protected void throwInfoNotify(object sender, string text, string title)
        {
            throwShowNotify(sender, new NotifyShowEventArgs(title, new[] { text }, NotifyImages.Info, 2000));
        }

        public void throwOKNotify(object sender, string text, string title)
        {
            throwShowNotify(sender, new NotifyShowEventArgs(title, new[] { text }, NotifyImages.OK, 2000));
        }

        protected void throwErrorNotify(object sender, string text, string title)
        {
            throwShowNotify(sender, new NotifyShowEventArgs(title, new[] { text }, NotifyImages.Error, 2000));
        }
    }
}
