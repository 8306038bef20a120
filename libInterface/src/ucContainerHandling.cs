/*
 * Shows one smart-card key container and offers actions on it. The host plugin passes a container,
 * card and node name to LoadData, which reads the container's certificate from the card, builds
 * the info view and enables toolbar items by whether a certificate was found and whether it is
 * already in the user or machine store. The click handlers act on those stored fields, so LoadData
 * has to run before any of them. Setting the default and deleting first require a successful PIN
 * login, and after a change on the card or in a store the handlers ask the parent plugin to reload
 * the node named in LoadData.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using libSmartCard;
using libSmartCard.Utility;
using libSmartCard.UI;
using System.Security.Cryptography.X509Certificates;
using libInterface;

namespace libInterface {
    public partial class ucContainerHandling : UserControl {
        private SmartCard myCard;
        private ContainerInfo myInfo;
        /// <summary>
        /// Null when the card holds no certificate for this container; LoadData derives every
        /// certificate-related enabled state from it.
        /// </summary>
        private X509Certificate2 myX509Cert = null;
        /// <summary>
        /// Host plugin; supplies the config path for the PIN login and the ReloadPlugin call used
        /// after changes.
        /// </summary>
        private PlugInPin parent;
        /// <summary>
        /// Node name from LoadData, handed back to ReloadPlugin so the same node is refreshed.
        /// </summary>
        private string NodeName;
    
        /// <summary>
        /// Localizer that supplies toolbar and view captions by key.
        /// </summary>
        private mL LNG;

        public ucContainerHandling(mL Language, PlugInPin PlugIn) {
            InitializeComponent();
            this.parent = PlugIn;
            LNG = Language;
     
            // These captions replace the designer defaults, so InitializeComponent has to run
            // first.
            bDelete.Text            = LNG.get("bDelete");
            bCert.Text              = LNG.get("bCert");
            bDelete.Text            = LNG.get("bDelete");
            bRenewCert.Text         = LNG.get("bRenewCert");
            bShowCert.Text          = LNG.get("bShowCert");
            bDeleteCert.Text        = LNG.get("bDeleteCert");
        }

        /* Diese Funktion lädt die Daten aus dem Container. */
        public void LoadData(ContainerInfo Info, SmartCard Card, string Node) {
            this.myCard = Card;
            this.myInfo = Info;
            this.NodeName = Node;
            /* Load the Certificate */
            myX509Cert = CertificateManager.LoadCert(myCard, myInfo.AIDAsString, myInfo.FileIDCertAsString);
            
            /* Reload the inidividual data */
            ReloadInternalData();
            /* Set the Item Visibility */
            bSetDefault.Enabled     = !myInfo.Default;

            bCert.Enabled = true;
            // Show, renew and clear need a certificate, while import is offered only when none was
            // found.
            bShowCert.Enabled = myX509Cert != null;
            bDeleteCert.Enabled = myX509Cert != null;
            bRenewCert.Enabled = myX509Cert != null;
            bImportCert.Enabled = myX509Cert == null;

            // Without a certificate the whole store menu is disabled, so its items keep whatever
            // state they had.
            bCertStore.Enabled = myX509Cert != null;

            if (myX509Cert != null)
            {
                // An item whose certificate is already in that store is disabled and shown
                // checked, so it reads as done.
                bImportPrivateStore.Enabled = !CertificateManager.CertInPrivateStore(myX509Cert);
                bImportPrivateStore.Checked = !bImportPrivateStore.Enabled;

                bImportMachineStore.Enabled = !CertificateManager.CertInMachineStore(myX509Cert);
                bImportMachineStore.Checked = !bImportMachineStore.Enabled;
            }
        }

        public void ReloadInternalData() {
            // Each call builds a fresh parameter view and docks it into panel1, so values reflect
            // the current myInfo and myX509Cert.
            ucParamsView keys = new ucParamsView(LNG.get("ContainerInfo"), LNG);
         
            /* Fill the Content of the Keys */
            keys.addKey("GUID", myInfo.GuidAsString);
            // Numeric ids are shown as uppercase hex, e.g. an Id of 26 becomes "0x1A".
            keys.addKey("Container ID", "0x" + myInfo.Id.ToString("X"));
            keys.addKey("Zertifikat vorhanden", myX509Cert != null);
            keys.addKey("Default", myInfo.Default);
            keys.addKey("Key ID", "0x" + myInfo.KeyID.ToString("X"));
            keys.addKey("Algo ID", "0x" + myInfo.AlgoID.ToString("X"));
            keys.addKey("KeyType", myInfo.KeyType);
            keys.addKey("KeyUsage", myInfo.KeyUsageAsString);
            keys.addKey("KeySize in bits", myInfo.KeySize.ToString());
            keys.addKey("Application ID", myInfo.AIDAsString);
            keys.addKey("Pin ID", "0x" + myInfo.PinID.ToString("X"));
            keys.addKey("Public Key File", "0x" + myInfo.FileIDPublic.ToString("X"));
            keys.addKey("Private Key File", "0x" + myInfo.FileIDPrivate.ToString("X"));
            keys.addKey("Certificate File", "0x" + myInfo.FileIDCert.ToString("X"));
            keys.addKey("KeyD File", "0x" + myInfo.FileIDKeyD.ToString("X"));
            keys.Parent = panel1;
            keys.Dock = DockStyle.Fill;
        }

        private void anzeigenToolStripMenuItem_Click(object sender, EventArgs e) {
            if (myX509Cert == null) return;
            X509Certificate2UI.DisplayCertificate(myX509Cert, this.Handle);
        }

        private void bSetDefault_Click(object sender, EventArgs e) {
            // The first item of the login result is a status; any nonzero value aborts before the
            // card is changed.
            UInt32 ret = (UInt32)UIFunctions.doPinLogin(0, "Pin 1", myCard, 6, 24, parent.v.PathToConfig, false).Item1;
            if (ret != 0) return;
            

            /* Set Container as default */
            if (!myInfo.Default) {
                // On success the parent reloads this node so the default flag and the button state
                // are refreshed; a container that is already default only reaches the error
                // message.
                if (CSP.setDefaultContainer(myInfo.Id, myCard)) {
                    MessageBox.Show("Setting the default container succeeded", "Setting default container", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    parent.ReloadPlugin(NodeName);
                } else
                    MessageBox.Show("An error occured while setting the default container", "Setting default container", MessageBoxButtons.OK, MessageBoxIcon.Error);
            } else
                MessageBox.Show("An error occured while setting the default container", "Setting default container", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void bImportPrivateStore_Click(object sender, EventArgs e) {
            // Reloading the node recomputes the enabled and checked state of the store items.
            CertStore.AddCertToPrivateStore(myX509Cert, myInfo.GuidAsString, myInfo.KeyUsage);
            parent.ReloadPlugin(NodeName);
        }

        private void bImportMachineStore_Click(object sender, EventArgs e) {
            CertStore.AddCertToMachineStore(myX509Cert, myInfo.GuidAsString, myInfo.KeyUsage);
            parent.ReloadPlugin(NodeName);
        }

        private void bDelete_Click(object sender, EventArgs e) {
            UInt32 ret = (UInt32)UIFunctions.doPinLogin(0, "Pin 1", myCard, 6, 24, parent.v.PathToConfig, false).Item1;
            if (ret != 0) return;
            // Behind the same PIN gate, the container is invalidated on the card and the node is
            // reloaded only on success.
            if (!CSP.invalidateContainer(myInfo.Id, myCard))
                MessageBox.Show("Deleting container failed", "Deleting container", MessageBoxButtons.OK, MessageBoxIcon.Error);
            else {
                MessageBox.Show("Deleting container succeeded", "Deleting container", MessageBoxButtons.OK, MessageBoxIcon.Information);
                parent.ReloadPlugin(NodeName);
            }
        
        }

        private void bRenewCert_Click(object sender, System.EventArgs e) {
            // Renewal always runs with German as its language and does not reload the node
            // afterwards.
            CertificateManager.Overwrite(Languages.Deutsch, myCard, myInfo.AIDAsString, myInfo.FileIDCertAsString);
        }
    }
}
