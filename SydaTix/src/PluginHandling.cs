/*
 * Discovers plug-in DLLs next to the executable, creates one plug-in object per assembly, and
 * merges each with its saved activation, professional-mode and ranking settings read from
 * plugin_config.xml. plugInHandler keeps two parallel lists: the live plug-in objects, sorted by
 * ranking after loading, and their state records, kept in load order and matched to plug-ins by
 * Name. Plug-in events are re-raised through the handler's own events. setPlugInStates writes the
 * states back in the same attribute layout the constructor reads. plugInStates is a separate
 * name-keyed collection of state records, and static helpers pick a user certificate, sign or
 * verify XML, and load an optional custom UI assembly.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Data;
using System.Reflection;
using System.Drawing.Design;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using libInterface;


namespace SydaTix
{
    /// <summary>
    /// Builds state records from plug-in objects and lets callers patch the Activated or
    /// ProfessionalMode flag of a record found by Name.
    /// </summary>
    public class plugInStates
    {
        List<plugInState> myStates = new List<plugInState>();
        /// <summary>
        /// A null array gives an empty collection. Activated, ProfessionalMode and Documentation
        /// are not taken from the plug-in and stay as a new plugInState has them.
        /// </summary>
        public plugInStates(libInterface.ISmartPlugIn[] PlugIns)
        {
            if (PlugIns != null)
            {
                foreach (libInterface.ISmartPlugIn Plugin in PlugIns)
                {
                    plugInState p = new plugInState();
                    p.Name = Plugin.Name;
                    p.Version = Plugin.VersionString;
                    p.Description = Plugin.Description;
                    p.Ranking = Plugin.Ranking;
                    p.NeedsElevatedRights = Plugin.NeedsElevatedRights;
                    p.RunsElevated = Plugin.RunsElevated;
                    myStates.Add(p);
                }
            }
        }

        /// <summary>
        /// Appends without checking for a duplicate Name; the update methods below only touch the
        /// first record with a given name.
        /// </summary>
        public void Add(libInterface.plugInState s)
        {
            myStates.Add(s);
        }
        public void UpdateActivateState(libInterface.plugInState s)
        {
            for (int i = 0; i < myStates.Count; i++)
            {
                libInterface.plugInState state = myStates[i];
                if (state.Name == s.Name)
                {
                    // The record is read out, changed and stored back so the change reaches the
                    // list even when plugInState is a value type, where changing only the copy
                    // would be lost.
                    libInterface.plugInState ps = myStates[i];
                    ps.Activated = s.Activated;
                    myStates[i] = ps;
                    // Stops at the first name match; a name not present leaves the collection
                    // unchanged.
                    return;
                }
            }
        }
        public void UpdateProfessionalState(libInterface.plugInState s)
        {
            for (int i = 0; i < myStates.Count; i++)
            {
                libInterface.plugInState state = myStates[i];
                if (state.Name == s.Name)
                {
                    libInterface.plugInState ps = myStates[i];
                    ps.ProfessionalMode = s.ProfessionalMode;
                    myStates[i] = ps;
                    return;
                }
            }
        }
        /// <summary>
        /// Returns a new array, so adding to or replacing its entries does not change this
        /// collection.
        /// </summary>
        public libInterface.plugInState[] GetStates()
        {
            return myStates.ToArray();
        }
    }

    public class plugInHandler
    {
        public event System.EventHandler<libInterface.UserControlChangedArgs> UserControlChanged;
        public event System.EventHandler<libInterface.GlobalCardControlArgs> GlobalCardControlEvent;
        public event System.EventHandler<libInterface.NotifyShowEventArgs> ShowNotifyEvent;

        /// <summary>
        /// Set once in the constructor; both the load below and the save in setPlugInStates use
        /// this path.
        /// </summary>
        string ConfigFilePath = "";
        List<libInterface.ISmartPlugIn> PlugIns = new List<libInterface.ISmartPlugIn>();
        /// <summary>
        /// Matched to PlugIns by Name, not by position, because it keeps load order while PlugIns
        /// is re-sorted.
        /// </summary>
        List<libInterface.plugInState> myPlugInStates = new List<libInterface.plugInState>();


        /// <summary>
        /// Orders nulls first, then by ascending Ranking, so a plug-in ranked 1 comes before one
        /// ranked 3. It uses each plug-in's own Ranking, not the ranking saved in the config file.
        /// </summary>
        private static int PlugSorter(libInterface.ISmartPlugIn x, libInterface.ISmartPlugIn y)
        {
            if (x == null)
            {
                if (y == null)
                {
                    return 0;
                }
                return -1;
            }
            else
            {
                if (y == null)
                {
                    return 1;
                }
                if (x.Ranking == y.Ranking) return 0;
                if (x.Ranking > y.Ranking) return 1;
                if (x.Ranking < y.Ranking) return -1;
            }
            return 0;
        }
        public plugInHandler(System.EventHandler<UserControlChangedArgs> uca, System.EventHandler<GlobalCardControlArgs> gca, System.EventHandler<NotifyShowEventArgs> notify)
        {
            #region "PlugIn Config filepath"
            // Under Mono the config lives in a config subfolder of the executable's directory;
            // otherwise it lives in the per-user application data folder.
            if (Helper.IsRunningOnMono())
                ConfigFilePath = ConfigFolder + VersionInformation.Separator + "plugin_config.xml";
            else
                ConfigFilePath = Application.UserAppDataPath + VersionInformation.Separator + "plugin_config.xml";
            #endregion
            // Subscribers passed here are attached before any plug-in loads, which matters for how
            // ShowNotifyEvent is wired below.
            if (uca != null) UserControlChanged += uca;
            if (gca != null) GlobalCardControlEvent += gca;
            if (notify != null) ShowNotifyEvent += notify;
            List<libInterface.plugInState> myStates = new List<libInterface.plugInState>();
            try
            {
                // ReadXml maps each Plugin element's attributes to columns of a table named
                // Plugin, the layout setPlugInStates writes. A missing file, a missing attribute
                // or a non-numeric ranking throws into the catch below, keeping any rows parsed
                // before the failure.
                DataSet ds = new DataSet();
                ds.ReadXml(ConfigFilePath);
                foreach (DataRow dr in ds.Tables["Plugin"].Rows)
                {
                    libInterface.plugInState state = new libInterface.plugInState();
                    state.Name = (string)dr["name"];
                    // Case-insensitive, so the True and False written by bool.ToString read back
                    // correctly.
                    state.Activated = ((string)dr["activated"]).ToUpper() == "TRUE";
                    state.ProfessionalMode = ((string)dr["professional"]).ToUpper() == "TRUE";
                    state.Ranking = Convert.ToInt32((string)dr["ranking"]);
                    myStates.Add(state);

                }
            }
            catch (Exception)
            {
                // taking the defaults set within the dll itself
            }
            // Every DLL in the executable's directory is tried, including non-plug-in libraries;
            // ones that fail to load or to list their types are skipped by the outer catch.
            foreach (string filename in Directory.GetFiles(PlugInFolder, "*.dll"))
            {
                try
                {
                    Assembly myAssembly = Assembly.LoadFrom(filename);
                    foreach (Type myType in myAssembly.GetTypes())
                    {
                        // A type qualifies only if it both implements ISmartPlugIn and carries the
                        // Plugin attribute.
                        if (myType.GetInterface(typeof(ISmartPlugIn).FullName) != null && myType.GetCustomAttribute(typeof(libInterface.Plugin)) != null)
                        {
                            try
                            {
                                ISmartPlugIn myPlugInInstance = (ISmartPlugIn)myAssembly.CreateInstance(myType.FullName);
                                // These two events pass through handler methods that re-raise them
                                // with this handler as sender.
                                myPlugInInstance.UserControlChanged += new System.EventHandler<UserControlChangedArgs>(UserControlPlugInChanged);
                                myPlugInInstance.GlobalCardControl += new System.EventHandler<GlobalCardControlArgs>(GlobalCardControl);
                                // Adds the delegate ShowNotifyEvent holds at this moment, so only
                                // subscribers present now are forwarded; when there are none,
                                // nothing is attached.
                                myPlugInInstance.ShowNotify += ShowNotifyEvent;
                                PlugIns.Add(myPlugInInstance);
                                bool bFoundState = false;
                                // With a saved entry of the same Name, the saved Activated,
                                // ProfessionalMode and Ranking win, while descriptive fields and
                                // elevation data come from the plug-in itself. Saved entries whose
                                // plug-in is not found are not carried over.
                                foreach (plugInState s in myStates)
                                {
                                    if (s.Name == myPlugInInstance.Name)
                                    {
                                        bFoundState = true;
                                        plugInState p = new plugInState();
                                        p.Name = myPlugInInstance.Name;
                                        p.NeedsElevatedRights = myPlugInInstance.NeedsElevatedRights;
                                        p.Activated = s.Activated;
                                        p.RunsElevated = myPlugInInstance.RunsElevated;
                                        p.ProfessionalMode = s.ProfessionalMode;
                                        p.Ranking = s.Ranking;
                                        p.Description = myPlugInInstance.Description;
                                        p.Documentation = myPlugInInstance.Documentation;
                                        p.Version = myPlugInInstance.VersionString;
                                        myPlugInStates.Add(p);
                                        break;
                                    }
                                }
                                // A plug-in with no saved entry starts activated and in
                                // professional mode with its built-in ranking, and RunsElevated
                                // reflects whether the current process is elevated.
                                if (!bFoundState)
                                {
                                    plugInState p = new plugInState();
                                    p.Name = myPlugInInstance.Name;
                                    p.Activated = true;
                                    p.ProfessionalMode = true;
                                    p.NeedsElevatedRights = false;
                                    p.Ranking = myPlugInInstance.Ranking;
                                    p.Description = myPlugInInstance.Description;
                                    p.Documentation = myPlugInInstance.Documentation;
                                    p.Version = myPlugInInstance.VersionString;
                                    p.RunsElevated = libInterface.Helper.IsProcessElevated;
                                    myPlugInStates.Add(p);
                                }
                                // Leaves the type loop, so at most one plug-in is created per
                                // assembly; if creation throws, the next qualifying type gets a
                                // chance.
                                break;
                            }
                            catch (Exception)
                            {
                                // instance could not be created, continue with the next type
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Plugin could not be loaded, just do nothing
                }
            }
            // Sorting happens once here; getPlugIns, NodeSelected and getPlugInByName all see this
            // order.
            PlugIns.Sort(PlugSorter);
        }
        /// <summary>
        /// Re-raises a plug-in's event to the handler's subscribers, with this handler replacing
        /// the plug-in as sender.
        /// </summary>
        private void GlobalCardControl(Object Sender, GlobalCardControlArgs usa)
        {
            if (GlobalCardControlEvent != null)
                GlobalCardControlEvent(this, usa);
        }

        /// <summary>
        /// Same forwarding as GlobalCardControl, for user-control changes.
        /// </summary>
        private void UserControlPlugInChanged(Object Sender, UserControlChangedArgs usa)
        {
            if (UserControlChanged != null)
                UserControlChanged(this, usa);
        }

        /// <summary>
        /// Plug-ins are searched only in the executable's own directory, not in subfolders.
        /// </summary>
        static string PlugInFolder
        {
            get
            {
                // working with executable directory.
                return MyFolder;
            }
        }
        static string ConfigFolder
        {
            get
            {
                String sConfig = MyFolder + VersionInformation.Separator + "config";
                return sConfig;
            }
        }

        /// <summary>
        /// Directory of the entry assembly, the executable that started the process, not of this
        /// library.
        /// </summary>
        static string MyFolder
        {
            get
            {
                var UILocation = Assembly.GetEntryAssembly().Location;
                var UIFileInfo = new FileInfo(UILocation);
                return UIFileInfo.DirectoryName;
            }

        }
        /// <summary>
        /// Shows a single-selection dialog over the current user's personal certificate store and
        /// returns the chosen certificate, or null when the user cancels or picks nothing.
        /// </summary>
        static public X509Certificate2 selectMyCert()
        {
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            X509Certificate2Collection collection = X509Certificate2UI.SelectFromCollection(store.Certificates, "Signaturzertifikat auswählen", "Bitte wählen Sie aus der Liste ein Signaturzertifikat aus:", X509SelectionFlag.SingleSelection);
            if (collection.Count > 0)
                return collection[0];
            else
                return null;
        }
        /// <summary>
        /// Signs the whole document with the private key of a certificate the user picks at call
        /// time; Key is only checked for null and does not take part in signing. If the user
        /// cancels, the document is left unchanged and no error is raised.
        /// </summary>
        static public void SignXml(System.Xml.XmlDocument Doc, System.Security.Cryptography.RSA Key)
        {
            // Null arguments throw ArgumentException whose message is the parameter name.
            if (Doc == null) throw new ArgumentException("Doc");
            if (Key == null) throw new ArgumentException("Key");

            // Create a SignedXml object.
            SignedXml signedXml = new SignedXml(Doc);
            X509Certificate2 cert = selectMyCert();

            if (cert == null)
                return;

            signedXml.SigningKey = cert.PrivateKey;

            Reference reference = new Reference();
            // An empty Uri references the entire document.
            reference.Uri = "";
            // The enveloped transform leaves the Signature element out of the digest, which is
            // needed because the signature is appended inside the document it signs.
            XmlDsigEnvelopedSignatureTransform env = new XmlDsigEnvelopedSignatureTransform();
            reference.AddTransform(env);
            signedXml.AddReference(reference);
            signedXml.CheckSignature();
            signedXml.ComputeSignature();
            XmlElement xmlDigitalSignature = signedXml.GetXml();
            // GetXml returns an element owned by another document, so it is imported deeply before
            // being appended to the root element.
            Doc.DocumentElement.AppendChild(Doc.ImportNode(xmlDigitalSignature, true));
        }
        /// <summary>
        /// Returns whether the single Signature element in the document verifies against the given
        /// certificate's public key. Passing true to CheckSignature checks the signature only,
        /// without validating the certificate chain.
        /// </summary>
        static public bool VerifyXml(System.Xml.XmlDocument Doc, X509Certificate2 Certificate)
        {
            if (Doc == null) throw new ArgumentException("Doc");
            if (Certificate == null) throw new ArgumentException("Certificate");

            // Create a new SignedXml object and pass it the XML document class.
            SignedXml signedXml = new SignedXml(Doc);

            // Find the "Signature" node and create a new XmlNodeList object.
            XmlNodeList nodeList = Doc.GetElementsByTagName("Signature");

            // Throw an exception if no signature was found.
            if (nodeList.Count <= 0)
            {
                throw new CryptographicException("Verification failed: No Signature was found in the document.");
            }

            // This example only supports one signature for
            // the entire XML document. Throw an exception 
            // if more than one signature was found.
            if (nodeList.Count >= 2)
            {
                throw new CryptographicException("Verification failed: More than one signature was found for the document.");
            }

            // Load the first <signature> node.  
            signedXml.LoadXml((XmlElement)nodeList[0]);

            // Check the signature and return the result.
            return signedXml.CheckSignature(Certificate, true);
        }
        /// <summary>
        /// Loads customUI.dll from the executable's directory and returns an instance of the first
        /// type implementing ICustomUI; unlike plug-ins, no attribute is required. Returns null if
        /// the file is missing, fails to load or has no such type, or if creating the instance
        /// fails.
        /// </summary>
        static public libInterface.ICustomUI getUserInterface()
        {
            try
            {
                Assembly myAssembly = Assembly.LoadFrom(MyFolder + VersionInformation.Separator + "customUI.dll");
                foreach (Type myType in myAssembly.GetTypes())
                {
                    if (myType.GetInterface(typeof(libInterface.ICustomUI).FullName) != null)
                    {
                        return (libInterface.ICustomUI)myAssembly.CreateInstance(myType.FullName);
                    }
                }
            }
            catch (Exception)
            {
                // just do nothing.
            }
            return null;
        }

        public int PlugInCount
        {
            get
            {
                if (this.PlugIns == null) return 0;
                return this.PlugIns.Count;
            }
        }
        /// <summary>
        /// Returns a new array in ranking order; the plug-in objects themselves are shared.
        /// </summary>
        public libInterface.ISmartPlugIn[] getPlugIns()
        {
            if (this.PlugIns == null) return null;
            return this.PlugIns.ToArray();
        }

        /// <summary>
        /// A new array, in load order rather than ranking order.
        /// </summary>
        public libInterface.plugInState[] getPlugInStates()
        {
            if (myPlugInStates == null) return null;
            return myPlugInStates.ToArray();
        }

        /// <summary>
        /// Replaces the in-memory states with the given array and persists Name, Activated,
        /// ProfessionalMode and Ranking of each; the other fields are rebuilt from the plug-ins on
        /// the next load. Listeners get pluginConfigChanged even if writing failed.
        /// </summary>
        public void setPlugInStates(libInterface.plugInState[] states)
        {
            try
            {
                // Cleared before AddRange, so a null array leaves the list empty and ends in the
                // error box.
                myPlugInStates.Clear();
                myPlugInStates.AddRange(states);
                XmlDocument doc = new XmlDocument();
                // The root element is never added to doc; WriteTo still serialises it, with no XML
                // declaration.
                XmlNode Config = doc.CreateElement("CardManagerConfig");
                XmlNode PlugInStates, PlugInState;
                XmlAttribute Attrib = doc.CreateAttribute("version");
                Attrib.InnerText = "0.1";
                Config.Attributes.Append(Attrib);
                PlugInStates = doc.CreateElement("PlugInStates");
                Config.AppendChild(PlugInStates);
                foreach (libInterface.plugInState s in myPlugInStates)
                {
                    PlugInState = doc.CreateElement("Plugin");
                    Attrib = doc.CreateAttribute("name");
                    Attrib.InnerText = s.Name;
                    PlugInState.Attributes.Append(Attrib);
                    Attrib = doc.CreateAttribute("activated");
                    // bool.ToString yields True or False, which the constructor reads back
                    // case-insensitively.
                    Attrib.InnerText = s.Activated.ToString();
                    PlugInState.Attributes.Append(Attrib);
                    Attrib = doc.CreateAttribute("professional");
                    Attrib.InnerText = Convert.ToString(s.ProfessionalMode);
                    PlugInState.Attributes.Append(Attrib);
                    Attrib = doc.CreateAttribute("ranking");
                    Attrib.InnerText = Convert.ToString(s.Ranking);
                    PlugInState.Attributes.Append(Attrib);
                    PlugInStates.AppendChild(PlugInState);

                }
                // A null encoding makes the writer use UTF-8; an existing file is overwritten.
                XmlTextWriter writer = new XmlTextWriter(ConfigFilePath, null);
                Config.WriteTo(writer);
                writer.Close();
            }
            catch (Exception E)
            {
                // Write failures are shown to the user instead of being thrown to the caller.
                MessageBox.Show(E.Message, "Fehler beim Schreiben der Konfiguration");
            }
            try
            {
                // An exception raised by a listener is swallowed and does not reach the caller.
                if (GlobalCardControlEvent != null)
                    GlobalCardControlEvent(this, new GlobalCardControlArgs(ControlCode.pluginConfigChanged, null));
            }
            catch
            {
            }
        }
        /// <summary>
        /// A plug-in with no state record counts as activated, matching the default for new
        /// plug-ins; null counts as not activated.
        /// </summary>
        public bool isActivated(libInterface.ISmartPlugIn PlugIn)
        {
            if (PlugIn == null) return false;
            foreach (libInterface.plugInState s in this.myPlugInStates)
            {
                if (s.Name == PlugIn.Name)
                    return s.Activated;
            }
            return true;
        }
        /// <summary>
        /// Matches by reference, so only the instance this handler loaded yields its Items; any
        /// other object, even one with the same Name, gives null.
        /// </summary>
        public ToolStripItem[] getItems(libInterface.ISmartPlugIn PlugIn)
        {
            if (PlugIn != null)
            {
                foreach (libInterface.ISmartPlugIn MyPlugIn in this.PlugIns)
                {
                    if (MyPlugIn == PlugIn)
                    {
                        return MyPlugIn.Items;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Works on an array copy because array elements can be changed in place even if
        /// plugInState is a value type; every record with the plug-in's Name is updated. Nothing is
        /// written to the config file here.
        /// </summary>
        public void setState(libInterface.ISmartPlugIn PlugIn, bool Active)
        {
            libInterface.plugInState[] states = this.myPlugInStates.ToArray();
            if (PlugIn == null) return;
            for (int i = 0; i < states.Length; i++)
            {
                if (states[i].Name == PlugIn.Name)
                {
                    states[i].Activated = Active;
                }
            }
            myPlugInStates.Clear();
            myPlugInStates.AddRange(states);
        }

        /// <summary>
        /// Unknown plug-ins default to professional mode, while null gives false.
        /// </summary>
        public bool isProfessional(libInterface.ISmartPlugIn PlugIn)
        {
            if (PlugIn == null)
                return false;
            foreach (plugInState p in this.myPlugInStates)
            {
                if (p.Name == PlugIn.Name)
                {
                    return p.ProfessionalMode;
                }
            }
            return true;

        }
        /// <summary>
        /// Reads the stored record, which for a plug-in without a saved entry was set to false
        /// regardless of the plug-in's own flag; unknown plug-ins also give false.
        /// </summary>
        public bool needsElevated(libInterface.ISmartPlugIn PlugIn)
        {
            if (PlugIn == null)
                return false;
            foreach (plugInState p in this.myPlugInStates)
            {
                if (p.Name == PlugIn.Name)
                {
                    return p.NeedsElevatedRights;
                }
            }
            return false;
        }
        /// <summary>
        /// The saved ranking wins; without a record the plug-in's own Ranking is returned, and null
        /// gives 0.
        /// </summary>
        public int getRanking(libInterface.ISmartPlugIn PlugIn)
        {
            if (PlugIn == null)
                return 0;
            foreach (plugInState p in this.myPlugInStates)
            {
                if (p.Name == PlugIn.Name)
                {
                    return p.Ranking;
                }
            }
            return PlugIn.Ranking;
        }
        /// <summary>
        /// Case-sensitive exact match; with duplicate names the one ranked first wins.
        /// </summary>
        public libInterface.ISmartPlugIn getPlugInByName(String Name)
        {
            if (PlugIns == null)
            {
                return null;
            }
            foreach (libInterface.ISmartPlugIn MyPlugIn in PlugIns)
            {
                if (MyPlugIn.Name == Name)
                {
                    return MyPlugIn;
                }
            }

            return null;
        }
        /// <summary>
        /// Offers the node to each plug-in in ranking order; the first that accepts it has the node
        /// highlighted and later plug-ins are not asked. If none accepts, the node's colours are
        /// left as they were.
        /// </summary>
        public void NodeSelected(TreeNode t)
        {
            if (this.PlugIns == null)
                return;
            foreach (libInterface.ISmartPlugIn MyPlugIn in PlugIns)
            {
                if (MyPlugIn.NodeSelected(t))
                {
                    t.BackColor = Color.FromKnownColor(KnownColor.Highlight);
                    t.ForeColor = Color.White;
                    return;
                }
            }
        }
        /// <summary>
        /// Pushes the language to every loaded plug-in, whether activated or not.
        /// </summary>
        public void SetLanguage(libSmartCard.UI.Languages Language)
        {
            if (this.PlugIns == null)
                return;
            foreach (libInterface.ISmartPlugIn MyPlugIn in PlugIns)
            {
                MyPlugIn.Language = Language;
            }
        }

        /// <summary>
        /// Does nothing; the node and panel are ignored.
        /// </summary>
        public void Init(TreeNode t, Panel p) { }
    }
}
