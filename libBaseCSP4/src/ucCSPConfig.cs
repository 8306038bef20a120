/*
 * Shows and edits the settings of a smart card minidriver and its card in a Windows Forms user
 * control. Settings are read from two HKLM registry keys (TSystemsReg and its WOW6432 mirror),
 * from the driver DLLs on disk and from files on the card. The results are collected in a
 * ucParamsView. Each toolbar handler writes a registry value through writeRegStringTSystems, which
 * writes the native key and, on 64-bit systems, the mirror, or it writes a card file, and then
 * calls RefreshMe. RefreshMe rebuilds the view and reads all state again. RefreshMe must create
 * myParams before any of the read steps run, because every one of them adds its rows to that
 * instance.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using libInterface;
using System.Diagnostics;
using libSmartCard;
using Microsoft.Win32;
using libSmartCard.Utility;
using System.Security.AccessControl;
using System.Xml;
using libPCSC;
using libSmartCard.UI;

namespace libBaseCSP4
{
    public partial class ucCSPConfig : UserControl
    {
        /// <summary>
        /// Host plug-in, used for PIN entry before card writes and for success notifications.
        /// </summary>
        private libBaseCSP4 parent;

        /// <summary>
        /// Supplies the notification texts; built in the constructor from the language in the
        /// version information.
        /// </summary>
        private mL LNG;
        /// <summary>
        /// The card that every card read and write in this control targets.
        /// </summary>
        private SmartCard myCard;
        private VersionInformation myVersion;
        /// <summary>
        /// Replaced on each RefreshMe, so rows added by the read methods always land in the view
        /// currently shown.
        /// </summary>
        private ucParamsView myParams = null;
        /// <summary>
        /// Registry state cached by readRegistry. RefreshMe uses it to set menu check marks and
        /// enabled states, and setCacheMode and setPinCacheMode use it to skip unchanged writes.
        /// </summary>
        private bool regPinPad = false;
        private bool regLogLevel = false;
        /// <summary>
        /// Starts at 3, the NO_CACHE value, and readRegistry only ever stores 1 to 3 here.
        /// </summary>
        private int regCacheMode = 3;
        private int regPinCacheMode = 0;
        private int regQUANEVIOCacheMode = 0;
        /// <summary>
        /// Driver paths checked by addDriverFileInfo: the 64-bit file in System32 and the 32-bit
        /// file in SysWOW64.
        /// </summary>
        private string FileNamex64= "C:\\Windows\\System32\\minidrivertcos64.dll";
        private string FileNamex86= "C:\\Windows\\SysWOW64\\minidrivertcos.dll";
        /// <summary>
        /// Native and WOW6432 key paths under HKLM. Writes append an optional subkey path such as
        /// "\\MSCP" to these.
        /// </summary>
        private string TSystemsReg= "Software\\T-Systems\\MiniDriverQUANEVIO";
        private string TSystemsRegWOW= "Software\\Wow6432Node\\T-Systems\\MiniDriverQUANEVIO";
        /// <summary>
        /// The trailing backslash lets a card name be appended directly, as readRegistry does with
        /// the three names below.
        /// </summary>
        private string SmartCardsReg = "SOFTWARE\\Microsoft\\Cryptography\\Calais\\SmartCards\\";
        /// <summary>
        /// Key whose "Cache" value clearGlobalCacheToolStripMenuItem_Click deletes.
        /// </summary>
        private string CacheReg = "SOFTWARE\\Microsoft\\Cryptography\\Calais\\Cache\\";
        /// <summary>
        /// Card names looked up as subkeys of SmartCardsReg to show whether each one is registered.
        /// </summary>
        private string quanevio23 = "T-PritaZo QUANEVIO 2.3";
        private string quanevio23d = "T-PritaZo QUANEVIO 2.3 DI";
        private string quanevio3 = "T-PritaZo QUANEVIO 3";

        /// <summary>
        /// PlugIn, Card and v must all be set before RefreshMe runs at the end, since RefreshMe
        /// reads the card and the version.
        /// </summary>
        public ucCSPConfig(libBaseCSP4 PlugIn,SmartCard Card,VersionInformation v)
        {
            // The designer controls must exist before the visibility change and RefreshMe below.
            InitializeComponent();
            myCard = Card;
            myVersion = v;
            parent = PlugIn;
            // Only the notification texts follow the version language; the params view in
            // RefreshMe always uses German.
            LNG = new mlBase(v.Language);
            if (myVersion.Versiontype == VersionType.SmartCardPlugIn)
            {
                // For a plug-in build the cache mode menu is hidden, but it is still updated by
                // RefreshMe.
                this.bCacheMode.Visible = false;
            }
            // Fills the view once at construction; every later change calls RefreshMe again.
            RefreshMe();
        }

        /// <summary>
        /// RefreshMe : Alle Anzeigen und Einstellungen werden neu in Vorbereitung auf eine neue Karte vorgenommen
        /// </summary>
        public void RefreshMe()
        {
            // Panel leeren
            this.panel1.Controls.Clear();

            // Status UC anlegen
            myParams = new ucParamsView("BaseCSP Konfiguration", new mlBase(Languages.DE));
            // The previous view was removed by Controls.Clear above, so only this new one fills
            // the panel.
            myParams.Parent = this.panel1;
            // The read steps that follow must come after this assignment, because they all add
            // rows to myParams.
            myParams.Dock = DockStyle.Fill;

            // Registry-Einstellungen auslesen
            readRegistry();

            // DLL-Installationsdateien analysieren
            addDriverFileInfo();

            // KeyGen-Schalter auswerten
            checkGAKPcfg();

            // CardCF
            checkCardCF();

            // Logging
            bActivateLogging.Enabled = !regLogLevel;
            // Only the opposite action is enabled, so activating when logging is already on is not
            // offered.
            bDeactivateLogging.Enabled = regLogLevel;

            // PinPad
            this.bActivatePinPad.Enabled = !regPinPad;
            // Same pattern for the PinPad items, based on regPinPad from readRegistry.
            this.bDeactivatePinPad.Enabled = regPinPad;

            // Cache Mode
            this.bGlobalCache.Checked = regCacheMode == 1;
            // regCacheMode always holds 1, 2 or 3, so exactly one of the three items carries a
            // check mark.
            this.bSessionCache.Checked = regCacheMode == 2;
            this.bNoCache.Checked = regCacheMode == 3;
            // Every setting below writes to HKLM or to the card, so without elevation the menus
            // are disabled and the PIN and QUANEVIO cache check marks are never set.
            if (!Helper.IsProcessElevated)
            {
                // Only the drop-down buttons are disabled. Reset, shrink and protocol stay usable
                // without elevation.
                bCacheMode.Enabled = false;
                bPinPad.Enabled = false;
                bPinCacheType.Enabled = false;
                bLogging.Enabled = false;
                bGAKP.Enabled = false;
            }
            else
            {
                // PIN Cache Mode
                normalToolStripMenuItem.Checked = timedToolStripMenuItem.Checked = noneToolStripMenuItem.Checked = alwaysPromptToolStripMenuItem.Checked = false;
                // All four marks are cleared first. regPinCacheMode is only ever set to 0 to 3, so
                // exactly one case matches.
                switch (regPinCacheMode)
                {
                    case 0:
                        normalToolStripMenuItem.Checked = true;
                        break;
                    case 1:
                        timedToolStripMenuItem.Checked = true;
                        break;
                    case 2:
                        noneToolStripMenuItem.Checked = true;
                        break;
                    case 3:
                        alwaysPromptToolStripMenuItem.Checked = true;
                        break;
                }

                // QUANEVIO Cache mode
                tsmiQUANEVIOCacheDeaktivieren.Checked = tsmiQUANEVIOCacheAktivieren.Checked = false;
                // Any non-zero value counts as active, so a stored "4" shows the Aktivieren item
                // as checked.
                if (regQUANEVIOCacheMode == 0)
                {
                    tsmiQUANEVIOCacheDeaktivieren.Checked = true;
                }
                else
                {
                    tsmiQUANEVIOCacheAktivieren.Checked = true;
                }

            }
        }

        /// <summary>
        /// Reads the native key first and then the WOW6432 key. Only the native key feeds the
        /// cached reg fields, except LogLevel, which both keys can set. Keys are opened read-only,
        /// and missing keys or values show as absent rows.
        /// </summary>
        public void readRegistry()
        {
            RegistryKey RKey=Registry.LocalMachine.OpenSubKey(this.TSystemsReg);
            RegistryKey RKeyWOW = Registry.LocalMachine.OpenSubKey(this.TSystemsRegWOW);
            myParams.addKey("T-System Registry Pfad vorhanden", RKey != null);
            myParams.addKey("T-System Registry Pfad WOW6432 vorhanden", RKeyWOW != null);
            if (RKey != null)
            {
                // The casts to string expect REG_SZ values, which is the kind writeRegString
                // stores.
                string v = (string)RKey.GetValue("LogLevel");
                if (v != null)
                {
                    myParams.addKey("LogLevel", v);
                    // Only the exact text "2" counts as logging on, matching what setLogLevel
                    // writes when activating.
                    regLogLevel = v == "2";
                }

                // cacheMode
                regCacheMode = 3; // Default
                // Reset on every read so that a missing value shows and checks NO_CACHE.
                string cM = (string)RKey.GetValue("cacheMode");
                if (cM != null)
                {
                    int icM = 0;
                    try
                    {
                        icM = Convert.ToInt32(cM);
                        // Out-of-range values keep the default: "5" gives 3, and "abc" throws a
                        // FormatException that is caught, which also gives 3.
                        if (icM > 0 && icM <= 3)
                            regCacheMode = icM;
                    }
                    catch (Exception) { }
                }
                // The default branch covers 3, the only remaining value.
                switch (regCacheMode)
                {
                    case 1: myParams.addKey("Cache Mode", "CACHE_MODE_GLOBAL_CACHE"); break;
                    case 2: myParams.addKey("Cache Mode", "CACHE_MODE_SESSION_ONLY"); break;
                    default: myParams.addKey("Cache Mode", "CACHE_MODE_NO_CACHE"); break;
                }

                // userPin Cache Mode
                v = (string)RKey.GetValue("UserPCP");
                if (v != null)
                {
                    int iPinCacheMode=0;
                    // Reset only when UserPCP exists. If the value is absent, the mode from the
                    // previous read is kept.
                    regPinCacheMode = 0;
                    try
                    {
                        iPinCacheMode = Convert.ToInt32(v);
                        // "7" or unparsable text leaves 0 (Normal); "0" also stays 0 because the
                        // test starts above 0.
                        if (iPinCacheMode > 0 && iPinCacheMode <= 3)
                            regPinCacheMode = iPinCacheMode;
                    }
                    catch (Exception) { }
                }
                switch (regPinCacheMode)
                {
                    case 1: myParams.addKey("Pin Cache Mode", "Timed");
                        break;
                    case 2: myParams.addKey("Pin Cache Mode", "None");
                        break;
                    case 3: myParams.addKey("Pin Cache Mode", "AlwaysPrompt");
                        break;
                    default: myParams.addKey("Pin Cache Mode", "Normal");
                        break;
                }

                // QUANEVIO Internal Cache
                v = (string)RKey.GetValue("CardCache");
                if (v != null)
                {
                    int icM = 0;
                    // Any non-negative number is stored as is; negative or unparsable text gives
                    // 0. An absent value keeps the previous mode.
                    regQUANEVIOCacheMode = 0;
                    try
                    {
                        icM = Convert.ToInt32(v);
                        if (icM >=0)
                            regQUANEVIOCacheMode = icM;
                    }
                    catch (Exception) { }
                }

                // PinPad
                RegistryKey RSubKey = RKey.OpenSubKey("MSCP");
                // Without an MSCP subkey, regPinPad keeps its previous value and no PinPad row is
                // added.
                if (RSubKey != null)
                {
                    string PinPad = (string)RSubKey.GetValue("usePinPad");
                    if (PinPad != null)
                    {
                        myParams.addKey("PinPad-Unterstützung", PinPad);
                        // The comparison ignores case, so "true" as written by setPinPad and
                        // "TRUE" both enable it.
                        regPinPad = PinPad.ToUpper() == "TRUE";
                    }
                    else
                    {
                        myParams.addKey("PinPad-Unterstützung", "-");
                        regPinPad = false;
                    }
                    RSubKey.Close();
                }
                RKey.Close();
            }
            // This branch mostly adds rows for display. Values here are shown as stored, and
            // unknown numbers are labelled instead of being replaced by defaults.
            if (RKeyWOW != null)
            {
                string v = (string)RKeyWOW.GetValue("LogLevel");
                if (v != null)
                {
                    myParams.addKey("LogLevel WOW6432", v);
                    // When both keys hold LogLevel, this reading overrides the native one because
                    // it runs second.
                    this.regLogLevel = v == "2";
                }
                string cM = (string)RKeyWOW.GetValue("cacheMode");
                // A missing value is shown as NO_CACHE, the same default the native branch uses.
                if (cM == null) cM = "3";
                try
                {
                    int icM = Convert.ToInt32(cM);
                    switch (icM)
                    {
                        case 1:
                            myParams.addKey("Cache Mode WOW6432", "CACHE_MODE_GLOBAL_CACHE");
                            break;
                        case 2:
                            myParams.addKey("Cache Mode WOW6432", "CACHE_MODE_SESSION_ONLY");
                            break;
                        case 3:
                            myParams.addKey("Cache Mode WOW6432", "CACHE_MODE_NO_CACHE");
                            break;
                        default:
                            myParams.addKey("Cache Mode WOW6432", "UNKNOWN!");
                            break;
                    }
                }
                catch (Exception) { } // Can not read CacheMode Value

                cM = (string)RKeyWOW.GetValue("UserPCP");
                // A missing value is shown as Normal; any number outside 0 to 3 is shown as
                // Unknown.
                if (cM == null) cM = "0";
                try
                {
                    int icM = Convert.ToInt32(cM);
                    switch (icM)
                    {
                        case 0:
                            myParams.addKey("Pin Cache Mode WOW6432", "Normal");
                            break;
                        case 1:
                            myParams.addKey("Pin Cache Mode WOW6432", "Timed");
                            break;
                        case 2:
                            myParams.addKey("Pin Cache Mode WOW6432", "None");
                            break;
                        case 3:
                            myParams.addKey("Pin Cache Mode WOW6432", "AlwaysPrompt");
                            break;
                        default:
                            myParams.addKey("Pin Cache Mode WOW6432", "Unknown!");
                            break;
                    }
                }
                catch (Exception) { } // Can not read CacheMode Value

                RegistryKey RSubKey = RKeyWOW.OpenSubKey("MSCP");
                if (RSubKey != null)
                {
                    string PinPad = (string)RSubKey.GetValue("usePinPad");
                    // Displayed only; regPinPad is not changed from the WOW6432 key.
                    myParams.addKey("PinPad-Unterstützung WOW6432", PinPad != null ? PinPad : "-");
                    RSubKey.Close();
                }
                RKeyWOW.Close();
            }
            // Prüfen ob minidrivertcos installiert wurde
            myParams.addKey(quanevio23 + " Registrierung", Registry.LocalMachine.OpenSubKey(SmartCardsReg + quanevio23) != null);
            myParams.addKey(quanevio23d + " Registrierung", Registry.LocalMachine.OpenSubKey(SmartCardsReg + quanevio23d) != null);
            myParams.addKey(quanevio3 + " Registrierung", Registry.LocalMachine.OpenSubKey(SmartCardsReg + quanevio3) != null);
        }

        /// <summary>
        /// For cards reporting IsQUANEVIO4Card, reads the "cardcf" and "cardid" files from the card
        /// file system root and shows them as hex text. Other cards add no rows.
        /// </summary>
        public void checkCardCF()
        {
            if (myCard.IsQUANEVIO4Card)
            {
                byte[] data = quanevioVFS.readFile(myCard,"","cardcf");
                string value = HelperClass.HexValuesToHexString(data);
                // The pieces are taken from the hex text. For "0102A0B1C0D1" this shows version
                // "01", pin freshness "02", container freshness "B1A0" and file freshness "D1C0".
                // Each two-character pair after the first two is shown in swapped order.
                if (data.Length >= 6)
                {
                    myParams.addKey("CardCF Version", value.Substring(0,2));
                    myParams.addKey("CardCF Pin Freshness", value.Substring(2,2));
                    myParams.addKey("CardCF Container Freshness", value.Substring(6,2)+value.Substring(4,2));
                    myParams.addKey("CardCF File Freshness", value.Substring(10,2)+value.Substring(8,2));
                }
                data = quanevioVFS.readFile(myCard,"","cardid");
                value = HelperClass.HexValuesToHexString(data);
                if (data.Length >= 0)
                {
                    // The whole card id file is shown as one hex string.
                    myParams.addKey("CardId", value);
                }
            }
        }
        /// <summary>
        /// checkGAKPcfg : enthält das TSEC.CFG - File
        /// </summary>
        public void checkGAKPcfg()
        {
            // Selects the MF, the application and the config file in that order, then reads it. If
            // any step fails, no rows are added and the KeyGen menu items keep their current
            // enabled state.
            CardResponse Response;
            if (this.myCard.SelectMF().Success)
            {
                if (myCard.SelectApplicationbyAppID(CSP.AIDCSP11).Success)
                {
                    if (myCard.SelectFilebyID(CSPUniCard.TSECCFG).Success)
                    {
                        Response = myCard.readBinaryFile();
                        if (Response.Success)
                        {
                            byte[] T = Response.Response;
                            // The switch is read from byte offset 6 of the file before the
                            // checksum test.
                            bool KeyGenActived = T[6] == 0x02;
                            // With a failed checksum only the "Nein" row is added, and the
                            // Activate and Deactivate items are left unchanged.
                            if (!CSPUniCard.checkXOR(T))
                                myParams.addKey("GAKP config ok", "Nein");
                            else 
                            {
                                myParams.addKey("GAKP config ok", "Ja");
                                if (KeyGenActived)
                                {
                                    myParams.addKey("GAKP Setting", "KeyGen aktiv");
                                    bActivate.Enabled = false;
                                    bDeactivate.Enabled = true;
                                }
                                else
                                {
                                    myParams.addKey("GAKP Setting", "KeyGen nicht aktiv");
                                    bActivate.Enabled = true;
                                    bDeactivate.Enabled = false;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// activeGAKP : aktiviert die Option
        /// </summary>
        public bool ActiveGAKP()
        {
            // A PIN is requested first if needed. It then selects the same path as checkGAKPcfg
            // and writes the bytes from CSPUniCard.ActivateGAKP. Any failed step returns false
            // without a message.
            CardResponse Response;
            if (this.parent.PinEnterIfNeeded(false))
            {
                if (this.myCard.SelectMF().Success)
                {
                    if (myCard.SelectApplicationbyAppID(CSP.AIDCSP11).Success)
                    {
                        if (myCard.SelectFilebyID(CSPUniCard.TSECCFG).Success)
                        {
                            // The written content comes entirely from CSPUniCard; this method only
                            // positions the card on the file.
                            Response = myCard.writeBinaryFile(CSPUniCard.ActivateGAKP());
                            if (Response.Success) return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// deactiveGAKP : deativiert die Option
        /// </summary>
        public bool DeactiveGAKP()
        {
            // Mirror of ActiveGAKP that writes the bytes from CSPUniCard.DeactivateGAKP, with the
            // same PIN step and file path.
            CardResponse Response;
            if (this.parent.PinEnterIfNeeded(false))
            {
                if (this.myCard.SelectMF().Success)
                {
                    if (myCard.SelectApplicationbyAppID(CSP.AIDCSP11).Success)
                    {
                        if (myCard.SelectFilebyID(CSPUniCard.TSECCFG).Success)
                        {
                            Response = myCard.writeBinaryFile(CSPUniCard.DeactivateGAKP());
                            if (Response.Success) return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Anzeige: Informationen über Dateien anhand der Registry zusammensuchen
        /// </summary>
        public void addDriverFileInfo()
        {
            // Each driver file is checked on its own; version and debug rows come from the file's
            // version resource only when it exists.
            if (System.IO.File.Exists(FileNamex86))
            {
                myParams.addKey("32bit Treiber vorhanden", "Ja");
                myParams.addKey("32bit Treiber Datei", FileNamex86);
                FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(FileNamex86);
                myParams.addKey("32bit Treiber Dateiversion", fvi.FileVersion);
                myParams.addKey("32bit Datei enthält Debug - Informationen", fvi.IsDebug);
            }
            else
            {
                myParams.addKey("32bit Treiber vorhanden", "Nein");
            }

            if (System.IO.File.Exists(FileNamex64))
            {
                myParams.addKey("64bit Treiber vorhanden", "Ja");
                myParams.addKey("64bit Treiber Datei", FileNamex64);
                FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(FileNamex64);
                myParams.addKey("64bit Treiber Dateiversion", fvi.FileVersion);
                myParams.addKey("64bit Datei enthält Debug - Informationen", fvi.IsDebug);
            }
            else
            {
                myParams.addKey("64bit Treiber Datei vorhanden", "Nein");
            }
        }

        private bool writeRegStringTSystems(string ValueName, string Value)
        {
            // An empty Key writes straight to the MiniDriverQUANEVIO key; callers that need a subkey
            // pass "\\MSCP" with its leading backslash.
            return this.writeRegStringTSystems("", ValueName, Value);
        }

        /// <summary>
        /// Writes the native key first and then, on 64-bit systems that have a Wow6432Node key, the
        /// mirror key. A failed native write does not stop the mirror write. The result is true
        /// only if every attempted write succeeded.
        /// </summary>
        private bool writeRegStringTSystems(string Key, string ValueName, string Value)
        {

            // Write 32:
            bool ok = writeRegString(this.TSystemsReg + Key, ValueName, Value);

            // The handle is used only to test that Wow6432Node exists, and is closed before the
            // mirror write.
            RegistryKey RKWow = Registry.LocalMachine.OpenSubKey("Software\\Wow6432Node");
            if (Helper.Is64BitSystem())
            {
                if (RKWow != null)
                {
                    RKWow.Close();
                    ok &= writeRegString(this.TSystemsRegWOW + Key, ValueName, Value);
                }
            }
            return ok;
        }

        /// <summary>
        /// Opens an existing HKLM key with write rights and sets a string value. A missing key is
        /// not created; it shows an error box and returns false. Exceptions, such as a lack of
        /// rights, are also shown in a box and give false.
        /// </summary>
        private bool writeRegString(string Key, string ValueName, string Value)
        {
            try
            {
                string Domaene = Environment.UserDomainName + "\\" + Environment.UserName;
                RegistrySecurity rg = new RegistrySecurity();
                rg.AddAccessRule(new RegistryAccessRule(Domaene, RegistryRights.SetValue | RegistryRights.CreateSubKey | RegistryRights.ReadPermissions | RegistryRights.ChangePermissions, InheritanceFlags.None, PropagationFlags.None, AccessControlType.Deny));
                RegistryKey RKey = Registry.LocalMachine.OpenSubKey(Key,RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.SetValue | RegistryRights.CreateSubKey | RegistryRights.ReadPermissions | RegistryRights.ChangePermissions);
                if (RKey != null)
                {
                    // Values are always written as REG_SZ, which the string casts in readRegistry
                    // rely on.
                    RKey.SetValue(ValueName,Value,RegistryValueKind.String);
                    RKey.Close();
                }
                else
                {
                    MessageBox.Show("Registrierungsschlüssel konnte nicht geöffnet werden","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Registry Error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }
        /// <summary>
        /// Protokoll aktivieren - über Registry
        /// </summary>
        private void setLogLevel(bool bActivate)
        {
            // Activating also sets LogPath. Deactivating only sets LogLevel to "0" and leaves
            // LogPath as it was.
            if (bActivate)
            {
                this.writeRegStringTSystems("LogLevel", "2");
                this.writeRegStringTSystems("LogPath", "c:\\temp\\minidrivertcos");
            }
            else
                writeRegStringTSystems("LogLevel", "0");
            // Refreshes regardless of whether the writes succeeded, so the menus show what the
            // registry actually holds.
            RefreshMe();
        }

        /// <summary>
        /// Pin Pad aktivieren - über Registry
        /// </summary>
        private void setPinPad(bool bActivate)
        {
            // The leading backslash on "\\MSCP" joins the subkey to the base key paths in
            // writeRegStringTSystems.
            if (bActivate)
                writeRegStringTSystems("\\MSCP", "usePinPad", "true");
            else
                writeRegStringTSystems("\\MSCP", "usePinPad", "false");
            RefreshMe();
        }

        private void setCacheMode(int Mode)
        {
            // An unchanged mode returns without writing or refreshing, except 3. If the current
            // mode is 2 and 2 is chosen, nothing happens; choosing 3 when it is already 3 writes
            // again and shows the hint.
            if (this.regCacheMode == Mode && Mode != 3) return;
            // The hint appears only after a successful write; the refresh below runs either way.
            if (writeRegStringTSystems("cacheMode", Mode.ToString()))
                // Hinweis evtl. nötig da die Einstellung erst bei einem Neustart wirksam wird ein Neustart aber verweigert wird
                MessageBox.Show("Eine Änderung des Cache Modes wird erst wirksam, nachdem der Cache des BaseCSP gelöscht wurde:\n HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Cryptography\\Calais\\Cache\n\n Zudem ist ein Neustart erforderlich!", "Änderung nicht sofort wirksam !", MessageBoxButtons.OK, MessageBoxIcon.Information);
            RefreshMe();
        }

        private void setPinCacheMode(int Mode)
        {
            // Unlike setCacheMode, no mode is exempt, so choosing the current mode always returns
            // early without a refresh.
            if (this.regPinCacheMode == Mode) return;
            if (writeRegStringTSystems("UserPCP", Mode.ToString()))
                // Hinweis evtl. nötig da die Einstellung erst bei einem Neustart wirksam wird ein Neustart aber verweigert wird
                MessageBox.Show("Eine Änderung des Pin Cache Modes wird erst wirksam, nachdem der Cache des BaseCSP gelöscht wurde:\n HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Cryptography\\Calais\\Cache\n\n Zudem ist ein Neustart erforderlich!", "Änderung nicht sofort wirksam !", MessageBoxButtons.OK, MessageBoxIcon.Information);
            RefreshMe();
        }

        #region Events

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
        /// Resets the card application after the user confirms a dialog that lists the deletable
        /// CSP files. The application is selected before cleanUp. A failure shows a message and
        /// skips the refresh; success notifies the host and refreshes.
        /// </summary>
        private void bResetApp_Click(object sender, EventArgs e)
        {
            frmReset F = new frmReset();
            // The file list is taken from the card before the dialog opens, so it shows the state
            // at click time.
            F.CSPFiles = CSP.ListDeleteableCSPFiles(myCard);
            if (F.ShowDialog() != DialogResult.OK) return;
            // Applikation selektieren
            if (!myCard.SelectApplicationbyAppID(libSmartCard.Utility.CSP.AIDCSP11).Success)
            {
               MessageBox.Show("Select App. failed!");
                return;
            }
            // Löschen
            if (!libSmartCard.Utility.CSP.cleanUp(myCard))
            {
                MessageBox.Show("MSCP reset failed!");
                return;
            }
            parent.throwOKNotify(this, this.LNG.get("CSPRefresh"), this.LNG.get("GenSuccess"));
            RefreshMe();
        }


        #endregion

        /// <summary>
        /// Reads the CMAP file, parses it into serializedCardCMAPData and writes back what
        /// Serialize returns. A null read aborts before any write.
        /// </summary>
        private void bInitMSCP_Click(object sender, EventArgs e)
        {
            byte[] sCMAPDatafile = quanevioVFS.readCMAPFile(this.myCard);
            if (sCMAPDatafile == null)
                return;
            libSmartCard.Utility.serializedCardCMAPData cmapData = new libSmartCard.Utility.serializedCardCMAPData(sCMAPDatafile);
            int cnt = 0;
            int LastValidEntry = 0;
            // cnt is the 1-based position of each entry; LastValidEntry ends up as the position of
            // the last valid entry. Entries a b c with only b valid give 2.
            foreach (CMAPEntry entry in cmapData.Entries)
            {
                cnt++;
                if (entry.Valid)
                {
                    LastValidEntry = cnt;
                }
            }
            // The write result is not checked and no refresh follows, so the view still shows the
            // state from before the write.
            quanevioVFS.writeCMAPFile(this.myCard, cmapData.Serialize());
        }

        #region Toolbar Events

        /// <summary>
        /// The numbers passed here match the labels of the menu items: 3 NO_CACHE, 2 SESSION_CACHE,
        /// 1 GLOBAL_CACHE.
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

        #endregion

        /// <summary>
        /// Saves an XML protocol of the driver files and two registry trees to a file the user
        /// picks. If the dialog is cancelled, fileName stays empty and nothing is done.
        /// </summary>
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            string fileName = "";
            
                if (this.sfSupportFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    fileName = sfSupportFile.FileName;

            if (fileName != "")
            {
                try
                {
                    XmlNode RootNode;
                    XmlNode SubNode;
                    XmlNode FileNode;
                    XmlAttribute Atn;
                    // Unlike addDriverFileInfo, three paths are listed here, including a 32-bit
                    // name under System32.
                    string[] Drivers=new string[]{"C:\\Windows\\System32\\minidrivertcos.dll","C:\\Windows\\SysWoW64\\minidrivertcos.dll","C:\\Windows\\System32\\minidrivertcos64.dll"};
                    string TSystemsRegPath="Software\\T-Systems\\";
                    string MicroSoftFilePath= "SOFTWARE\\Microsoft\\Cryptography\\Calais\\SmartCards\\";
                    RegistryKey TSystemsRegistry = Registry.LocalMachine.OpenSubKey(TSystemsRegPath);
                    RegistryKey MicroSoftRegistry = Registry.LocalMachine.OpenSubKey(MicroSoftFilePath);
                    XmlDocument doc=new XmlDocument();
                    RootNode = doc.CreateElement(XmlConvert.EncodeName("InstallationProtocol"));
                    //Add Files
                    SubNode = doc.CreateElement(XmlConvert.EncodeName("DriverFiles"));
                    foreach (string File in Drivers)
                    {
                        // EncodeName escapes characters that are not allowed in XML names, so each
                        // element name is the encoded path rather than the raw one.
                        FileNode = doc.CreateElement(XmlConvert.EncodeName(File));
                        Atn = doc.CreateAttribute("Exists");
                        Atn.InnerText = System.IO.File.Exists(File).ToString();
                        FileNode.Attributes.Append(Atn);
                        // Version attributes are added only for files that exist; missing files
                        // carry just Exists="False".
                        if (System.IO.File.Exists(File))
                        {
                            FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(File);
                            Atn = doc.CreateAttribute("FileVersion");
                            Atn.InnerText = fvi.FileVersion;
                            FileNode.Attributes.Append(Atn);

                            Atn = doc.CreateAttribute("ProductVersion");
                            Atn.InnerText = fvi.ProductVersion;
                            FileNode.Attributes.Append(Atn);

                            Atn = doc.CreateAttribute("Debug");
                            Atn.InnerText = fvi.IsDebug.ToString();
                            FileNode.Attributes.Append(Atn);

                        }
                        SubNode.AppendChild(FileNode);
                    }
                    RootNode.AppendChild(SubNode);
                    //Add TSystem Reg
                    SubNode = doc.CreateElement(XmlConvert.EncodeName("TSystemsRegistry"));
                    // Each registry tree is added as one nested element built by readKey.
                    SubNode.AppendChild(this.readKey(TSystemsRegistry,doc));
                    RootNode.AppendChild(SubNode);

                    //Add MicroSoft Registry
                    SubNode = doc.CreateElement(XmlConvert.EncodeName("MicrosoftRegistry"));
                    SubNode.AppendChild(this.readKey(MicroSoftRegistry, doc));
                    RootNode.AppendChild(SubNode);


                    // Only RootNode is written; the XmlDocument itself is never saved. Any
                    // exception during building or writing is shown in a message box.
                    XmlTextWriter XTR = new XmlTextWriter(fileName,null);
                    RootNode.WriteTo(XTR);
                    XTR.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message,"Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
                }
                finally
                {
                }
            }

        }

        /// <summary>
        /// Builds an element for the key recursively, depth first. Each named value becomes an
        /// attribute and each subkey becomes a child element. A null key or document gives null.
        /// </summary>
        private XmlNode readKey(RegistryKey k, XmlDocument Doc)
        {
            if (k == null) return null;
            if (Doc == null) return null;
            XmlNode RetVal = Doc.CreateElement(XmlConvert.EncodeName(k.Name));
            
            foreach (string Value in k.GetValueNames())
            {
                // The unnamed default value is skipped because an empty string cannot be an
                // attribute name.
                if (Value == "")
                {
                    continue;
                }
                XmlAttribute Atn = Doc.CreateAttribute(XmlConvert.EncodeName(Value));
                // Only String and Binary values get text; other kinds, such as DWORD, are added as
                // empty attributes. Binary data is written as hex text.
                if (k.GetValueKind(Value) == RegistryValueKind.String)
                {
                    Atn.InnerText += ((string)k.GetValue(Value));
                }
                else if (k.GetValueKind(Value) == RegistryValueKind.Binary)
                {
                    Atn.InnerText += SBConvert.HexValuesToHexString((byte[])k.GetValue(Value));
                }
                RetVal.Attributes.Append(Atn);
            }
            foreach (string SubKey in k.GetSubKeyNames())
            {
                // Subkeys are opened read-only by name and recursed into in the order
                // GetSubKeyNames returns.
                RetVal.AppendChild(readKey(k.OpenSubKey(SubKey),Doc));
            }
            return RetVal;
        }

        private void normalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The values 0 to 3 match the cases in RefreshMe and readRegistry: Normal, Timed, None
            // and AlwaysPrompt.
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

        /// <summary>
        /// Clicking the button part does nothing; the mode only changes through the drop-down
        /// items.
        /// </summary>
        private void bPinCacheType_ButtonClick(object sender, EventArgs e)
        {

        }

        private void tsmiQUANEVIOCacheAktivieren_Click(object sender, EventArgs e)
        {
            // The QUANEVIO card cache setting takes effect only after the card is inserted again,
            // which the message tells the user.
            if (this.writeRegStringTSystems("CardCache", "1"))
                // Hinweis evtl. nötig da die Einstellung erst bei einem Neustart wirksam wird ein Neustart aber verweigert wird
                MessageBox.Show("Eine Änderung des QUANEVIO Cache Modes wird erst wirksam, nachdem die Smartcard erneut gesteckt worden ist", "Hinweis", MessageBoxButtons.OK, MessageBoxIcon.Information);
            // Refreshes even after a failed write, so the check marks follow the registry.
            RefreshMe();
        }

        private void tsmiQUANEVIOCacheDeaktivieren_Click(object sender, EventArgs e)
        {
            // Same as activating, but writes "0", which RefreshMe shows as deactivated.
            if (this.writeRegStringTSystems("CardCache", "0"))
                // Hinweis evtl. nötig da die Einstellung erst bei einem Neustart wirksam wird ein Neustart aber verweigert wird
                MessageBox.Show("Eine Änderung des QUANEVIO Cache Modes wird erst wirksam, nachdem die Smartcard erneut gesteckt worden ist", "Hinweis", MessageBoxButtons.OK, MessageBoxIcon.Information);
            RefreshMe();
        }

        /// <summary>
        /// KeyGen aktivieren
        /// </summary>
        private void bActivate_Click(object sender, EventArgs e)
        {
            // The result is ignored, because RefreshMe reads the config file from the card again
            // and sets the menu states from what is actually stored.
            this.ActiveGAKP();
            this.RefreshMe();
        }
        /// <summary>
        /// KeyGen deaktivieren
        /// </summary>
        private void bDeactivate_Click(object sender, EventArgs e)
        {
            this.DeactiveGAKP();
            this.RefreshMe();
        }

        private void updateCardCFToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // QUANEVIO4 cards and IDKey 1.0 cards each use their own cache file update; any other card
            // type is only refreshed.
            if (this.myCard.IsQUANEVIO4Card)
            {
                // The two update methods come from different helper classes; this control only
                // chooses between them.
                CSPUniCard.updateCacheFile(this.myCard);
            }
            else if (this.myCard.getCardType() == "IDKey 1.0")
            {
                CSP.updateCacheFile(this.myCard);
            }
            // Runs for every card type, so the CardCF rows show the state after any update.
            RefreshMe();
        }

        private void clearGlobalCacheToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // This removes only the "Cache" value under the Calais cache key, not the key itself; a value
            // already gone counts as cleared.
            RegistryKey k = Registry.LocalMachine.OpenSubKey(CacheReg,true);
            // The key was opened writable above. The false argument stops DeleteValue from
            // throwing when the value is absent.
            k.DeleteValue("Cache", false);
            k.Close();
            // Notifies the host with no refresh, since nothing in the view reads this value.
            parent.throwOKNotify(this, this.LNG.get("ClearGlobalCache"), this.LNG.get("GenSuccess"));
        }
    }
}
