using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using libSmartCard.Utility;

namespace libSmartCard.UI
{
    /// <summary>
    /// The PIN dialogs: entry through PasswordEnter and PinChange, or the pin pad.
    /// </summary>
    public static partial class UIFunctions
    {
        /// <summary>
        /// File in the configuration folder that holds the PIN rules a new PIN is checked against.
        /// </summary>
        private const string PinRuleFile = "PinRules.xml";

        // The dialogs are shown on the calling thread: doPinInit, doPinReset and doPinResetHBA run
        // inside Task.Run while the UI thread waits on the result, so marshalling to it would hang.

        public static Tuple<LoginReturn, PinRuleReturnValue> doPinLogin(byte bPinID, string sPinName, SmartCard myCard, int iMinLen, int iMaxLen, string ConfigPath, bool DigitsOnly)
        {
            return doPinLogin(bPinID, sPinName, myCard, iMinLen, iMaxLen, false, ConfigPath, DigitsOnly);
        }

        /// <summary>
        /// Verifies the PIN, on the pin pad when it is switched on and the reader has one, else
        /// through the entry dialog. The entered PIN is checked for its length only.
        /// </summary>
        public static Tuple<LoginReturn, PinRuleReturnValue> doPinLogin(byte bPinID, string sPinName, SmartCard myCard, int iMinLen, int iMaxLen, bool UsePinPad, string ConfigPath, bool DigitsOnly)
        {
            try
            {
                if (UsePinPad && myCard.SupportsVerifyPinPad)
                    return Tuple.Create(toLoginReturn(myCard.LoginPinPad(bPinID, iMinLen, iMaxLen)), (PinRuleReturnValue)null);

                string sPin = enterPin(UIlanguage.get("peTitle"), UIlanguage.get("uiPinEnter") + sPinName + UIlanguage.get("uiPinEnter2"), DigitsOnly);
                if (sPin == null)
                    return Tuple.Create(LoginReturn.AbgebrochenAnwender, (PinRuleReturnValue)null);
                PinRuleReturnValue r = checkPin(sPin, iMinLen, iMaxLen, null);
                if (r.Value != PinVerifyReturn.Ok)
                    return Tuple.Create(LoginReturn.RegelError, r);
                return Tuple.Create(toLoginReturn(myCard.Login(bPinID, Encoding.ASCII.GetBytes(sPin))), r);
            }
            catch (Exception)
            {
                return Tuple.Create(LoginReturn.AbgebrochenSystem, (PinRuleReturnValue)null);
            }
        }

        public static Tuple<LoginReturn, PinRuleReturnValue> doPinChange(byte bPinID, string sPinName, SmartCard myCard, int iMinLen, int iMaxLen, bool UsePinPad, string ConfigPath, bool DigitsOnly)
        {
            LoginReturn ret = changePin(bPinID, sPinName, myCard, iMinLen, iMaxLen, UsePinPad, false, ConfigPath, DigitsOnly, out PinRuleReturnValue r, out short HBAPinRetries);
            return Tuple.Create(ret, r);
        }

        /// <summary>
        /// Changes the transport PIN (any TransportLabel) into the PIN; HBAPinRetries gets the
        /// retries the card reports after a wrong old PIN, else -1.
        /// </summary>
        public static LoginReturn doPinChange(byte bPinID, string sPinName, SmartCard myCard, int iMinLen, int iMaxLen, bool UsePinPad, string TransportLabel, string ConfigPath, bool DigitsOnly, out PinRuleReturnValue r, out short HBAPinRetries)
        {
            return changePin(bPinID, sPinName, myCard, iMinLen, iMaxLen, UsePinPad, TransportLabel != null, ConfigPath, DigitsOnly, out r, out HBAPinRetries);
        }

        public static LoginReturn doPinChange(byte bPinID, string sPinName, SmartCard myCard, int iMinLen, int iMaxLen, bool UsePinPad, string ConfigPath, out PinRuleReturnValue r, out short HBAPinRetries)
        {
            return changePin(bPinID, sPinName, myCard, iMinLen, iMaxLen, UsePinPad, false, ConfigPath, false, out r, out HBAPinRetries);
        }

        /// <summary>
        /// Sets the first PIN of a PIN in NullPIN state: the NullPIN (hex) is the old value.
        /// </summary>
        public static Tuple<LoginReturn, PinRuleReturnValue> doPinInit(byte bPinID, string sPinName, string sNullPin, SmartCard myCard, int iMinLen, int iMaxLen, bool UsePinPad, string ConfigPath)
        {
            try
            {
                if (UsePinPad && myCard.SupportsModifyPinPad)
                    return Tuple.Create(toLoginReturn(myCard.initPinPinPad(bPinID, SBConvert.HexStringToByte(sNullPin), iMinLen, iMaxLen)), (PinRuleReturnValue)null);

                byte[] bNew = enterNewPin(sPinName + UIlanguage.get("uiPinInit"), UIlanguage.get("uiNewPinEnter") + sPinName + UIlanguage.get("uiNewPinEnter2"), false);
                if (bNew == null)
                    return Tuple.Create(LoginReturn.AbgebrochenAnwender, (PinRuleReturnValue)null);
                PinRuleReturnValue r = checkPin(Encoding.ASCII.GetString(bNew), iMinLen, iMaxLen, ConfigPath);
                if (r.Value != PinVerifyReturn.Ok)
                    return Tuple.Create(LoginReturn.RegelError, r);
                return Tuple.Create(toLoginReturn(myCard.ChangePin(bPinID, SBConvert.HexStringToByte(sNullPin), bNew)), r);
            }
            catch (Exception)
            {
                return Tuple.Create(LoginReturn.AbgebrochenSystem, (PinRuleReturnValue)null);
            }
        }

