/*
 * Builds the list of PINs and challenge-response keys that apply to a card from a DataSet of
 * product descriptions, and keeps the card's applications for later name checks. The constructor
 * matches each Product row against each application by AID and version. For a match it copies the
 * product's Pin rows into Pins and its CRKey rows into GlobalCRKeys, then resolves the reset
 * references of the PINs gathered so far to display names. The lookup methods afterwards scan
 * those two public lists linearly and return the first match.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace libSmartCard.Utility
{
    public class GlobalPins
    {

        /// <summary>
        /// Set by the constructor from its Apps argument; HasZutrittsApp reads it.
        /// </summary>
        public Applications[] myApplications;
        /// <summary>
        /// Returns true as soon as an application name equals one of four exact, case-sensitive
        /// strings; false when none matches or the array is empty.
        /// </summary>
        public bool HasZutrittsApp()
        {
            foreach (Applications myApplication in myApplications)
            {
                if (myApplication.Name == "O-ZTRT V3.1")
                    return true;
                if (myApplication.Name == "B-ZTRT V3.1")
                    return true;
                if (myApplication.Name == "ZTRT V4.0")
                    return true;
                if (myApplication.Name == "ZTRT V3.1")
                    return true;
            }
            return false;
        }
        public List<PinInfo> Pins = new List<PinInfo>();
        public List<CRKeyInfo> GlobalCRKeys = new List<CRKeyInfo>();

        /// <summary>
        /// A product row applies when its aid matches an application AID, ignoring case, and its
        /// quanevio value equals the card's major version. The minor version must also match unless the
        /// major version is below 3. A missing quanevio counts as 0 and a missing aid as an empty
        /// string.
        /// </summary>
        public GlobalPins(DataSet dsTemp, Applications[] Apps,int QUANEVIOMajorVersion,int QUANEVIOMinorVersion)
        {
            myApplications = Apps;
            // The DataSet needs Product and Pin tables, while CRKey is optional. Product_Id must
            // be stored as int, whereas quanevio, minor, maxlen and minlen are strings passed to
            // Convert.ToInt32, so non-numeric text throws FormatException.
            foreach (DataRow row in dsTemp.Tables["Product"].Rows)
            {
                int iID = (int)row["Product_Id"];
                foreach (Applications myApplication in myApplications)
                {
                    // Reset for every application, so each comparison starts from version 0, minor
                    // 0 and an empty AID.
                    int iQUANEVIOVersion= 0; int minortcosversion = 0; string sAID = "";
                    if (row["quanevio"] != DBNull.Value)
                        iQUANEVIOVersion = System.Convert.ToInt32((string)row["quanevio"]);
                    if(row.Table.Columns.Contains("minor") && row["minor"] != DBNull.Value)
                        minortcosversion = System.Convert.ToInt32((string)row["minor"]);
                    if (row.Table.Columns.Contains("aid") && row["aid"] != DBNull.Value)
                        sAID = ((string)row["aid"]).ToUpper();
                    if ((sAID == myApplication.AID.ToUpper()) && (iQUANEVIOVersion == QUANEVIOMajorVersion))
                    {
                        // Example: a card with major 2 and minor 0 matches a row with quanevio "2"
                        // and minor "5" because the major is below 3; with major 4, the row's
                        // minor must equal the card's minor.
                        if ((minortcosversion == QUANEVIOMinorVersion) || (iQUANEVIOVersion<3))
                        {
                            foreach (DataRow drPin in dsTemp.Tables["Pin"].Rows)
                            {
                                if ((int)drPin["Product_Id"] == iID)
                                {
                                    PinInfo piInfo = new PinInfo();
                                    // A fixed default is used unless the product row supplies
                                    // nullpin; the value comes from the product row, not the pin
                                    // row.
                                    piInfo.NullPin = "000000000000";
                                    if ((row.Table.Columns.Contains("nullpin")) && (row["nullpin"] != DBNull.Value))
                                        piInfo.NullPin = (string)row["nullpin"];

                                    // The aid, name, id, maxlen and minlen columns are cast
                                    // without a DBNull check, so every matching row must carry
                                    // them.
                                    piInfo.AID = (string)row["aid"];
                                    piInfo.ID = (string)drPin["id"];
                                    piInfo.AppName = (string)row["name"];
                                    piInfo.MaxLen = System.Convert.ToInt32((string)drPin["maxlen"]);
                                    piInfo.MinLen = System.Convert.ToInt32((string)drPin["minlen"]);
                                    piInfo.Name = (string)drPin["name"];

                                    if ((drPin.Table.Columns.Contains("resetby")) && (drPin["resetby"] != DBNull.Value))
                                        piInfo.ResetBy = (string)drPin["resetby"];
                                    if ((drPin.Table.Columns.Contains("resetbycr")) && (drPin["resetbycr"] != DBNull.Value))
                                        piInfo.ResetByCR = (string)drPin["resetbycr"];
                                    // bool.Parse accepts True or False in any letter case and
                                    // throws on other text. The reset source is labelled "PUK",
                                    // and the resolution loop below replaces that label when
                                    // ResetBy names a pin it can find.
                                    if ((drPin.Table.Columns.Contains("staticReset")) && (drPin["staticReset"] != DBNull.Value))
                                    {
                                        piInfo.StaticResetPUK = bool.Parse(drPin["staticReset"].ToString());
                                        piInfo.ResetbyName = "PUK";
                                    }
                                    if ((drPin.Table.Columns.Contains("pukfile")) && (drPin["pukfile"] != DBNull.Value))
                                        piInfo.PukFile = (string)drPin["pukfile"];


                                    piInfo.GlobalPin = false;
                                    // Compared with "TRUE" without regard to case; any other text,
                                    // or a missing column, leaves the PIN non-global.
                                    if ((row.Table.Columns.Contains("global")) && (row["global"] != DBNull.Value))
                                        piInfo.GlobalPin = (((string)row["global"]).ToUpper() == "TRUE");
                                    Pins.Add(piInfo);
                                }
                            }
                            // Keys come from the same matched product and are all flagged
                            // GlobalKey; keylen stays a string.
                            if (dsTemp.Tables.Contains("CRKey"))
                            {
                                foreach (DataRow drCrKey in dsTemp.Tables["CRKey"].Rows)
                                {
                                    if ((int)drCrKey["Product_Id"] == iID)
                                    {
                                        CRKeyInfo cr = new CRKeyInfo();
                                        cr.AID = (string)row["aid"];
                                        cr.ID = (string)drCrKey["id"];
                                        cr.Keylen = (string)drCrKey["keylen"];
                                        cr.Name = (string)drCrKey["name"];
                                        cr.KeyDFile = (string)drCrKey["keydfile"];
                                        cr.KeyFile = (string)drCrKey["keyfile"];
                                        cr.GlobalKey = true;
                                        
                                        GlobalCRKeys.Add(cr);
                                    }
                                }
                            }

                            // Resolves reset names after all pins and keys so far are in the
                            // lists. A ResetBy id with no matching pin, or a ResetByCR id with no
                            // matching key yet, keeps its name; a later product row that adds the
                            // pin or key resolves it on its pass.
                            foreach (PinInfo pi in Pins)
                            {
                                // Runs once per matching product over every pin collected so far,
                                // so pins from earlier products are visited again on each pass.
                                if (pi.ResetBy != "")
                                {
                                    pi.ResetbyName = this.getPinInfoByPinId(pi.ResetBy)?.Name ?? pi.ResetbyName;
                                }
                                if (pi.ResetByCR != "")
                                {
                                    pi.ResetbyCRName = getCRKeyInfoByKeyId(pi.ResetByCR)?.Name ?? pi.ResetbyCRName;
                                }
                            }
                        }
                    }
                }

            }
        }
        /// <summary>
        /// Returns the first pin whose ID equals PinId exactly, case-sensitive, or null; when two
        /// products add the same ID, only the first is found.
        /// </summary>
        public PinInfo getPinInfoByPinId(string PinId)
        {
            foreach (PinInfo pi in Pins)
            {
                if (pi.ID == PinId)
                    return pi;
            }
            return null;

        }
        /// <summary>
        /// Same first-match scan by display name; null when no pin has that name.
        /// </summary>
        public PinInfo getPinInfoByPinName(string PinName)
        {
            foreach (PinInfo pi in Pins)
            {
                if (pi.Name == PinName)
                    return pi;
            }
            return null;

        }
        /// <summary>
        /// First key with exactly this ID, or null; the constructor uses it to fill ResetbyCRName.
        /// </summary>
        public CRKeyInfo getCRKeyInfoByKeyId(string KeyId)
        {
            foreach (CRKeyInfo cr in GlobalCRKeys)
            {
                if (cr.ID == KeyId)
                    return cr;
            }
            return null;

        }
        /// <summary>
        /// First key with exactly this name, or null.
        /// </summary>
        public CRKeyInfo getCRKeyInfoByKeyName(string KeyName)
        {
            foreach (CRKeyInfo cr in GlobalCRKeys)
            {
                if (cr.Name == KeyName)
                    return cr;
            }
            return null;

        }
    }
}
