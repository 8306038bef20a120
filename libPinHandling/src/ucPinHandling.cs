/*
 * Shows one smart-card PIN with its status and offers the actions for it: enter, change, reset the
 * retry counter, initialise, unlock, and read or delete a PUK file. LoadData stores the PIN
 * description and the card and then calls updateLanguage, which relabels the buttons and calls
 * ReloadInternalData. ReloadInternalData reads the PIN status from the card, rebuilds the
 * parameter view and the unlock drop-down, and decides which buttons can be used. The PIN handlers
 * select the PIN's application unless the PIN is global and run the matching UIFunctions call on a
 * worker task. When a PIN pad is used, they show a modal hint dialog that a task continuation
 * closes. Results are turned into a ControlCode, reported to the parent PinHandling through
 * PinChanged and shown to the user. LoadData must run before any handler, since every one of them
 * reads myCard and myInfo.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using libInterface;
using libSmartCard;
using libSmartCard.Utility;
using libSmartCard.UI;

namespace libPinHandling
{
    public partial class ucPinHandling : ucLanguage
    {
        /// <summary>
        /// Card that every operation in this control uses; set by LoadData and null until then.
        /// </summary>
        SmartCard myCard;

        /// <summary>
        /// Has the same signature as UIFunctions.doPinLogin; LoginForPukHandling binds this
        /// delegate to that method and invokes it inside Task.Run.
        /// </summary>
        private delegate System.Tuple<UIFunctions.LoginReturn, PinRuleReturnValue> doPinLoginDelegate(byte bPinID, string sPinName, SmartCard myCard, int iMinLen, int iMaxLen, bool UsePinPad, string ConfigPath, bool DigitsOnly);
        private delegate System.Tuple<UIFunctions.LoginReturn, PinRuleReturnValue> doPinResetDelegate(byte bPinID, string sPinName, String sResetPinName, SmartCard myCard, int iMinLenReset, int iMaxLenReset, int iMinLenNew, int iMaxLenNew, bool UsePinPad, string ConfigPath);
        private delegate System.Tuple<UIFunctions.LoginReturn, PinRuleReturnValue> doPinResetHBADelegate(byte bPinID, string sPinName, String sResetPinName, SmartCard myCard, int iMinLenReset, int iMaxLenReset, int iMinLenNew, int iMaxLenNew, bool UsePinPad, string ConfigPath, bool DigitsOnly,bool resetOnly, string appID);
        private delegate System.Tuple<UIFunctions.LoginReturn, PinRuleReturnValue> doPinInitDelegate(byte bPinID, string sPinName, String sNullPin, SmartCard myCard, int iMinLen, int iMaxLen, bool UsePinPad, string ConfigPath);
        private delegate void closePinPadDialogDelegate(IAsyncResult ar);

        /// <summary>
        /// One-byte PIN reference taken from the first byte of the hex ID in LoadData; most PIN
        /// calls here pass it as the PIN to act on.
        /// </summary>
        byte bPinID;
        /// <summary>
        /// Copy of the card's null-PIN flag from the last successful ReloadInternalData. It starts
        /// as true, so until a status has been read, enter and reset-count are refused and
        /// initialise is allowed.
        /// </summary>
        bool bNullPin = true;
        /// <summary>
        /// Description of the PIN shown here, including ID, application ID, length limits, reset
        /// sources and PUK settings; set by LoadData.
        /// </summary>
        PinInfo myInfo;
        /// <summary>
        /// True when the PUK file named in myInfo exists under the MF. Only PUK entries refresh it
        /// in ReloadInternalData, so for other PINs it keeps its last value, which is false at
        /// first.
        /// </summary>
        bool bPukFileExists;
        /// <summary>
        /// Owning PinHandling. It supplies the language, the settings in v (pad use, config path,
        /// extended view), notifications, PinChanged and the lookup of PIN descriptions by name.
        /// </summary>
        private PinHandling myParent;

        /// <summary>
        /// Hint dialog shown while a PIN pad flow runs. Each pad flow replaces it, and a
        /// continuation closes whichever instance the field holds when that continuation runs.
        /// </summary>
        PinEnterPinPad PinPadDialog;

        /// <summary>
        /// The base control gets a language table built for the parent's current language and the
        /// parent's ExtendedView flag; the parent is stored so later calls can reach its settings
        /// and events.
        /// </summary>
        public ucPinHandling(PinHandling daParent)
            : base(new mlPinHandling(daParent.Language), daParent.v.ExtendedView)
        {
            InitializeComponent();
            myParent = daParent;
            myLanguage.Language = myParent.Language;
        }


        /// <summary>
        /// Binds the control to one PIN and card and refreshes it at once. For example, an ID of
        /// "82" gives bPinID 0x82; a longer hex ID uses only its first byte. The refresh talks to
        /// the card, so the card has to be usable when this is called.
        /// </summary>
        public void LoadData(PinInfo Info, SmartCard Card)
        {
            
            bPinID = SBConvert.HexStringToByte(Info.ID)[0];
            myCard = Card;
            myInfo = Info;
            // updateLanguage ends in ReloadInternalData, so loading also reads the card status and
            // rebuilds the view.
            this.updateLanguage(myParent.Language);
        }

        /// <summary>
        /// The base update comes first, then the button captions are reloaded. A full reload
        /// follows because the parameter view and the drop-down entries get their texts from the
        /// language table at build time.
        /// </summary>
        public override void updateLanguage(Languages l)
        {
            base.updateLanguage(l);
            bPinEnter.Text = myLanguage.get("ucPinEnter");
            bPinChange.Text = myLanguage.get("ucPinChange");
            bPinResetCount.Text = myLanguage.get("ucPinReset");
            bPinInit.Text = myLanguage.get("ucPinInit");
            bFreischalten.Text = myLanguage.get("ucPinFree");
            bPukFile.Text = myLanguage.get("ucPukFile");
            bPukDelete.Text = myLanguage.get("ucPukDelete");
            ReloadInternalData();
        }
        
        /// <summary>
        /// Reads the current PIN status and rebuilds everything shown from it: the parameter rows,
        /// the unlock drop-down items, button visibility and enabled states, and bNullPin.
        /// </summary>
        public void ReloadInternalData()
        {
            // Any exception, card errors included, is shown, and the PIN operations are switched
            // off, since the panel, the drop-down and bNullPin may still hold the previous state.
            try
            {
                myLanguage.Language = myParent.Language;
                PinStatus myStatus = null;
                // A PIN that belongs to an application is read after selecting that application; a
                // global PIN is read in whatever selection the card currently has.
                if (!myInfo.GlobalPin)
                    myCard.SelectApplicationbyAppID(myInfo.AID);
                myStatus = myCard.getPinStatus(bPinID);
                bNullPin = myStatus.NullPin;
                // A new parameter view with its own language table is built on each reload and
                // replaces the previous one further down.
                ucParamsView param = new ucParamsView("ibTitle", new mlPinHandling(myLanguage.Language));
                param.addKey(myLanguage.get("ibName"), myInfo.Name);
                if (myInfo.GlobalPin)
                    param.addKey(myLanguage.get("ibAID"), myLanguage.get("ibGlobal"));
                else
                    param.addKey(myLanguage.get("ibAID"), myInfo.AID);
                // Non-HBA cards show the raw ID. On HBA cards only IDs 0x02 and 0x82 get an ID
                // row, each shown one lower: 0x02 appears as "01" and 0x82 as "81". Other HBA PINs
                // get no ID row.
                if (isHBA() == false)
                    param.addKey(myLanguage.get("ibPinID"), myInfo.ID);
                else
                {
                    if (myInfo.IDAsByte == 0x02 || myInfo.IDAsByte == 0x82) //AUT and AUT Signature Pin
                    {
                        Byte ID = myInfo.IDAsByte;
                        // The decrement works on the local copy, so myInfo.IDAsByte keeps its
                        // value.
                        param.addKey(myLanguage.get("ibPinID"), (ID -= 0x01).ToString("X2"));
                    }
                }
                // The reset PIN row and the reset key row are added only when their names are not
                // the empty string.
                if (myInfo.ResetbyName != "")
                    param.addKey(myLanguage.get("ibResetPin"), myInfo.ResetbyName);
                if (myInfo.ResetbyCRName != "")
                    param.addKey(myLanguage.get("ibResetKey"), myInfo.ResetbyCRName);
                param.addKey(myLanguage.get("ibminlen"), myInfo.MinLenAsString);
                param.addKey(myLanguage.get("ibmaxlen"), myInfo.MaxLenAsString);
                // The retry counter row is left out while the PIN is still in its null-PIN state.
                if (!myStatus.NullPin)
                    param.addKey(myLanguage.get("ibfbz"), myStatus.RetryCount.ToString());
                // For a PUK entry, the MF is selected to test whether the PUK file exists. This
                // leaves the card positioned at the MF after the reload.
                if (myInfo.isPuk)
                {
                    param.addKey(myLanguage.get("ibpuk"), myInfo.PukFile);
                    myCard.SelectMF();
                    bPukFileExists = myCard.FileExists(myInfo.PukFile);
                }
                else
                {
                    // For a non-PUK PIN in null-PIN state, the flag is listed under a key that
                    // depends on the card type. Nothing is added when the PIN is not in that
                    // state.
                    if (myStatus.NullPin && !isHBA())
                        param.addKey(myLanguage.get("ibnullpin"), myStatus.NullPin);
                    else if (myStatus.NullPin && isHBA())
                        param.addKey(myLanguage.get("ibtransportpin"), myStatus.NullPin);
                }

                // The previous view is disposed and panel1 cleared; the new one is attached and
                // docked to fill the panel.
                for (int i = panel1.Controls.Count - 1; i >= 0; i--)
                    panel1.Controls[i].Dispose();
                panel1.Controls.Clear();
                param.Parent = panel1;
                param.Dock = DockStyle.Fill;

                // The drop-down is rebuilt on each reload, and clearing it first stops items and
                // Click handlers from piling up. bFreischalten_Click tells the items apart only by
                // their Tag strings.
                bFreischalten.DropDownItems.Clear();
                // The test uses ResetBy, while the item label uses ResetbyName.
                if (myInfo.ResetBy != "")
                {
                    ToolStripMenuItem tmi = new ToolStripMenuItem();
                    tmi.Text = myLanguage.get("ibResetby") + myInfo.ResetbyName;
                    tmi.Click += bFreischalten_Click;
                    tmi.Tag = "PIN";
                    bFreischalten.DropDownItems.Add(tmi);
                }
                // A challenge-response reset entry is offered when ResetByCR is not the empty
                // string; its label uses ResetbyCRName.
                if (myInfo.ResetByCR != "")
                {
                    ToolStripMenuItem tmi = new ToolStripMenuItem();
                    tmi.Text = myLanguage.get("ibResetby") + myInfo.ResetbyCRName;
                    tmi.Click += bFreischalten_Click;
                    tmi.Tag = "CRKEY";
                    bFreischalten.DropDownItems.Add(tmi);
                }
                // A static PUK adds two entries. "PUK" is treated as reset only, and "PUKNEW" as
                // reset with a new PIN, through the resetOnly flag in bFreischalten_Click.
                if (myInfo.StaticResetPUK)
                {
                    ToolStripMenuItem tmi = new ToolStripMenuItem();
                    tmi.Text = myLanguage.get("ibResetby") + "PUK";
                    tmi.Click += bFreischalten_Click;
                    tmi.Tag = "PUK";
                    bFreischalten.DropDownItems.Add(tmi);
                    tmi = new ToolStripMenuItem();
                    tmi.Text = myLanguage.get("ibResetby") + "PUK" + myLanguage.get("ibResetNewPIN");
                    tmi.Click += bFreischalten_Click;
                    tmi.Tag = "PUKNEW";
                    bFreischalten.DropDownItems.Add(tmi);
                }
                // Both PUK file buttons appear only for a PUK entry whose file was found in this
                // reload.
                bPukFile.Visible = myInfo.isPuk && bPukFileExists;
                bPukDelete.Visible = myInfo.isPuk && bPukFileExists;
                bPinInit.Visible = !myInfo.isPuk;
                // Initialise is usable only in null-PIN state. Enter, change and reset-count need
                // the PIN to be neither null nor locked.
                bPinInit.Enabled = myStatus.NullPin;
                bPinEnter.Enabled = !myStatus.NullPin && !myStatus.Locked;
                bPinChange.Enabled = !myStatus.NullPin && !myStatus.Locked;
                bPinResetCount.Enabled = !myStatus.NullPin && !myStatus.Locked;
                if (isHBA())
                {
                    // On HBA cards, unlocking also requires a locked PIN. On other cards it needs
                    // only at least one reset item and a non-null PIN. For example, an unlocked,
                    // non-null PIN with one reset item enables unlock on a non-HBA card but not on
                    // an HBA card.
                    bFreischalten.Enabled = bFreischalten.DropDownItems.Count > 0 && myStatus.Locked && !myStatus.NullPin;
                }
                else
                {
                    bFreischalten.Enabled = bFreischalten.DropDownItems.Count > 0 && !myStatus.NullPin;
                }
                 
            }
            catch (Exception ex)
            {
                // Only the PIN operation buttons are switched off here; the PUK file buttons keep
                // the visibility they had before.
                bPinEnter.Enabled = bPinChange.Enabled = bPinResetCount.Enabled = bPinInit.Enabled = bFreischalten.Enabled = false;
                MessageBox.Show(ex.Message, myLanguage.get("ucGenError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Returns true unless the PIN is marked SigG, the PIN pad is switched off, and the user
        /// cancels the warning. Callers stop without any message when it returns false.
        /// </summary>
        private bool checkAndInfoSigG()
        {
            if (myInfo.isSigG && !myParent.v.UsePinPad)
            {
                if (MessageBox.Show(myLanguage.get("ucPinUsePad"), "PinPad",
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Treats the card as HBA when getCardType() exactly matches one of a fixed list of eight
        /// strings; the match is exact and case-sensitive. Each test calls getCardType() again. The
        /// result picks labels, the pad use in PIN entry, the unlock gating and the route taken by
        /// initialise.
        /// </summary>
        private bool isHBA()
        {
            if (myCard.getCardType() == "Heilberufsausweis G2")
                return true;
            if (myCard.getCardType() == "D27600014601")
                return true;
            if (myCard.getCardType() == "elektronischer Arztausweis")
                return true;
            if (myCard.getCardType() == "elektronischer Psychotherapeutenausweis")
                return true;
            if (myCard.getCardType() == "elektronischer Zahnarztausweis")
                return true;
            if (myCard.getCardType() == "Institutionskarte")
                return true;
            if (myCard.getCardType() == "Kassenärztliche Bundesvereingung Praxisausweis")
                return true;
            if (myCard.getCardType() == "Kassenzahnärztliche Bundesvereinigung Praxisausweis")
                return true;
            return false;
        }

        /// <summary>
        /// Verifies PIN reference 0x00 with length limits 6 to 18 and returns true only for Erfolg.
        /// The rule result is not read. Both PUK handlers call this inside a card transaction they
        /// have already begun.
        /// </summary>
        private bool LoginForPukHandling()
        {
            UIFunctions.LoginReturn retVal;
            PinRuleReturnValue pinPRet;
            
            if (myParent.v.UsePinPad)
            {
                doPinLoginDelegate LoginObject = UIFunctions.doPinLogin;

                // The pad path runs the login on a worker task so that the modal hint dialog can
                // keep the UI thread responsive while the user types on the pad.
                var task = Task.Run(() =>
                {
                    return LoginObject(0x00, "Pin Card", myCard, 6, 18, myParent.v.UsePinPad, myParent.v.PathToConfig, false);
                });

                if (myCard.SupportsVerifyPinPad)
                {
                    PinPadDialog = new PinEnterPinPad(myLanguage.get("ucPinPad"));
                    // The continuation runs on a thread-pool thread, so it closes the dialog
                    // through BeginInvoke on the control's UI thread, as WinForms requires.
                    task.ContinueWith((Task<Tuple<UIFunctions.LoginReturn, PinRuleReturnValue>> completedTask) =>
                    {
                        this.BeginInvoke((Action)(() =>
                        {
                            PinPadDialog.Close();
                        }));
                    });
                    PinPadDialog.ShowDialog();
                }
                // Task.Result blocks until the login has finished. If the card does not support
                // pad verification, no dialog is shown and this line waits directly.
                pinPRet = task.Result.Item2;
                retVal = task.Result.Item1;
            }
            else
            {
                // Without a pad, the login is called directly on the UI thread with a different
                // name argument than the pad path uses.
                Tuple<UIFunctions.LoginReturn, PinRuleReturnValue> ret =
                    UIFunctions.doPinLogin(0x00, "Pin", myCard, 6, 18, myParent.v.UsePinPad, myParent.v.PathToConfig,false);
                retVal = ret.Item1;
                pinPRet = ret.Item2;
            }
            return retVal == UIFunctions.LoginReturn.Erfolg;
        }

        /// <summary>
        /// Verifies the PIN once, reports the outcome as a notification and to the parent, then
        /// reloads the status, which shows the new retry count.
        /// </summary>
        private void bPinEnter_Click(object sender, EventArgs e)
        {
            // A PIN still in null-PIN state cannot be verified, so the click is refused with an
            // error box.
            if (bNullPin)
            {
                MessageBox.Show(myLanguage.get("ucNullPin"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (checkAndInfoSigG())
            {
                if (!myInfo.GlobalPin)
                    myCard.SelectApplicationbyAppID(myInfo.AID);
                UIFunctions.LoginReturn retVal = UIFunctions.LoginReturn.AbgebrochenAnwender;
                PinRuleReturnValue pinPRet = null;
                // The pad flag passed in is false on HBA cards even when the pad is configured, so
                // HBA cards always use entry without the pad here.
                var task = Task.Run(() =>
                {
                    return UIFunctions.doPinLogin(bPinID, myInfo.Name, myCard, myInfo.MinLen, myInfo.MaxLen, !isHBA() && myParent.v.UsePinPad, myParent.v.PathToConfig, false);
                });

                // The hint dialog is shown only when the pad is configured, the card is not HBA
                // and the card supports pad verification; otherwise the Result reads below just
                // wait for the task.
                if (myParent.v.UsePinPad && !isHBA() && myCard.SupportsVerifyPinPad)
                {
                    PinPadDialog = new PinEnterPinPad(myLanguage.get("ucPinPad"));
                    task.ContinueWith((Task<Tuple<UIFunctions.LoginReturn, PinRuleReturnValue>> completedTask) =>
                    {
                        this.BeginInvoke((Action)(() =>
                        {
                            PinPadDialog.Close();
                        }));
                    }); 
                    PinPadDialog.ShowDialog();
                }
                pinPRet = task.Result.Item2;
                retVal = task.Result.Item1;
                    
                // Cancellation by the user or by the system, or a lost card connection, skips
                // reporting, PinChanged and the reload.
                if (retVal != UIFunctions.LoginReturn.AbgebrochenAnwender && retVal != UIFunctions.LoginReturn.AbgebrochenSystem && myCard.Connected)
                {
                    ControlCode returnControl;
                    // Erfolg maps to PinSucess with a 2000-duration OK notification. RegelError
                    // maps to PinError with a message for the specific rule. Any other outcome
                    // maps to PinError with a generic error notification.
                    switch (retVal)
                    {
                        case UIFunctions.LoginReturn.Erfolg:
                            returnControl = ControlCode.PinSucess;
                            myParent.throwShowNotify(this, new NotifyShowEventArgs(myInfo.Name, new string[] { myLanguage.get("ucPinSucess") }, NotifyImages.OK, 2000));
                            break;
                        case UIFunctions.LoginReturn.RegelError:
                            returnControl = ControlCode.PinError;
                            // Without rule details, the handler returns at once, so neither
                            // PinChanged nor ReloadInternalData runs.
                            if (pinPRet == null) return;
                            switch (pinPRet.Value)
                            {
                                case PinVerifyReturn.SUCCESS:
                                    break;
                                case PinVerifyReturn.TOSHORT:
                                    myParent.throwShowNotify(this, new NotifyShowEventArgs(myInfo.Name, new string[] { myLanguage.get("ucPinRuleToShort") }, NotifyImages.Error, 2000));
                                    break;
                                case PinVerifyReturn.BLACKLISTED:
                                    myParent.throwShowNotify(this, new NotifyShowEventArgs(myInfo.Name, new string[] { myLanguage.get("ucPinRuleToShort") }, NotifyImages.Error, 2000));
                                    break;
                                case PinVerifyReturn.KEYBOARDSEQUENCE:
                                    // The message is a heading, a line break, then a text for rule
                                    // id 1 or 2; other ids, or an AlwaysOk rule, add nothing after
                                    // the break.
                                    String temp = myLanguage.get("ucPinRuleRuledout");
                                    temp += Environment.NewLine;
                                    if (pinPRet.Rule.RuleType != PinRuleType.AlwaysOk)
                                    {
                                        switch (pinPRet.Rule.Id)
                                        {
                                            case 1:
                                                temp += myLanguage.get("ucPinRuleRuledoutId1");
                                                break;
                                            case 2:
                                                temp += myLanguage.get("ucPinRuleRuledoutId2");
                                                break;
                                        }
                                    }
                                    // Splitting on the characters of NewLine treats each of them
                                    // as a separator. With "\r\n", "A\r\nB" becomes {"A", "",
                                    // "B"}, so the notification gets an empty middle line.
                                    myParent.throwShowNotify(this, new NotifyShowEventArgs(myInfo.Name,temp.Split(Environment.NewLine.ToCharArray()), NotifyImages.Error, 2000));
                                    break;
                                case PinVerifyReturn.GENERALERROR:
                                    myParent.throwShowNotify(this, new NotifyShowEventArgs(myInfo.Name, new string[] { myLanguage.get("ucPinRuleUnknownError") }, NotifyImages.Error, 2000));
                                    break;
                                case PinVerifyReturn.UNKNOWN:
                                    myParent.throwShowNotify(this, new NotifyShowEventArgs(myInfo.Name, new string[] { myLanguage.get("ucPinRuleUnknownError") }, NotifyImages.Error, 2000));
                                    break;
                                case PinVerifyReturn.SIMILAR:
                                    myParent.throwShowNotify(this, new NotifyShowEventArgs(myInfo.Name, new string[] { myLanguage.get("ucPinRuleToShort") }, NotifyImages.Error, 2000));
                                    break;
                                default:
                                    myParent.throwShowNotify(this, new NotifyShowEventArgs(myInfo.Name, new string[] { myLanguage.get("ucPinRuleUnknownError") }, NotifyImages.Error, 2000));
                                    break;
                            }
                            break;
                        default:
                            returnControl = ControlCode.PinError;
                            myParent.throwShowNotify(this, new NotifyShowEventArgs(myInfo.Name, new string[] { myLanguage.get("ucPinError") }, NotifyImages.Error, 2000));
                            break;
                    }
                    // The parent is told the result before the reload, so both the parent and this
                    // view reflect the attempt.
                    myParent.PinChanged(myInfo, returnControl);
                    ReloadInternalData();
                }
            }
        }

        /// <summary>
        /// Closes the hint dialog if one exists, using Invoke when called from a thread other than
        /// the dialog's own. Its IAsyncResult parameter matches closePinPadDialogDelegate.
        /// </summary>
        private void closePinPadDialog(IAsyncResult ar)
        {
            if (PinPadDialog != null)
            {
                if (PinPadDialog.InvokeRequired)
                    PinPadDialog.Invoke((MethodInvoker)PinPadDialog.Close);
                else
                    PinPadDialog.Close();
            }
        }

        /// <summary>
        /// Changes the PIN and reports the outcome as a notification and to the parent. Unlike
        /// enter, HBA cards may change a PIN that is still in null-PIN state.
        /// </summary>
        private void bPinChange_Click(object sender, EventArgs e)
        {
            if (bNullPin && !isHBA())
            {
                myParent.throwShowNotify(this, new NotifyShowEventArgs(myInfo.Name, new string[] { myLanguage.get("ucNullPin") }, NotifyImages.Error, 2000));
                return;
            }
            if (checkAndInfoSigG())
            {
                if (!myInfo.GlobalPin)
                    myCard.SelectApplicationbyAppID(myInfo.AID);
                UIFunctions.LoginReturn retVal;
                PinRuleReturnValue pinPRet;
                // The pad path here depends only on the pad setting; the card type is not checked,
                // unlike in enter.
                if (myParent.v.UsePinPad)
                {
                    var task =Task.Run(() =>
                    {
                        return UIFunctions.doPinChange(bPinID, myInfo.Name, myCard, myInfo.MinLen, myInfo.MaxLen, myParent.v.UsePinPad, myParent.v.PathToConfig, false);
                    });
                    
                    if (myCard.SupportsVerifyPinPad)
                    {
                        // The pad hint lists three steps: the current PIN, the new PIN, then the
                        // new PIN again.
                        PinPadDialog = new PinEnterPinPad("1. " + myLanguage.get("ucPinPad") + "\n" + "2. " + myLanguage.get("ucPinNew") + "\n" + "3. " + myLanguage.get("ucPinPadNewR"));
                        task.ContinueWith((Task<Tuple<UIFunctions.LoginReturn, PinRuleReturnValue>> completedTask) =>
                        {
                            this.BeginInvoke((Action)(() =>
                            {
                                PinPadDialog.Close();
                            }));
                        });
                        PinPadDialog.ShowDialog();
                    }
                    retVal = task.Result.Item1;
                    pinPRet = task.Result.Item2;

                }
                else
                {
                    // Without a pad, an HBA card in null-PIN state uses the overload that takes
                    // "transport". Any other case uses the plain overload. Both return the rule
                    // result through pinPRet.
                    if(isHBA() && bNullPin)
                        retVal = UIFunctions.doPinChange(bPinID, myInfo.Name, myCard, myInfo.MinLen, myInfo.MaxLen, myParent.v.UsePinPad, "transport", myParent.v.PathToConfig, false, out pinPRet, out short HBAPinRetries);
                    else
                        retVal = UIFunctions.doPinChange(bPinID, myInfo.Name, myCard, myInfo.MinLen, myInfo.MaxLen, myParent.v.UsePinPad, myParent.v.PathToConfig, out pinPRet, out short HBAPinRetries);
                }
                // Only cancellation by the user is skipped here. A system cancel reaches the
                // default branch and shows ucChangeError.
                if (retVal != UIFunctions.LoginReturn.AbgebrochenAnwender && myCard.Connected)
                {
                    ControlCode returnControl;
                    switch (retVal)
                    {
                        case UIFunctions.LoginReturn.Erfolg:
                            returnControl = ControlCode.PinChangeSuccess;
                            // The success text depends on bPukFileExists, which only PUK entries
                            // refresh in ReloadInternalData.
                            if (bPukFileExists)
                                myParent.throwShowNotify(this, new NotifyShowEventArgs(myInfo.Name, new string[] { myLanguage.get("ucChangeSuccessPuk") }, NotifyImages.OK, 2000));
                            else
                                myParent.throwShowNotify(this, new NotifyShowEventArgs(myInfo.Name, new string[] { myLanguage.get("ucChangeSuccess") }, NotifyImages.OK, 2000));
                            break;
                        case UIFunctions.LoginReturn.RegelError:
                            returnControl = ControlCode.PinError;
                            if (pinPRet == null) return;
                            switch (pinPRet.Value)
                            {
                                case PinVerifyReturn.SUCCESS:
                                    break;
                                case PinVerifyReturn.TOSHORT:
                                    myParent.throwShowNotify(this, new NotifyShowEventArgs(myInfo.Name, new string[] { myLanguage.get("ucPinRuleToShort") }, NotifyImages.Error, 2000));
                                    break;
                                case PinVerifyReturn.BLACKLISTED:
                                    myParent.throwShowNotify(this, new NotifyShowEventArgs(myInfo.Name, new string[] { myLanguage.get("ucPinRuleToShort") }, NotifyImages.Error, 2000));
                                    break;
                                case PinVerifyReturn.KEYBOARDSEQUENCE:
                                    String temp = myLanguage.get("ucPinRuleRuledout");
                                    temp += Environment.NewLine;
                                    if (pinPRet.Rule.RuleType != PinRuleType.AlwaysOk)
                                    {
                                        switch (pinPRet.Rule.Id)
                                        {
                                            case 1:
                                                temp += myLanguage.get("ucPinRuleRuledoutId1");
                                                break;
                                            case 2:
                                                temp += myLanguage.get("ucPinRuleRuledoutId2");
                                                break;
                                        }
                                    }
                                    myParent.throwShowNotify(this, new NotifyShowEventArgs(myInfo.Name, temp.Split(Environment.NewLine.ToCharArray()), NotifyImages.Error, 2000));
                                    break;
                                case PinVerifyReturn.GENERALERROR:
                                    myParent.throwShowNotify(this, new NotifyShowEventArgs(myInfo.Name, new string[] { myLanguage.get("ucPinRuleUnknownError") }, NotifyImages.Error, 2000));
                                    break;
                                case PinVerifyReturn.UNKNOWN:
                                    myParent.throwShowNotify(this, new NotifyShowEventArgs(myInfo.Name, new string[] { myLanguage.get("ucPinRuleUnknownError") }, NotifyImages.Error, 2000));
                                    break;
                                case PinVerifyReturn.SIMILAR:
                                    myParent.throwShowNotify(this, new NotifyShowEventArgs(myInfo.Name, new string[] { myLanguage.get("ucPinRuleToShort") }, NotifyImages.Error, 2000));
                                    break;
                                default:
                                    myParent.throwShowNotify(this, new NotifyShowEventArgs(myInfo.Name, new string[] { myLanguage.get("ucPinRuleUnknownError") }, NotifyImages.Error, 2000));
                                    break;
                            }
                            break;
                        default:
                            returnControl = ControlCode.PinError;
                            myParent.throwShowNotify(this, new NotifyShowEventArgs(myInfo.Name, new string[] { myLanguage.get("ucChangeError") }, NotifyImages.Error, 2000));
                            break;
                    }
                    myParent.PinChanged(myInfo, returnControl);
                    ReloadInternalData();
                }
            }
        }

        /// <summary>
        /// Initialises a PIN in null-PIN state, using myInfo.NullPin as the starting value on
        /// non-HBA cards. HBA cards go to bPinChange_Click instead, which covers changing the
        /// transport PIN.
        /// </summary>
        private void bPinInit_Click(object sender, EventArgs e)
        {
            if (!bNullPin)
            {
                MessageBox.Show(myLanguage.get("ucNoNullPin"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // The && condition evaluates checkAndInfoSigG first. On an HBA card, cancelling that
            // warning still reaches the else-if, and bPinChange_Click asks the same question
            // again.
            if (checkAndInfoSigG() && !isHBA())
            {
                if (!myInfo.GlobalPin)
                    myCard.SelectApplicationbyAppID(myInfo.AID);
                UIFunctions.LoginReturn retVal;
                PinRuleReturnValue pinPRet;
                if (myParent.v.UsePinPad)
                {
                    var task = Task.Run(() =>
                    {
                        return UIFunctions.doPinInit(bPinID, myInfo.Name, myInfo.NullPin, myCard, myInfo.MinLen, myInfo.MaxLen, myParent.v.UsePinPad, myParent.v.PathToConfig);
                    });
                    if (myCard.SupportsVerifyPinPad)
                    {
                        // The pad hint lists two steps: the new PIN, then the new PIN again.
                        PinPadDialog = new PinEnterPinPad("1. " + myLanguage.get("ucPinNew") + "\n" + "2. " + myLanguage.get("ucPinPadNewR"));
                        task.ContinueWith((Task<Tuple<UIFunctions.LoginReturn, PinRuleReturnValue>> completedTask) =>
                        {
                            this.BeginInvoke((Action)(() =>
                            {
                                PinPadDialog.Close();

                            }));
                        });
                        PinPadDialog.ShowDialog();
                    }
                    retVal = task.Result.Item1;
                    pinPRet = task.Result.Item2;
                }
                else
                {
                    // Without a pad, the call still runs on a task, but Result is read straight
                    // away, so the UI thread waits for it.
                    var task = Task.Run(() =>
                    {
                        return UIFunctions.doPinInit(bPinID, myInfo.Name, myInfo.NullPin, myCard, myInfo.MinLen, myInfo.MaxLen, myParent.v.UsePinPad, myParent.v.PathToConfig);
                    });
                    retVal = task.Result.Item1;
                    pinPRet = task.Result.Item2;
                }
                if (retVal != UIFunctions.LoginReturn.AbgebrochenAnwender && myCard.Connected)
                {
                    ControlCode returnControl;
                    switch (retVal)
                    {
                        case UIFunctions.LoginReturn.Erfolg:
                            returnControl = ControlCode.PinInitSuccsess;
                            // Initialise reports through message boxes, not through the parent's
                            // notifications.
                            MessageBox.Show(myLanguage.get("ucPinInitSuccess"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            break;
                        case UIFunctions.LoginReturn.RegelError:
                            returnControl = ControlCode.PinError;
                            if (pinPRet == null) return;
                            switch (pinPRet.Value)
                            {
                                case PinVerifyReturn.SUCCESS:
                                    break;
                                case PinVerifyReturn.TOSHORT:
                                    MessageBox.Show(myLanguage.get("ucPinRuleToShort"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                case PinVerifyReturn.BLACKLISTED:
                                    MessageBox.Show(myLanguage.get("ucPinRuleToShort"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                case PinVerifyReturn.KEYBOARDSEQUENCE:
                                    String temp = myLanguage.get("ucPinRuleRuledout");
                                    temp += Environment.NewLine;
                                    if (pinPRet.Rule.RuleType != PinRuleType.AlwaysOk)
                                    {
                                        switch (pinPRet.Rule.Id)
                                        {
                                            case 1:
                                                temp += myLanguage.get("ucPinRuleRuledoutId1");
                                                break;
                                            case 2:
                                                temp += myLanguage.get("ucPinRuleRuledoutId2");
                                                break;
                                        }
                                    }
                                    MessageBox.Show(temp, myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                case PinVerifyReturn.GENERALERROR:
                                    MessageBox.Show(myLanguage.get("ucPinRuleUnknownError"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                case PinVerifyReturn.UNKNOWN:
                                    MessageBox.Show(myLanguage.get("ucPinRuleUnknownError"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                case PinVerifyReturn.SIMILAR:
                                    MessageBox.Show(myLanguage.get("ucPinRuleToShort"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                default:
                                    MessageBox.Show(myLanguage.get("ucPinRuleUnknownError"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                            }
                            break;
                        default:
                            returnControl = ControlCode.PinError;
                            MessageBox.Show(myLanguage.get("ucPinInitError"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                    }

                    // PinChanged and the reload run after every result that was not skipped,
                    // except RegelError without rule details, which returned earlier.
                    myParent.PinChanged(myInfo, returnControl);
                    ReloadInternalData();
                }
            }
            else if (isHBA())
            {
                bPinChange_Click(this, e);
            }
        }

        /// <summary>
        /// Handles a click on a drop-down item and picks the unlock method from its Tag: "CRKEY"
        /// (challenge-response key), "PIN" (reset PIN) or "PUK"/"PUKNEW". Whatever the branch does,
        /// the status is reloaded at the end if the card is still connected.
        /// </summary>
        private void bFreischalten_Click(object sender, EventArgs e)
        {
            // The exact type must match; a subclass of ToolStripMenuItem is ignored.
            if (sender.GetType() != typeof(ToolStripMenuItem))
                return; // Unknown sender!!

            if ((string)((ToolStripMenuItem)sender).Tag == "CRKEY")
            {
                CRKeyInfo myKeyInfo = new CRKeyInfo();
                CRKeyEnter myEnter = new CRKeyEnter(myLanguage.get("ucEnterKey") + " " + myInfo.ResetbyCRName, 24);
                if (myEnter.ShowDialog() == DialogResult.OK)
                {
                    if (!myInfo.GlobalPin)
                        myCard.SelectApplicationbyAppID(myInfo.AID);
                    // Only the first byte of the hex ResetByCR serves as the key reference; the
                    // entered key text is converted to bytes in full.
                    if (myCard.AuthenticateCR(SBConvert.HexStringToByte(myInfo.ResetByCR)[0], SBConvert.HexStringToByte(myEnter.MyKey)).Success)
                    {
                        PinChange PinChangeObject = new PinChange(myLanguage.get("ucPinNew"));
                        if (PinChangeObject.ShowDialog() == DialogResult.OK)
                        {
                            // After the successful authentication, the reset is sent with null in
                            // place of a reset code and with the PIN entered in PinChange as the
                            // new value.
                            if (myCard.resetPin(SBConvert.HexStringToByte(myInfo.ID)[0], null, PinChangeObject.MyNewPin).Success)
                            {
                                MessageBox.Show(myLanguage.get("ucResetSuccess"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                // A successful key-based reset is reported as PinInitSuccsess. A
                                // failed authentication shows an error box but does not notify the
                                // parent.
                                myParent.PinChanged(myInfo, ControlCode.PinInitSuccsess);
                            }
                            else
                            {
                                MessageBox.Show(myLanguage.get("ucResetFail"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                myParent.PinChanged(myInfo, ControlCode.PinError);
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show(myLanguage.get("ucAuthFail"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            else if ((string)((ToolStripMenuItem)sender).Tag == "PIN")
            {
                if (checkAndInfoSigG())
                {
                    if (!myInfo.GlobalPin)
                        myCard.SelectApplicationbyAppID(myInfo.AID);
                    libSmartCard.UI.UIFunctions.LoginReturn retVal;
                    // The reset PIN's own length limits are used when the parent knows a PIN by
                    // that name; otherwise the entry is limited to 6 to 24.
                    PinInfo tempResetPinInfo = myParent.getPinInfoByName(myInfo.ResetbyName);
                    int iMin = 6;
                    int iMax = 24;
                    if (tempResetPinInfo != null)
                    {
                        iMin = tempResetPinInfo.MinLen;
                        iMax = tempResetPinInfo.MaxLen;
                    }
                    PinRuleReturnValue pinPRet;
                    if (myParent.v.UsePinPad)
                    {
                        var task = Task.Run(() =>
                        {
                            // iMin and iMax limit the reset PIN, while myInfo.MinLen and MaxLen
                            // limit the new PIN.
                            return libSmartCard.UI.UIFunctions.doPinReset(bPinID, myInfo.Name, myInfo.ResetbyName, myCard, iMin, iMax, myInfo.MinLen, myInfo.MaxLen, myParent.v.UsePinPad, myParent.v.PathToConfig);
                        });
                        if (myCard.SupportsVerifyPinPad)
                        {
                            // The pad hint has three lines: the reset PIN, then the new PIN twice,
                            // each with the relevant PIN name.
                            PinPadDialog = new PinEnterPinPad(myLanguage.get("ppReset1") + myInfo.ResetbyName + "\n" + myLanguage.get("ppReset2") + myInfo.Name + "\n" + myLanguage.get("ppReset3") + myInfo.Name);
                            task.ContinueWith((Task<Tuple<UIFunctions.LoginReturn, PinRuleReturnValue>> completedTask) =>
                            {
                                this.BeginInvoke((Action)(() =>
                                {
                                    PinPadDialog.Close();
                                }));
                            });
                            PinPadDialog.ShowDialog();
                        }
                        retVal = task.Result.Item1;
                        pinPRet = task.Result.Item2;
                    }
                    else
                    {
                        var task = Task.Run(() =>
                        {
                            return libSmartCard.UI.UIFunctions.doPinReset(bPinID, myInfo.Name, myInfo.ResetbyName, myCard, iMin, iMax, myInfo.MinLen, myInfo.MaxLen, myParent.v.UsePinPad, myParent.v.PathToConfig);
                        });
                        retVal = task.Result.Item1;
                        pinPRet = task.Result.Item2;
                    }

                    if (retVal != UIFunctions.LoginReturn.AbgebrochenAnwender && myCard.Connected)
                    {
                        ControlCode returnControl;
                        switch (retVal)
                        {
                            case UIFunctions.LoginReturn.Erfolg:
                                returnControl = ControlCode.PinInitSuccsess;
                                MessageBox.Show(myLanguage.get("ucChangeSuccess"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                break;
                            case UIFunctions.LoginReturn.RegelError:
                                returnControl = ControlCode.PinError;
                                if (pinPRet == null) return;
                                switch (pinPRet.Value)
                                {
                                    case PinVerifyReturn.SUCCESS:
                                        break;
                                    case PinVerifyReturn.TOSHORT:
                                        MessageBox.Show(myLanguage.get("ucPinRuleToShort"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        break;
                                    case PinVerifyReturn.BLACKLISTED:
                                        MessageBox.Show(myLanguage.get("ucPinRuleToShort"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        break;
                                    case PinVerifyReturn.KEYBOARDSEQUENCE:
                                        String temp = myLanguage.get("ucPinRuleRuledout");
                                        temp += Environment.NewLine;
                                        if (pinPRet.Rule.RuleType != PinRuleType.AlwaysOk)
                                        {
                                            switch (pinPRet.Rule.Id)
                                            {
                                                case 1:
                                                    temp += myLanguage.get("ucPinRuleRuledoutId1");
                                                    break;
                                                case 2:
                                                    temp += myLanguage.get("ucPinRuleRuledoutId2");
                                                    break;
                                            }
                                        }
                                        MessageBox.Show(temp, myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        break;
                                    case PinVerifyReturn.GENERALERROR:
                                        MessageBox.Show(myLanguage.get("ucPinRuleUnknownError"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        break;
                                    case PinVerifyReturn.UNKNOWN:
                                        MessageBox.Show(myLanguage.get("ucPinRuleUnknownError"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        break;
                                    case PinVerifyReturn.SIMILAR:
                                        MessageBox.Show(myLanguage.get("ucPinRuleToShort"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        break;
                                    default:
                                        MessageBox.Show(myLanguage.get("ucPinRuleUnknownError"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        break;
                                }
                                break;
                            default:
                                returnControl = ControlCode.PinError;
                                MessageBox.Show(myLanguage.get("ucChangeError"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                break;
                        }
                        // No reload here; the connected check after the branches does the reload.
                        myParent.PinChanged(myInfo, returnControl);
                    }
                    
                }
            }
            else if ((string)((ToolStripMenuItem)sender).Tag == "PUK" || (string)((ToolStripMenuItem)sender).Tag == "PUKNEW")
            {
                // Tag "PUK" sets resetOnly to true, and "PUKNEW" sets it to false.
                bool resetOnly = (string)((ToolStripMenuItem)sender).Tag == "PUK";

                if (checkAndInfoSigG())
                {
                    if (!myInfo.GlobalPin)
                        myCard.SelectApplicationbyAppID(myInfo.AID);
                    int iMin = 8;
                    int iMax = 8; // Puk length ==8
                    UIFunctions.LoginReturn retVal;
                    PinRuleReturnValue pinPRet;
                    if (myParent.v.UsePinPad)
                    {
                        var task = Task.Run(() =>
                        {
                            // DigitsOnly is passed as false, and the PIN's application ID goes
                            // along with it.
                            return UIFunctions.doPinResetHBA(bPinID, myInfo.Name, myInfo.ResetbyName, myCard, iMin, iMax, myInfo.MinLen, myInfo.MaxLen, myParent.v.UsePinPad, myParent.v.PathToConfig, false, resetOnly, myInfo.AID);
                        });
                        if (myCard.SupportsVerifyPinPad)
                        {
                            PinPadDialog = new PinEnterPinPad(myLanguage.get("ppReset1") + myInfo.ResetbyName + "\n" + myLanguage.get("ppReset2") + myInfo.Name + "\n" + myLanguage.get("ppReset3") + myInfo.Name);
                            task.ContinueWith((Task<Tuple<UIFunctions.LoginReturn, PinRuleReturnValue>> completedTask) =>
                            {
                                this.BeginInvoke((Action)(() =>
                                {
                                    PinPadDialog.Close();
                                }));
                            });
                            PinPadDialog.ShowDialog();
                        }
                        retVal = task.Result.Item1;
                        pinPRet = task.Result.Item2;
                    }
                    else
                    {
                        var task = Task.Run(() =>
                        {
                            return UIFunctions.doPinResetHBA(bPinID, myInfo.Name, myInfo.ResetbyName, myCard, iMin, iMax, myInfo.MinLen, myInfo.MaxLen, myParent.v.UsePinPad, myParent.v.PathToConfig, false, resetOnly, myInfo.AID);
                        });
                        retVal = task.Result.Item1;
                        pinPRet = task.Result.Item2;
                    }

                    if (retVal != UIFunctions.LoginReturn.AbgebrochenAnwender && myCard.Connected)
                    {
                        ControlCode returnControl;
                        switch (retVal)
                        {
                            case UIFunctions.LoginReturn.Erfolg:
                                returnControl = ControlCode.PinInitSuccsess;
                                MessageBox.Show(myLanguage.get("ucChangeSuccess"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                break;
                            case UIFunctions.LoginReturn.RegelError:
                                returnControl = ControlCode.PinError;
                                if (pinPRet == null) return;
                                switch (pinPRet.Value)
                                {
                                    case PinVerifyReturn.SUCCESS:
                                        break;
                                    case PinVerifyReturn.TOSHORT:
                                        MessageBox.Show(myLanguage.get("ucPinRuleToShort"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        break;
                                    case PinVerifyReturn.BLACKLISTED:
                                        MessageBox.Show(myLanguage.get("ucPinRuleToShort"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        break;
                                    case PinVerifyReturn.KEYBOARDSEQUENCE:
                                        String temp = myLanguage.get("ucPinRuleRuledout");
                                        temp += Environment.NewLine;
                                        if (pinPRet.Rule.RuleType != PinRuleType.AlwaysOk)
                                        {
                                            switch (pinPRet.Rule.Id)
                                            {
                                                case 1:
                                                    temp += myLanguage.get("ucPinRuleRuledoutId1");
                                                    break;
                                                case 2:
                                                    temp += myLanguage.get("ucPinRuleRuledoutId2");
                                                    break;
                                            }
                                        }
                                        MessageBox.Show(temp, myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        break;
                                    case PinVerifyReturn.GENERALERROR:
                                        MessageBox.Show(myLanguage.get("ucPinRuleUnknownError"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        break;
                                    case PinVerifyReturn.UNKNOWN:
                                        MessageBox.Show(myLanguage.get("ucPinRuleUnknownError"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        break;
                                    case PinVerifyReturn.SIMILAR:
                                        MessageBox.Show(myLanguage.get("ucPinRuleToShort"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        break;
                                    default:
                                        MessageBox.Show(myLanguage.get("ucPinRuleUnknownError"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        break;
                                }
                                break;
                            default:
                                returnControl = ControlCode.PinError;
                                MessageBox.Show(myLanguage.get("ucChangeError"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                break;
                        }
                        myParent.PinChanged(myInfo, returnControl);
                    }
                }
            }
            // This reload covers every branch, including cancelled dialogs and failed
            // authentication; a disconnected card skips it.
            if (myCard.Connected)
            {
                ReloadInternalData();
            }
        }

        /// <summary>
        /// Resets the retry counter by verifying the PIN once: a successful doPinLogin is reported
        /// as a counter reset with ControlCode.PinSucess. The handling otherwise matches enter but
        /// uses message boxes.
        /// </summary>
        private void bPinResetCount_Click(object sender, EventArgs e)
        {
            if (bNullPin)
            {
                MessageBox.Show(myLanguage.get("ucNullPin"),  myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (checkAndInfoSigG())
            {
                if (!myInfo.GlobalPin)
                    myCard.SelectApplicationbyAppID(myInfo.AID);
                UIFunctions.LoginReturn retVal;
                PinRuleReturnValue pinPRet;
                // The pad flag is passed on directly; unlike enter, HBA cards are not excluded
                // from pad entry here.
                if (myParent.v.UsePinPad)
                {
                    var task = Task.Run(() =>
                    {
                        return UIFunctions.doPinLogin(bPinID, myInfo.Name, myCard, myInfo.MinLen, myInfo.MaxLen, myParent.v.UsePinPad, myParent.v.PathToConfig, false);
                    });
                    if (myCard.SupportsVerifyPinPad)
                    {
                        PinPadDialog = new PinEnterPinPad(myLanguage.get("ucPinPad"));
                        task.ContinueWith((Task<Tuple<UIFunctions.LoginReturn, PinRuleReturnValue>> completedTask) =>
                        {
                            this.BeginInvoke((Action)(() =>
                            {
                                PinPadDialog.Close();
                            }));
                        });
                        PinPadDialog.ShowDialog();
                    }
                    retVal = task.Result.Item1;
                    pinPRet = task.Result.Item2;
                }
                else
                {
                    var task = Task.Run(() =>
                    {
                        return UIFunctions.doPinLogin(bPinID, myInfo.Name, myCard, myInfo.MinLen, myInfo.MaxLen, myParent.v.UsePinPad, myParent.v.PathToConfig, false);
                    });
                    retVal = task.Result.Item1;
                    pinPRet = task.Result.Item2;
                }
                if (retVal != UIFunctions.LoginReturn.AbgebrochenAnwender && myCard.Connected)
                {
                    ControlCode returnControl;
                    switch (retVal)
                    {
                        case UIFunctions.LoginReturn.Erfolg:
                            returnControl = ControlCode.PinSucess;
                            MessageBox.Show(myLanguage.get("ucResetRetrySuccess"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            break;
                        case UIFunctions.LoginReturn.RegelError:
                            returnControl = ControlCode.PinError;
                            if (pinPRet == null) return;
                            switch (pinPRet.Value)
                            {
                                case PinVerifyReturn.SUCCESS:
                                    break;
                                case PinVerifyReturn.TOSHORT:
                                    MessageBox.Show(myLanguage.get("ucPinRuleToShort"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                case PinVerifyReturn.BLACKLISTED:
                                    MessageBox.Show(myLanguage.get("ucPinRuleToShort"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                case PinVerifyReturn.KEYBOARDSEQUENCE:
                                    String tempStr = myLanguage.get("ucPinRuleRuledout");
                                    tempStr += Environment.NewLine;
                                    if (pinPRet.Rule.RuleType != PinRuleType.AlwaysOk)
                                    {
                                        switch (pinPRet.Rule.Id)
                                        {
                                            case 1:
                                                tempStr += myLanguage.get("ucPinRuleRuledoutId1");
                                                break;
                                            case 2:
                                                tempStr += myLanguage.get("ucPinRuleRuledoutId2");
                                                break;
                                        }
                                    }
                                    MessageBox.Show(tempStr, myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                case PinVerifyReturn.GENERALERROR:
                                    MessageBox.Show(myLanguage.get("ucPinRuleUnknownError"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                case PinVerifyReturn.UNKNOWN:
                                    MessageBox.Show(myLanguage.get("ucPinRuleUnknownError"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                case PinVerifyReturn.SIMILAR:
                                    MessageBox.Show(myLanguage.get("ucPinRuleToShort"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                default:
                                    MessageBox.Show(myLanguage.get("ucPinRuleUnknownError"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                            }
                            break;
                        default:
                            returnControl = ControlCode.PinError;
                            MessageBox.Show(myLanguage.get("ucResetRetryFail"), myInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                    }

                    myParent.PinChanged(myInfo, returnControl);
                    ReloadInternalData();
                }
            }
        }

        /// <summary>
        /// Reads the PUK file and shows the PUK after decrypting it on the card. The early returns
        /// happen before any transaction begins. Once BeginTransaction has run, finally ends the
        /// transaction on every path, including the error returns inside try.
        /// </summary>
        private void bPukFile_Click(object sender, EventArgs e)
        {
            if (!myInfo.isPuk)
                return;
            if (!bPukFileExists)
                return;
            try
            {
                byte[] data = null;
                String PUK = "";
                // The transaction keeps the login, the file read and the decryption together as
                // one sequence on the card.
                myCard.BeginTransaction();
                
                // A failed login leaves data null, which leads to the read-error message below.
                if (LoginForPukHandling())
                {
                    // The file is selected from the MF by its ID; if either selection or the read
                    // fails, data stays null.
                    if ((myCard.SelectMF()).Success)
                        if ((myCard.SelectFilebyID(myInfo.PukFile)).Success)
                        {
                            var ret = myCard.readBinaryFile();
                            if (ret.Success && ret.Response != null)
                                data = ret.Response;
                        }
                }
                if (data == null)
                {
                    MessageBox.Show(myLanguage.get("ucPukReadError"), myLanguage.get("ucGenError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // The bytes read are passed to SKCrypt inside the NetKey application.
                if ((myCard.SelectApplicationbyAppID(AppIDs.NetKey)).Success)
                {
                    var ret = myCard.SKCrypt(0x10, 0x81, data,true);
                    
                    // Only a 128-byte response is used, and its leading zero bytes are removed.
                    // For example, 120 zeros followed by 8 data bytes give padlen 120 and an
                    // 8-byte result. An all-zero response gives padlen 128, an empty array and an
                    // empty PUK.
                    if (ret.Success && ret.Response.Length == 128)
                    {
                        int padlen = 0;
                        foreach (byte b in ret.Response)
                        {
                            if (b != 0x00)
                                break;
                            ++padlen;
                        }
                        byte[] unpadded = new byte[ret.Response.Length - padlen];
                        for (int i = 0; i <unpadded.Length;++i)
                        {
                            unpadded[i] = ret.Response[i + padlen];
                        }
                        // The remaining bytes become the PUK text that is shown to the user.
                        PUK = SBConvert.HexValuesToString(unpadded);


                    }
                }
                // PUK is still "" when the application selection fails, SKCrypt fails, the length
                // is not 128, or nothing is left after the padding is removed.
                if (PUK == "")
                {
                    MessageBox.Show(myLanguage.get("ucPukCryptError"), myLanguage.get("ucGenError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                MessageBox.Show(myLanguage.get("ucPukSuccess") + PUK, myLanguage.get("ucGenSuccess"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, myLanguage.get("ucGenError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                myCard.EndTransaction();
            }
        }

        /// <summary>
        /// After confirmation, logs in, selects the MF and deletes the PUK file inside a card
        /// transaction that finally always ends. On success it hides both PUK buttons without a
        /// reload, so bPukFileExists keeps its old value until the next ReloadInternalData.
        /// </summary>
        private void bPukDelete_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(myLanguage.get("ucPukDeleteInfo"), myLanguage.get("ucPukDeleteInfoHeader"), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
            {
                try
                {
                    myCard.BeginTransaction();
                    if (LoginForPukHandling())
                    {
                        // ret holds the MF result and is overwritten by the delete result only
                        // when the MF selection succeeded, so a single failure message covers both
                        // steps.
                        var ret = myCard.SelectMF();
                        if (ret.Success)
                            if ((ret=myCard.deleteFile(myInfo.PukFile)).Success)
                            {
                                bPukDelete.Visible = false;
                                bPukFile.Visible = false;
                                MessageBox.Show(myLanguage.get("ucPukDeleteSuccess"), myLanguage.get("ucGenSuccess"), MessageBoxButtons.OK, MessageBoxIcon.Information);

                            }
                        if (!ret.Success)
                            MessageBox.Show(myLanguage.get("ucPukDeleteFail"), myLanguage.get("ucGenError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                        MessageBox.Show(myLanguage.get("ucPukDeleteWrongPin"), myLanguage.get("ucGenError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception ex)
                {
                    // Exceptions are shown with the read-error title, and the failed login case
                    // has its own message above.
                    MessageBox.Show(ex.Message, myLanguage.get("ucPukReadError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    myCard.EndTransaction();
                }
            }
        }
    }
}