        /// <summary>
        /// Resets the retry counter of the PIN with the resetting PIN (PUK) and sets a new PIN.
        /// </summary>
        public static Tuple<LoginReturn, PinRuleReturnValue> doPinReset(byte bPinID, string sPinName, string sResetPinName, SmartCard myCard, int iMinLenReset, int iMaxLenReset, int iMinLenNew, int iMaxLenNew, bool UsePinPad, string ConfigPath)
        {
            return resetPin(bPinID, sPinName, sResetPinName, myCard, iMinLenReset, iMaxLenReset, iMinLenNew, iMaxLenNew, UsePinPad, ConfigPath, false, false, null);
        }

        /// <summary>
        /// The HBA reset with the PUK: with resetOnly the PUK alone unblocks the PIN, else a new
        /// PIN is set as well.
        /// </summary>
        public static Tuple<LoginReturn, PinRuleReturnValue> doPinResetHBA(byte bPinID, string sPinName, string sResetPinName, SmartCard myCard, int iMinLenReset, int iMaxLenReset, int iMinLenNew, int iMaxLenNew, bool UsePinPad, string ConfigPath, bool DigitsOnly, bool resetOnly, string appID)
        {
            return resetPin(bPinID, sPinName, sResetPinName, myCard, iMinLenReset, iMaxLenReset, iMinLenNew, iMaxLenNew, UsePinPad, ConfigPath, DigitsOnly, resetOnly, appID);
        }

        private static LoginReturn changePin(byte bPinID, string sPinName, SmartCard myCard, int iMinLen, int iMaxLen, bool UsePinPad, bool bTransport, string ConfigPath, bool DigitsOnly, out PinRuleReturnValue r, out short HBAPinRetries)
        {
            r = null;
            HBAPinRetries = -1;
            try
            {
                CardResponse cr;
                if (UsePinPad && myCard.SupportsModifyPinPad)
                    cr = myCard.ChangePinPinPad(bPinID, iMinLen, iMaxLen);
                else
                {
                    string sTitle = UIlanguage.get(bTransport ? "uiPinTransportChange" : "uiPinChange");
                    string sName = bTransport ? UIlanguage.get("uiPinTransportHBA").Replace("%%PIN%%", UIlanguage.get("uiPinTransport") + sPinName) : sPinName;
                    string sOld = enterPin(sTitle, UIlanguage.get("uiPinEnter") + sName + UIlanguage.get("uiPinEnter2"), DigitsOnly);
                    if (sOld == null)
                        return LoginReturn.AbgebrochenAnwender;
                    r = checkPin(sOld, iMinLen, iMaxLen, null);
                    if (r.Value != PinVerifyReturn.Ok)
                        return LoginReturn.RegelError;
                    byte[] bNew = enterNewPin(sTitle, UIlanguage.get("uiNewPinEnter") + sPinName + UIlanguage.get("uiNewPinEnter2"), DigitsOnly);
                    if (bNew == null)
                        return LoginReturn.AbgebrochenAnwender;
                    r = checkPin(Encoding.ASCII.GetString(bNew), iMinLen, iMaxLen, ConfigPath);
                    if (r.Value != PinVerifyReturn.Ok)
                        return LoginReturn.RegelError;
                    cr = myCard.ChangePin(bPinID, Encoding.ASCII.GetBytes(sOld), bNew);
                }
                if (cr != null && (cr.SW & 0xFFF0) == 0x63C0)
                    HBAPinRetries = (short)(cr.SW & 0x0F);
                return toLoginReturn(cr);
            }
            catch (Exception)
            {
                return LoginReturn.AbgebrochenSystem;
            }
        }

