/*
 * Provides a settings and diagnostics panel for a smart-card minidriver. It reads the driver's
 * settings from HKLM in both the native and the Wow6432Node view, checks the driver DLLs and card
 * registrations, and lists what it finds in a ucParamsView. Toolbar handlers write the log level,
 * PIN pad flag, cache mode and PIN cache mode back through writeRegStringTSystems, and each setter
 * that writes then calls RefreshMe, which rebuilds the view and button states from the registry. A
 * reset action rewrites chosen files of the card's CSP application inside one card transaction,
 * and a protocol action dumps driver files and registry trees to an XML file. Card type decides
 * which driver file names and registry paths are used, and elevation decides whether any setting
 * can be changed.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using libInterface;
using libSmartCard;
using libSmartCard.Utility;
using System.Xml;
using System.Diagnostics;
using libSmartCard.UI;
using Microsoft.Win32;
using libPCSC;
using libSmartCard.Types;
using System.Security.AccessControl;
using System.Security.Principal;

namespace libBaseCSP
{
    public partial class ucCSPConfig : UserControl
    {

        /// <summary>
        /// Cache mode as read from the native key: 1 global, 2 session only, 3 no cache. 3 is also
        /// the fallback when the value is missing or out of range, and RefreshMe uses this field to
        /// tick the matching menu item.
        /// </summary>
        private int regCacheMode = 3;
        /// <summary>
        /// Driver file paths checked by addDriverFileInfo. For signature cards RefreshMe swaps both
        /// to the read-only driver names, and nothing switches them back.
        /// </summary>
        private String FileNamex86 = "C:\\Windows\\System32\\quanevio3cmd.dll"; // Dateiname des x86 Treibers
        private String FileNamex64 = "C:\\Windows\\System32\\quanevio3cmd64.dll"; // // Dateiname des 64bit Treibers

        /// <summary>
        /// Native and 32-bit-view paths of the driver settings: writes go to both, and readRegistry
        /// displays both. Like the file names, RefreshMe replaces them for signature cards.
        /// </summary>
        private String TSystemsReg = @"Software\T-Systems\CardMiniDriverQUANEVIO3";
        private String TSystemsRegWOW = @"Software\Wow6432Node\T-Systems\CardMiniDriverQUANEVIO3";
        /// <summary>
        /// Parent key under which card names are looked up to report whether each card type is
        /// registered. The trailing backslash lets a card name be appended directly.
        /// </summary>
        private String SmartCardsReg = @"SOFTWARE\Microsoft\Cryptography\Calais\SmartCards\";
        /// <summary>
        /// Card names appended to SmartCardsReg in readRegistry: signatureCard is checked for
        /// signature cards, the other three for all other cards.
        /// </summary>
        private String quanevio23 = "T-PritaZo QUANEVIO 2.3";
        private String quanevio23d = "T-PritaZo QUANEVIO 2.3 DI";
        private String quanevio3 = "T-PritaZo QUANEVIO 3";
        private String signatureCard = "T-PritaZo QUANEVIO 3 Signature Card";
        /// <summary>
        /// Owning plugin, used in bResetApp_Click to ask for the PIN and to reload the view after a
        /// reset.
        /// </summary>
        private libBaseCSP parent;

        private object LNG = null;
        /// <summary>
        /// Replaced by a new instance on every RefreshMe, so entries never pile up across
        /// refreshes.
        /// </summary>
        private ucParamsView myParams = null;

        /// <summary>
        /// Settings as last read by readRegistry; they decide which Activate/Deactivate item is
        /// enabled. regPinCacheMode uses 0 Normal, 1 Timed, 2 None, 3 AlwaysPrompt.
        /// </summary>
        private bool regPinPad = false;
        private bool regLogLevel = false;
        private int regPinCacheMode = 0;

        private SmartCard myCard = null;
        private VersionInformation myVersion = null;

        /// <summary>
        /// InitializeComponent must run first, because the toolbar items it creates are adjusted
        /// right after. The cache mode button is hidden for the BaseCSP version type and disabled
        /// for signature cards, and RefreshMe then fills the view.
        /// </summary>
        public ucCSPConfig(libBaseCSP PlugIn,SmartCard Card, VersionInformation v)
        {
            InitializeComponent();
            myCard = Card;
            myVersion = v;
            parent = PlugIn;
            LNG = new mlBase(v.Language);
            if (myVersion.Versiontype == VersionType.BaseCSP)
            {
                bCacheMode.Visible = false;
            }
            if(myCard.getCardType() == "Signature Card 2.0" ||
                myCard.getCardType() == "Signature Card 3.0")
            {
                bCacheMode.Enabled = false;
            }
            RefreshMe();
        }


        /// <summary>
        /// Rebuilds the whole view. readRegistry must run after the new ucParamsView exists,
        /// because it adds entries to it, and before the Enabled/Checked assignments, which read
        /// the fields it sets. The later blocks only disable, so a non-elevated process ends with
        /// all four setting drop-downs off whatever the card type.
        /// </summary>
        public void RefreshMe()
        {
            // For signature cards the driver file names and registry paths switch to the read-only
            // driver set before the registry is read, so readRegistry, addDriverFileInfo and the
            // writers all use them.
            if (myCard.getCardType() == "Signature Card 2.0" || myCard.getCardType() == "Signature Card 3.0")
            {
                FileNamex86 = "C:\\Windows\\System32\\quanevio3ro.dll"; // Dateiname des x86 Treibers
                FileNamex64 = "C:\\Windows\\System32\\quanevio3ro64.dll"; // // Dateiname des 64bit Treibers
                TSystemsReg = @"Software\T-Systems\CardMiniDriverRO";
                TSystemsRegWOW = @"Software\Wow6432Node\T-Systems\CardMiniDriverRO"; 
            }


            // Removing the old view before creating the new one keeps a single ucParamsView docked
            // in panel1.
            this.panel1.Controls.Clear();
            myParams = new libInterface.ucParamsView("BaseCSP Konfiguration", new mlBase(Languages.DE));
            myParams.Parent = panel1;
            myParams.Dock = DockStyle.Fill;
            readRegistry();
            addDriverFileInfo();
            bActivateLogging.Enabled = !regLogLevel;
            bDeactivateLogging.Enabled = regLogLevel;
            bActivatePinPad.Enabled = !regPinPad;
            bDeactivatePinPad.Enabled = regPinPad;
            // Exactly one cache item is checked, because regCacheMode stays within 1..3; for
            // example, a stored "2" ticks only bSessionCache.
            bGlobalCache.Checked = (regCacheMode == 1);
            bSessionCache.Checked = (regCacheMode == 2);
            bNoCache.Checked = (regCacheMode == 3);
            // Signature cards get no cache, logging or PIN cache options, but the PIN pad menu
            // stays usable for them.
            if(myCard.getCardType() == "Signature Card 2.0" || myCard.getCardType() == "Signature Card 3.0")
            {
                bCacheMode.Enabled = false;
                bLogging.Enabled = false;
                bPinCacheType.Enabled = false;
            }

            // Every setting is written under HKEY_LOCAL_MACHINE, which normally needs an elevated
            // process, so without elevation the setting menus are disabled.
            if (!Helper.IsProcessElevated)
            {
                bCacheMode.Enabled = false;
                bPinPad.Enabled = false;
                bPinCacheType.Enabled = false;
                bLogging.Enabled = false;
            }

        }

        /// <summary>
        /// Takes regLogLevel, regCacheMode, regPinCacheMode and regPinPad from the native key. From
        /// the WOW key only LogLevel is taken over, so a LogLevel there overrides the native one. A
        /// missing key is shown as a false entry and leaves the fields as they were; regCacheMode
        /// is reset to 3 only when the native key exists.
        /// </summary>
        public void readRegistry()
        {
            RegistryKey k = Registry.LocalMachine.OpenSubKey(TSystemsReg);
            RegistryKey kWOW = Registry.LocalMachine.OpenSubKey(TSystemsRegWOW);

            myParams.addKey("T-System Registry Pfad vorhanden", k != null);
            myParams.addKey("T-System Registry Pfad WOW6432 vorhanden", kWOW != null);

            if (k != null)
            {
                { // LogLevel auslesen
                    // Only the exact string "2" counts as logging on; any other value, such as "1"
                    // or "0", counts as off. A missing value leaves regLogLevel unchanged.
                    string logLevel = (string)k.GetValue("LogLevel");
                    if (logLevel != null)
                    {
                        myParams.addKey("LogLevel", logLevel);
                        if (logLevel == "2")
                            regLogLevel = true;
                        else
                            regLogLevel = false;
                    }
                }
                {
                    //CacheMode.
                    regCacheMode = 3;
                    // Worked cases: "2" gives 2; "0" or "7" fail the 1..3 range check and keep 3;
                    // "abc" makes Convert throw, the exception is swallowed and 3 stays.
                    string cacheMode = (string)k.GetValue("cacheMode");


                    if (cacheMode != null)
                    {
                        int iCacheMode = 0;
                        try
                        {
                            iCacheMode = Convert.ToInt32(cacheMode);
                            if ((iCacheMode > 0) && (iCacheMode <= 3))
                                regCacheMode = iCacheMode;
                        }
                        catch (Exception)
                        { }
                    }

                    // The default label falls through to case 3, although regCacheMode is always
                    // 1..3 at this point.
                    switch (regCacheMode)
                    {
                        case 1: myParams.addKey("Cache Mode", "CACHE_MODE_GLOBAL_CACHE"); break;
                        case 2: myParams.addKey("Cache Mode", "CACHE_MODE_SESSION_ONLY"); break;
                        default:
                        case 3: myParams.addKey("Cache Mode", "CACHE_MODE_NO_CACHE"); break;
                    }
                }

                {
                    // PinCacheMode
                    string pinCacheMode = (string)k.GetValue("UserPCP");
                    if (pinCacheMode != null)
                    {
                        int iCacheMode = 0;
                        // The field is reset to Normal (0) only when UserPCP exists, so a missing
                        // value keeps whatever an earlier read stored. Out-of-range or non-numeric
                        // text ends as 0.
                        regPinCacheMode = 0;
                        try
                        {
                            iCacheMode = Convert.ToInt32(pinCacheMode);
                            if ((iCacheMode > 0) && (iCacheMode <= 3))
                                regPinCacheMode = iCacheMode;
                        }
                        catch (Exception)
                        { }
                    }

                    switch (regPinCacheMode)
                    {
                        case 1: myParams.addKey("Pin Cache Mode", "Timed"); break;
                        case 2: myParams.addKey("Pin Cache Mode", "None"); break;
                        case 3: myParams.addKey("Pin Cache Mode", "AlwaysPrompt"); break;
                        case 0:
                        default:
                            myParams.addKey("Pin Cache Mode", "Normal"); break;
                    }
                }

                // Signature cards keep usePinPad directly under the driver key, other cards under
                // its MSCP subkey, which matches the Key chosen in setPinPad.
                if(myCard.getCardType() == "Signature Card 2.0" ||
                    myCard.getCardType() == "Signature Card 3.0")
                {
                    string pinPad = (string)k.GetValue("usePinPad");
                    if (pinPad != null)
                    {
                        myParams.addKey("PinPad-Unterstützung", pinPad);
                        // ToUpper makes the test case-insensitive, so "true" and "TRUE" both mean
                        // on; anything else, including "1", means off.
                        regPinPad = (pinPad.ToUpper() == "TRUE");
                    }
                    else
                    {
                        myParams.addKey("PinPad-Unterstützung", "-");
                        regPinPad = false;
                    }
                }  // Für alle anderen Karten
                else
                {
                    RegistryKey kMSCP = k.OpenSubKey("MSCP");
                    if (kMSCP != null)
                    {
                        { // UsePinPad auslesen
                            string pinPad = (string)kMSCP.GetValue("usePinPad");
                            if (pinPad != null)
                            {
                                myParams.addKey("PinPad-Unterstützung", pinPad);
                                regPinPad = (pinPad.ToUpper() == "TRUE");
                            }
                            else
                            {
                                myParams.addKey("PinPad-Unterstützung", "-");
                                regPinPad = false;
                            }

                        }

                        kMSCP.Close();
                    }
                }

                k.Close();
            }

            // The 32-bit view is only displayed: raw numbers are mapped to labels and out-of-range
            // ones are shown as unknown. Apart from LogLevel it never changes the fields used for
            // button states.
            if (kWOW != null)
            {
                { // LogLevel64 auslesen
                    string logLevel = (string)kWOW.GetValue("LogLevel");
                    if (logLevel != null)
                    {
                        myParams.addKey("LogLevel WOW6432", logLevel);
                        if (logLevel == "2")
                            regLogLevel = true;
                        else
                            regLogLevel = false;
                    }
                }
                {
                    //CacheMode.

                    string cacheMode = (string)kWOW.GetValue("cacheMode");
                    // Missing values are displayed as the defaults 3 (no cache) and, below, 0
                    // (Normal). Non-numeric text makes Convert throw, and that entry is left out
                    // entirely.
                    if (cacheMode == null)
                        cacheMode = "3";

                    try
                    {
                        int iCacheMode = Convert.ToInt32(cacheMode);
                        switch (iCacheMode)
                        {
                            case 1: myParams.addKey("Cache Mode WOW6432", "CACHE_MODE_GLOBAL_CACHE"); break;
                            case 2: myParams.addKey("Cache Mode WOW6432", "CACHE_MODE_SESSION_ONLY"); break;
                            case 3: myParams.addKey("Cache Mode WOW6432", "CACHE_MODE_NO_CACHE"); break;
                            default: myParams.addKey("Cache Mode WOW6432", "UNKNOWN!"); break;
                        }
                    }
                    catch (Exception)
                    { }
                }
                {
                    // PinCacheMode
                    string pinCacheMode = (string)kWOW.GetValue("UserPCP");
                    if (pinCacheMode == null)
                        pinCacheMode = "0";
                    try
                    {
                        int iPinCacheMode = Convert.ToInt32(pinCacheMode);
                        switch (iPinCacheMode)
                        {
                            case 0: myParams.addKey("Pin Cache Mode WOW6432", "Normal"); break;
                            case 1: myParams.addKey("Pin Cache Mode WOW6432", "Timed"); break;
                            case 2: myParams.addKey("Pin Cache Mode WOW6432", "None"); break;
                            case 3: myParams.addKey("Pin Cache Mode WOW6432", "AlwaysPrompt"); break;
                            default: myParams.addKey("Pin Cache Mode WOW6432", "Unknown!"); break;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                {
                    RegistryKey kMSCP = kWOW.OpenSubKey("MSCP");
                    if (kMSCP != null)
                    {
                        { // UsePinPad auslesen
                            string pinPad = (string)kMSCP.GetValue("usePinPad");
                            myParams.addKey("PinPad-Unterstützung WOW6432", (pinPad != null) ? pinPad : "-");
                        }

                        kMSCP.Close();
                    }
                }

                kWOW.Close();
            }

            // Registration is reported as whether the card name exists as a subkey of the smart
            // cards key.
            if(myCard.IsSignatureCard2 || myCard.IsSignatureCard3)
                myParams.addKey(signatureCard+" Registrierung", Registry.LocalMachine.OpenSubKey(SmartCardsReg + signatureCard) != null);
            else
            {
                myParams.addKey(quanevio23+" Registrierung", Registry.LocalMachine.OpenSubKey(SmartCardsReg + quanevio23) != null);
                myParams.addKey(quanevio23d+ " Registrierung", Registry.LocalMachine.OpenSubKey(SmartCardsReg + quanevio23d) != null);

                myParams.addKey(quanevio3+" Registrierung", Registry.LocalMachine.OpenSubKey(SmartCardsReg + quanevio3) != null);

            }
        }


        /// <summary>
        /// Reports presence, version and debug flag of the two driver files currently chosen by
        /// RefreshMe. Version details are read only when the file exists.
        /// </summary>
        public void addDriverFileInfo()
        {
            if (File.Exists(FileNamex86))
            {
                myParams.addKey("32bit Treiber vorhanden", "Ja");
                myParams.addKey("32bit Treiber Datei", FileNamex86);
                FileVersionInfo info = FileVersionInfo.GetVersionInfo(FileNamex86);
                myParams.addKey("32bit Treiber Dateiversion", info.FileVersion);
                myParams.addKey("32bit Datei enthält Debug - Informationen", info.IsDebug);
            }
            else
            {
                myParams.addKey("32bit Treiber vorhanden", "Nein");
            }

            if (File.Exists(FileNamex64))
            {
                myParams.addKey("64bit Treiber vorhanden", "Ja");
                myParams.addKey("64bit Treiber Datei", FileNamex64);
                FileVersionInfo info = FileVersionInfo.GetVersionInfo(FileNamex64);
                myParams.addKey("64bit Treiber Dateiversion", info.FileVersion);
                myParams.addKey("64bit Datei enthält Debug - Informationen", info.IsDebug);
            }
            else
            {
                myParams.addKey("64bit Treiber Datei vorhanden", "Nein");
            }
        }

        /// <summary>
        /// Overload that writes into the driver key itself rather than a subkey.
        /// </summary>
        private bool writeRegStringTSystems(string ValueName, string Value)
        {
            return writeRegStringTSystems("", ValueName, Value);
        }

        /// <summary>
        /// Writes the native key first and stops if that fails, so the 32-bit view is never updated
        /// alone. The WOW copy is written only on a 64-bit system that has a Wow6432Node key. Key
        /// is appended as it stands and so must start with a backslash: "\\MSCP" gives the driver
        /// path plus "\\MSCP", while "" targets the driver key itself.
        /// </summary>
        private bool writeRegStringTSystems(string Key ,string ValueName, string Value)
        {
            bool result = true;

            result = writeRegString(TSystemsReg + Key, ValueName, Value);
            if (!result)
                return result;

            RegistryKey wow = Registry.LocalMachine.OpenSubKey("Software\\Wow6432Node");
            if (Helper.Is64BitSystem() && wow!=null)
            {
                wow.Close();
                result &= writeRegString(TSystemsRegWOW + Key, ValueName, Value);
            }



            return result;
        }
        /// <summary>
        /// Opens an existing HKLM key with write rights and stores the value as REG_SZ. OpenSubKey
        /// does not create a missing key, so that case is reported in a message box and returns
        /// false. Any exception, such as denied access, is also shown and turned into false, so
        /// callers see only the boolean.
        /// </summary>
        private bool writeRegString(string Key, string ValueName, string Value)
        {
            try
            {
                string userName = Environment.UserDomainName + "\\" + Environment.UserName;
                RegistrySecurity security = new RegistrySecurity();

                security.AddAccessRule(new RegistryAccessRule(userName,
                    RegistryRights.SetValue | RegistryRights.CreateSubKey | RegistryRights.ReadPermissions | RegistryRights.ChangePermissions,
                    InheritanceFlags.None, PropagationFlags.None, AccessControlType.Deny));

                RegistryKey k = Registry.LocalMachine.OpenSubKey(Key,
                    RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.SetValue | RegistryRights.CreateSubKey | RegistryRights.ReadPermissions | RegistryRights.ChangePermissions);
                    

                if (k != null)
                {
                    k.SetValue(ValueName, Value, RegistryValueKind.String);
                }
                else
                {
                    MessageBox.Show("Registrierungsschlüssel konnte nicht geöffnet werden", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                k.Close();

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Registry Error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }


        /// <summary>
        /// Stores "2" to switch logging on and "0" to switch it off, matching readRegistry, which
        /// treats only "2" as on. RefreshMe re-reads the registry, so the menu shows what was
        /// actually stored even when a write failed.
        /// </summary>
        private void setLogLevel(bool bActivate)
        {
            if (bActivate)
                writeRegStringTSystems("LogLevel", "2");
            else
                writeRegStringTSystems("LogLevel", "0");

            RefreshMe();


        }

        /// <summary>
        /// The subkey must agree with readRegistry: signature cards keep usePinPad in the driver
        /// key, other cards in MSCP. The values written are lowercase "true"/"false", which
        /// readRegistry compares case-insensitively.
        /// </summary>
        private void setPinPad(bool bActivate)
        {
            String Key = "\\MSCP";
            if(myCard.getCardType() == "Signature Card 2.0" ||
                myCard.getCardType() == "Signature Card 3.0")
            {
                Key = "";
            }
            if (bActivate)
                writeRegStringTSystems(Key, "usePinPad", "true");
            else
                writeRegStringTSystems(Key, "usePinPad", "false");

            RefreshMe();
        }

        /// <summary>
        /// Skips the write when the mode is unchanged, except for mode 3, which is always
        /// rewritten. For example, with regCacheMode 2, choosing 2 does nothing, while choosing 3
        /// twice writes both times. An early return also skips RefreshMe. After a successful write
        /// the user is told that the cache must be cleared and the machine restarted.
        /// </summary>
        private void setCacheMode(int Mode)
        {
            if ((regCacheMode == Mode) && (Mode != 3))
                return;

            if (writeRegStringTSystems("cacheMode", Mode.ToString()))
            {
                MessageBox.Show("Eine Änderung des Cache Modes wird erst wirksam, nachdem der Cache des BaseCSP gelöscht wurde:\n"+
                    " HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Cryptography\\Calais\\Cache\n\n Zudem ist ein Neustart erforderlich!", "Änderung nicht sofort wirksam !", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            RefreshMe();
        }

        /// <summary>
        /// Same as setCacheMode but for UserPCP, and with no exception for any mode: choosing the
        /// current mode returns before writing or refreshing.
        /// </summary>
        private void setPinCacheMode(int Mode)
        {
            if (regPinCacheMode == Mode)
                return;

            if (writeRegStringTSystems("UserPCP", Mode.ToString()))
            {
                MessageBox.Show("Eine Änderung des Pin Cache Modes wird erst wirksam, nachdem der Cache des BaseCSP gelöscht wurde:\n" +
                    " HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Cryptography\\Calais\\Cache\n\n Zudem ist ein Neustart erforderlich!", "Änderung nicht sofort wirksam !", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            RefreshMe();
        }

        private void bActivatePinPad_Click(object sender, EventArgs e)
        {
            setPinPad(true);
        }

        private void bDeActivatePinPad_Click(object sender, EventArgs e)
        {
            setPinPad(false);
        }

        private void bActivateLogging_Click(object sender, EventArgs e)
        {
            setLogLevel(true);
        }

        private void bDeactivateLogging_Click(object sender, EventArgs e)
        {
            setLogLevel(false);
        }

        /// <summary>
        /// Resets parts of the card's CSP application inside one card transaction. The transaction
        /// starts before the dialog, so every exit path, including cancel, PIN refusal and each
        /// failed step, must call EndTransaction. After the dialog the order is fixed: PIN check,
        /// selecting the CSP application, the optional CMAP, container, cache file and application
        /// list resets, and finally deletion of files.
        /// </summary>
        private void bResetApp_Click(object sender, EventArgs e)
        {
            frmReset frm = new frmReset();
            // The dialog gets the deletable files before it is shown, and whatever it leaves in
            // CSPFiles is passed to DeleteCSPFiles at the end.
            frm.CSPFiles = CSP.ListDeleteableCSPFiles(myCard);
            myCard.BeginTransaction();
            // The master file is selected before the dialog; the CSP application itself is
            // selected only after the PIN step.
            myCard.SelectMF();
            if (frm.ShowDialog() != DialogResult.OK)
            {
                myCard.EndTransaction();
                return;
            }

            // A false result from the parent's PIN prompt aborts before anything is written.
            if (!parent.PinEnterIfNeeded(false))
            {
                myCard.EndTransaction();
                return;
            }

            if (!myCard.SelectApplicationbyAppID(CSP.AIDCSP).Success)
            {
                MessageBox.Show("Select App. failed!");
                myCard.EndTransaction();
                return ;
            }

            if (frm.ResetCMAP)
            {
                // The buffer matches the file size reported in the FCP, so everything after the
                // first five set bytes is overwritten with zeros. If the select fails, this step
                // is skipped without a message.
                CardResponse r = myCard.SelectFilebyID(CSP.CMAPFILE, eFileInfo.FCP);

                FCP fcp = myCard.getFCPFromData(r.Response);
                if (r.Success)
                {
                    Byte[] Data = new byte[fcp.FileSize];

                    Data[0] = 0x04;
                    Data[1] = 0x5E;
                    Data[2] = 0x04;
                    Data[3] = 0x3D;
                    Data[4] = 0x00;

                    r = myCard.writeBinaryFile(Data);
                    if (!r.Success)
                    {
                        MessageBox.Show("Clean CMAPFile failed!");
                        myCard.EndTransaction();
                        return;
                    }
                }
            }


            // Container index 0 is passed to CSP.invalidateContainer; a failure aborts before the
            // remaining steps.
            if (frm.ResetTSECMAP)
                if (!CSP.invalidateContainer(0, myCard, true))
                {
                    MessageBox.Show("invalidateContainer failed!");
                    myCard.EndTransaction();
                    return;
                }

            if (frm.ResetCACHE)
            {

                // A new 47-byte buffer, zero except bytes 1 to 3, overwrites CARDCF. The || skips
                // the write when the select fails, and both failures show the same message.
                Byte[] Data = new byte[47];

                Data[1] = 0x06;
                Data[2] = 0x04;
                Data[3] = 0x3D;

                if (!myCard.SelectFilebyID(CSP.CARDCF).Success || !myCard.writeBinaryFile(Data).Success)
                {
                    MessageBox.Show("Select File failed!");
                    myCard.EndTransaction();
                    return;
                }
            }

            if (frm.ResetCARDAPPS)
            {

                // CARDAPPS is overwritten with this fixed 13-byte content.
                Byte[] Data = new byte[] { 0x00, 0x08, 0x04, 0x35, 0x00, 0x6D, 0x73, 0x63, 0x70, 0x00, 0x00, 0x00, 0x00 };

                if (!myCard.SelectFilebyID(CSP.CARDAPPS).Success || !myCard.writeBinaryFile(Data).Success)
                {
                    MessageBox.Show("Select File failed!");
                    myCard.EndTransaction();
                    return;
                }

            }

            // Deletion happens last, only after every chosen reset succeeded, and before the
            // transaction is closed.
            CSP.DeleteCSPFiles(myCard, frm.CSPFiles);
            myCard.EndTransaction();

            MessageBox.Show("Success !");
            // Reloading the plugin for the selected node rebuilds the views after the card
            // contents changed.
            parent.ReloadPlugin(parent.selectedNodeName);

        



        }

        private void bInitMSCP_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Menu values follow readRegistry's mapping: no cache 3, session 2, global 1.
        /// </summary>
        private void bNoCache_Click(object sender, EventArgs e)
        {
            setCacheMode(3);

        }

        private void bSessionCache_Click(object sender, EventArgs e)
        {
            setCacheMode(2);
        }

        private void bGlobalCache_Click(object sender, EventArgs e)
        {
            setCacheMode(1);
        }

        /// <summary>
        /// Builds an XML protocol of driver files and registry contents and saves it where the user
        /// chose. Cancelling leaves Path empty, and nothing is written. Any exception from reading
        /// or writing is shown in a message box.
        /// </summary>
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            // Protokoll erstellen
            string Path = "";
            if (sfSupportFile.ShowDialog() == DialogResult.OK)
                Path = sfSupportFile.FileName;


            if (Path != "")
            {
                try
                {
                    // Unlike FileNamex86/x64, this list is fixed whatever the card type and also
                    // covers the SysWoW64 copy.
                    String[] DriverFiles = new String[] { "C:\\Windows\\System32\\quanevio3cmd.dll", // Dateiname des x86 Treibers
                    "C:\\Windows\\SysWoW64\\quanevio3cmd.dll", // Dateiname des x86 Treibers
                    "C:\\Windows\\System32\\quanevio3cmd64.dll" };  // // Dateiname des 64bit Treibers

                    String RegistryTSystemsKey = "Software\\T-Systems\\";
                    String RegistryMicrosoftKey = "SOFTWARE\\Microsoft\\Cryptography\\Calais\\SmartCards\\";

                    RegistryKey RegTSystems = Registry.LocalMachine.OpenSubKey(RegistryTSystemsKey);
                    RegistryKey RegMicrosoft = Registry.LocalMachine.OpenSubKey(RegistryMicrosoftKey);

                    XmlNode root;
                    XmlNode child;
                    XmlNode sub;
                    XmlAttribute att;


                    XmlDocument doc = new XmlDocument();
                    // Element names go through XmlConvert.EncodeName, because file paths and
                    // registry names contain characters such as backslash and colon that are not
                    // valid in XML names; EncodeName escapes them as _xHHHH_ sequences.
                    root = doc.CreateElement(XmlConvert.EncodeName("InstallationProtocol"));

                    sub = doc.CreateElement(XmlConvert.EncodeName("DriverFiles"));
                    foreach (string file in DriverFiles)
                    {
                        child = doc.CreateElement(XmlConvert.EncodeName(file));
                        // Exists is always written; the version attributes only for files that
                        // exist.
                        att = doc.CreateAttribute("Exists");
                        att.InnerText = File.Exists(file).ToString();
                        child.Attributes.Append(att);

                        if (File.Exists(file))
                        {
                            FileVersionInfo info = FileVersionInfo.GetVersionInfo(file);
                            att = doc.CreateAttribute("FileVersion");
                            att.InnerText = info.FileVersion;
                            child.Attributes.Append(att);

                            att = doc.CreateAttribute("ProductVersion");
                            att.InnerText = info.ProductVersion;
                            child.Attributes.Append(att);

                            att = doc.CreateAttribute("Debug");
                            att.InnerText = info.IsDebug.ToString();
                            child.Attributes.Append(att);
                        }

                        sub.AppendChild(child);

                    }


                    root.AppendChild(sub);
                    child = doc.CreateElement(XmlConvert.EncodeName("TSystemsRegistry"));
                    // readKey dumps the whole subtree recursively and returns null when the key
                    // does not exist.
                    child.AppendChild(readKey(RegTSystems, doc));
                    root.AppendChild(child);
                    child = doc.CreateElement(XmlConvert.EncodeName("MicrosoftRegistry"));
                    child.AppendChild(readKey(RegMicrosoft, doc));
                    root.AppendChild(child);

                    // The root node is written directly; a null encoding makes XmlTextWriter use
                    // UTF-8.
                    XmlTextWriter xt = new XmlTextWriter(Path, null);
                    root.WriteTo(xt);
                    xt.Close();



                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                }

            }
        }

        /// <summary>
        /// Turns a registry key into an element named after its full key path, with one attribute
        /// per value and one child element per subkey. String values are copied as text, and binary
        /// values as a hex string via SBConvert.HexValuesToHexString; other kinds, such as DWORD,
        /// yield an empty attribute. A null key or document returns null.
        /// </summary>
        private XmlNode readKey(RegistryKey k, XmlDocument Doc)
        {
            if (k == null)
                return null;
            if (Doc == null)
                return null;

            XmlNode root = Doc.CreateElement(XmlConvert.EncodeName(k.Name));
            XmlNode child;
            XmlAttribute att;


            foreach (string ValueName in k.GetValueNames())
            {
                att = Doc.CreateAttribute(XmlConvert.EncodeName(ValueName));
                if (k.GetValueKind(ValueName) == RegistryValueKind.String)
                    att.InnerText += (string)k.GetValue(ValueName);
                else
                    if (k.GetValueKind(ValueName) == RegistryValueKind.Binary)
                    att.InnerText += SBConvert.HexValuesToHexString((byte[])k.GetValue(ValueName));


                root.Attributes.Append(att);
            }

            foreach (string SubKeyName in k.GetSubKeyNames())
            {
                // Each subkey is opened and converted by this same method, so the XML depth
                // follows the registry tree.
                root.AppendChild(readKey(k.OpenSubKey(SubKeyName), Doc));
            }




            return root;
        }

        /// <summary>
        /// Disposes the designer's components container only on an explicit Dispose, not from a
        /// finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// PIN cache values: Normal 0, Timed 1, None 2, AlwaysPrompt 3, as decoded by readRegistry.
        /// </summary>
        private void normalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            setPinCacheMode(0);
        }

        private void timedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            setPinCacheMode(1);
        }

        private void noneToolStripMenuItem_Click(object sender, EventArgs e)
        {
            setPinCacheMode(2);
        }

        private void alwaysPromptToolStripMenuItem_Click(object sender, EventArgs e)
        {
            setPinCacheMode(3);
        }
    }
}
