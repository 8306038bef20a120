using System;
using System.Windows.Forms;
using libSmartCard;
using libSmartCard.UI;

namespace libInterface
{
    /// <summary>
    /// What the host sees of a plug-in. Per card the host calls Init with the card's tree node,
    /// then Initialize; DeActivate when the card goes or the plug-in is reloaded. Plug-ins answer
    /// through the three events: a control to show, a card-wide event, a notification.
    /// </summary>
    public interface ISmartPlugIn
    {
        string Name { get; }
        string VersionString { get; }
        string Description { get; }
        string Documentation { get; }
        int Ranking { get; }
        bool NeedsElevatedRights { get; }
        bool RunsElevated { get; }
        bool UseAccessControl { get; }
        /// <summary>Toolbar items the host shows while the plug-in is active.</summary>
        ToolStripItem[] Items { get; }
        Languages Language { get; set; }

        /// <summary>The node the plug-in's top node goes under; the panel is the host's, whose
        /// content the plug-in changes only through UserControlChanged.</summary>
        void Init(TreeNode parent, Panel panel);
        /// <summary>Reads the card; false when the plug-in does not serve it.</summary>
        bool Initialize(SmartCard card, VersionInformation ver);
        void DeActivate();
        void RefreshData();
        /// <summary>True when the node is the plug-in's and it has handled the selection.</summary>
        bool NodeSelected(TreeNode t);
        /// <summary>The host hands every card-wide event to every plug-in.</summary>
        void GlobalCardControlEvent(GlobalCardControlArgs args);
        bool isCompatible();
        bool isInstalled();
        bool InstallApp();
        bool UnInstallApp();
        Type getType();
        void throwShowNotify(object sender, NotifyShowEventArgs e);

        event EventHandler<UserControlChangedArgs> UserControlChanged;
        event EventHandler<GlobalCardControlArgs> GlobalCardControl;
        event EventHandler<NotifyShowEventArgs> ShowNotify;
    }
}