        private static Tuple<LoginReturn, PinRuleReturnValue> resetPin(byte bPinID, string sPinName, string sResetPinName, SmartCard myCard, int iMinLenReset, int iMaxLenReset, int iMinLenNew, int iMaxLenNew, bool UsePinPad, string ConfigPath, bool DigitsOnly, bool resetOnly, string appID)
        {
            try
            {
                // The pin pad sets a new PIN: a reset with the resetting PIN alone is asked in the dialog.
                if (UsePinPad && myCard.SupportsModifyPinPad && !resetOnly)
                {
                    if (appID != null)
                        myCard.SelectApplicationbyAppID(appID);
                    return Tuple.Create(toLoginReturn(myCard.resetPinPinPad(bPinID, iMinLenNew, iMaxLenNew)), (PinRuleReturnValue)null);
                }

                string sTitle = sPinName + UIlanguage.get("uiPinResetTitle") + sResetPinName;
                string sReset = enterPin(sTitle, UIlanguage.get("uiPinEnter") + sResetPinName + UIlanguage.get("uiPinEnter2"), DigitsOnly);
                if (sReset == null)
                    return Tuple.Create(LoginReturn.AbgebrochenAnwender, (PinRuleReturnValue)null);
                PinRuleReturnValue r = checkPin(sReset, iMinLenReset, iMaxLenReset, null);
                if (r.Value != PinVerifyReturn.Ok)
                    return Tuple.Create(LoginReturn.RegelError, r);
                byte[] bNew = null;
                if (!resetOnly)
                {
                    bNew = enterNewPin(sTitle, UIlanguage.get("uiNewPinEnter") + sPinName + UIlanguage.get("uiNewPinEnter2"), DigitsOnly);
                    if (bNew == null)
                        return Tuple.Create(LoginReturn.AbgebrochenAnwender, (PinRuleReturnValue)null);
                    r = checkPin(Encoding.ASCII.GetString(bNew), iMinLenNew, iMaxLenNew, ConfigPath);
                    if (r.Value != PinVerifyReturn.Ok)
                        return Tuple.Create(LoginReturn.RegelError, r);
                }
                return Tuple.Create(toLoginReturn(myCard.resetPin(bPinID, Encoding.ASCII.GetBytes(sReset), bNew)), r);
            }
            catch (Exception)
            {
                return Tuple.Create(LoginReturn.AbgebrochenSystem, (PinRuleReturnValue)null);
            }
        }

        /// <summary>
        /// No answer from the card (or the pin pad) counts as cancelled by the system, the pin
        /// pad's timeout (6400) and cancel (6401) as cancelled by the user.
        /// </summary>
        private static LoginReturn toLoginReturn(CardResponse cr)
        {
            if (cr == null)
                return LoginReturn.AbgebrochenSystem;
            if (cr.Success)
                return LoginReturn.Erfolg;
            if (cr.SW == 0x6400 || cr.SW == 0x6401)
                return LoginReturn.AbgebrochenAnwender;
            return LoginReturn.Fehler;
        }

        /// <summary>
        /// Null when the user cancels.
        /// </summary>
        private static string enterPin(string sTitle, string sPrompt, bool DigitsOnly)
        {
            using (PasswordEnter pe = new PasswordEnter(sPrompt))
            {
                pe.Text = sTitle;
                pe.DigitsOnly = DigitsOnly;
                if (pe.ShowDialog() != DialogResult.OK)
                    return null;
                return pe.MyPasswordAsString;
            }
        }

        private static byte[] enterNewPin(string sTitle, string sPrompt, bool DigitsOnly)
        {
            using (PinChange pc = new PinChange(sPrompt))
            {
                pc.Text = sTitle;
                pc.DigitsOnly = DigitsOnly;
                if (pc.ShowDialog() != DialogResult.OK)
                    return null;
                return pc.MyNewPin;
            }
        }

        /// <summary>
        /// Checks the length of the PIN, and with a ConfigPath every enabled rule of the PIN rule
        /// file there. The first rule the PIN breaks is returned; a PIN that passes gives Ok.
        /// </summary>
        private static PinRuleReturnValue checkPin(string sPin, int iMinLen, int iMaxLen, string ConfigPath)
        {
            PinRule lenRule = new PinRule(0, "", true, PinRuleType.AlwaysOk);
            PinVerifyReturn v = lenRule.Verify(sPin, iMinLen, iMaxLen);
            if (v != PinVerifyReturn.Ok || ConfigPath == null)
                return new PinRuleReturnValue(lenRule, v);
            foreach (PinRule rule in readPinRules(ConfigPath))
            {
                v = rule.Verify(sPin, iMinLen, iMaxLen);
                if (v != PinVerifyReturn.Ok && v != PinVerifyReturn.RuleDisabled)
                    return new PinRuleReturnValue(rule, v);
            }
            return new PinRuleReturnValue(lenRule, PinVerifyReturn.Ok);
        }

        /// <summary>
        /// Rows "Rule" with id, type (RegEx or Methode), enabled and, for RegEx, expression. No file
        /// means no rules.
        /// </summary>
        private static List<PinRule> readPinRules(string ConfigPath)
        {
            List<PinRule> rules = new List<PinRule>();
            if (!File.Exists(ConfigPath + PinRuleFile))
                return rules;
            DataSet ds = new DataSet();
            ds.ReadXml(ConfigPath + PinRuleFile);
            foreach (DataRow row in ds.Tables["Rule"].Rows)
            {
                string sExpression = row.Table.Columns.Contains("expression") && row["expression"] != DBNull.Value ? (string)row["expression"] : "";
                rules.Add(new PinRule(Convert.ToInt32((string)row["id"]), sExpression, bool.Parse((string)row["enabled"]),
                    (PinRuleType)Enum.Parse(typeof(PinRuleType), (string)row["type"])));
            }
            return rules;
        }
    }
}
