/*
 * A management plugin for a smart card's crypto containers. Initialize turns away some cards, then
 * builds the top tree node and fills it through RefreshData. RefreshData reads the container list
 * from the card and adds two child nodes. NodeSelected turns a selected child node into a user
 * control and raises it through throwUserControlChanged. The container array that RefreshData
 * reads is shared with the map file view, so that view shows whatever the last refresh loaded.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using libInterface;
using libSmartCard;
using libSmartCard.Utility;
using libSmartCard.UI;

namespace libBaseCSP;

[Plugin]
public class libBaseCSP : PlugInPin
{
	private mlBase LNG = new mlBase(Languages.German);
	/// <summary>
	/// Placeholder until RefreshData swaps in the array read from the card; that result may be
	/// null.
	/// </summary>
	private ContainerInfo[] myContainer = new ContainerInfo[46];
	private List<FileEntry> myFileEntries = new List<FileEntry>();

	public override System.Type getType() { return typeof(libBaseCSP); }

	public libBaseCSP() : base("SmartCard BaseCSP", "Management der Karte für den BaseCSP.", "basecsp.rtf", "pInactive", 910, "Access.png", new mlBase(Languages.German)) {}

	public override bool Initialize(SmartCard s, VersionInformation ver)
	{
		if (s.IsQUANEVIO4Card)
			return false;
		if (!base.Initialize(s, ver))
			return false;
		// Past this point only Signature Card 2 cards, or cards whose version info lists the CSP
		// AID, get nodes and data.
		if (!myCard.IsSignatureCard2 && !v.ContainsAID(CSP.AIDCSP))
			return false;

		createStandardTopNode();
		RefreshData();
		// The assignment sets the flag and returns true together.
		return initialized = true;
	}

	public override bool NodeSelected(TreeNode t)
	{
		if (base.NodeSelected(t))
			return true;

		// Only nodes directly under this plugin's top node are handled here; all others return
		// false.
		if (!isDirectChild(t))
			return false;

		switch (t.Name)
		{
			case "MapFile":
				var ucMapFileView = new ucMapFileView(v, this);
				ucMapFileView.LoadData(myContainer, myCard, t.Name);
				throwUserControlChanged(this, new UserControlChangedArgs(ucMapFileView));
				break;
			case "CSPConfig":
				var ucCSPConfig = new ucCSPConfig(this, myCard, v);
				throwUserControlChanged(this, new UserControlChangedArgs(ucCSPConfig));
				break;
			// Any other direct child counts as a container node, so its Tag must hold a
			// ContainerInfo or the cast throws.
			default:
				var ucContainerHandling = new ucContainerHandling(LNG, this);
				ucContainerHandling.LoadData((ContainerInfo)t.Tag, myCard, t.Name);
				throwUserControlChanged(this, new UserControlChangedArgs(ucContainerHandling));
				break;
		}

		return true;
	}

	public override void RefreshData()
	{
		if (myTopNode == null)
			return;

		// Clearing comes first, so a failed read leaves the top node empty instead of stale.
		myTopNode.Nodes.Clear();
		myContainer = ContainerInfo.readContainerInfo(myCard);
		if (myContainer == null)
			return;

		addChildNode("MiniDriverQUANEVIO Info", "CSPConfig", "Computer.png", "");
		addChildNode("Containerübersicht", "MapFile", "Card file.png", "");
	}

	public override bool isCompatible()
	{
		string cardType = myCard.getCardType();
		// The card type string must match exactly; for example "Signature Card 3.0" passes and
		// "Signature Card 1.0" fails.
		return cardType == "IDKey 1.0" || cardType == "Signature Card 2.0" || cardType == "Signature Card 3.0";
	}

	/// <summary>
	/// The app is always reported as installed, and install and uninstall both return false.
	/// </summary>
	public override bool isInstalled() { return true; }
	public override bool InstallApp() { return false; }
	public override bool UnInstallApp() { return false; }
}
