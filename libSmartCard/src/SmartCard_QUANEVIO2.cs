/*
 * Drives a card with major ATR version 2 over PC/SC using ISO 7816 command APDUs. It builds
 * FCP_QUANEVIO2 objects for file control parameters, reads the application list from EF.DIR,
 * identifies the card type and number, and passes cryptographic operations to the card. Directory
 * listing, card-number reading and key-status lookup first select the master file and then a file
 * by its ID, so each depends on the card's current selection state. ListApplications and
 * getCardNumber hold a reader transaction across their select-and-read sequence.
 */
using System;
using System.Collections.Generic;
using libPCSC;
using libSmartCard.Types;

namespace libSmartCard;

public class SmartCard_QUANEVIO2 : SmartCard_ISO7816
{
    public SmartCard_QUANEVIO2(nuint Context, string Reader, Type wrapperType)
        : base(Context, Reader, wrapperType) { }

    #region Static Functions & FCP Creation

    /// <summary>
    /// Accepts a card only by the major version that SmartCard.getMajorVersion reads from the ATR;
    /// any version other than 2 is rejected.
    /// </summary>
    public static bool isValidCard(byte[] bATR)
    {
        if (SmartCard.getMajorVersion(bATR) == 2)
            return true;
        return false;
    }

    /// <summary>
    /// Returns false for every input, so card-info data never identifies this card type.
    /// </summary>
    public static bool isValidCardInfo(byte[] bCardInfo)
    {
        return false;
    }

    /// <summary>
    /// Each FCP factory here returns the card-specific FCP_QUANEVIO2, so callers of the base class
    /// get parsing and encoding that match this card.
    /// </summary>
    public override FCP getFCPFromData(byte[] bData)
    {
        return new FCP_QUANEVIO2(bData);
    }

    public override FCP createBinaryFCP(
        short FileSize,
        ushort FileID,
        byte ShortEF,
        LifeCycleStatus LifeCycle,
        InternalFileType FileType,
        bool KeyData,
        bool PasswordData,
        ACL AcccessRules
    )
    {
        return new FCP_QUANEVIO2(FileSize, FileID, ShortEF, LifeCycle, FileType, KeyData, PasswordData, AcccessRules);
    }

    public override FCP createRecordFCP(
        short FileSize,
        ushort FileID,
        short RecordLength,
        byte RecordCount,
        byte ShortEF,
        FileDescriptor Descriptor,
        LifeCycleStatus LifeCycle,
        InternalFileType FileType,
        bool KeyData,
        bool PasswordData,
        ACL AcccessRules
    )
    {
        return new FCP_QUANEVIO2(
            FileSize,
            FileID,
            RecordLength,
            RecordCount,
            ShortEF,
            Descriptor,
            LifeCycle,
            FileType,
            KeyData,
            PasswordData,
            AcccessRules
        );
    }

    public override FCP createDirectoryFCP(byte[] DirectoryName, ushort FileID, LifeCycleStatus LifeCycle, ACL AcccessRules)
    {
        return new FCP_QUANEVIO2(DirectoryName, FileID, LifeCycle, AcccessRules);
    }

    #endregion

    /// <summary>
    /// Looks for an access application in two passes and returns on the first match. The first pass
    /// compares EF.DIR entry names against four fixed strings. The second selects each listed
    /// directory and looks up its AID in AppIDs.
    /// </summary>
    public bool HasZutrittsApp()
    {
        var Apps = ListApplications();
        foreach (Applications Ap in Apps)
        {
            if (Ap.Name == "O-ZTRT V3.1")
                return true;
            if (Ap.Name == "B-ZTRT V3.1")
                return true;
            if (Ap.Name == "ZTRT V4.0")
                return true;
            if (Ap.Name == "ZTRT V3.1")
                return true;
        }
        string[] sDirs = ListDirectories();
        foreach (string sDir in sDirs)
        {
            // Selecting a directory application moves the current selection into it, so the master
            // file is selected again before each lookup starts.
            SelectMF();
            FCP fcp = getFCPFromData(SelectApplicationbyFileID(sDir, eFileInfo.FCP).Response);
            if (AppIDs.getAppNamebyAID(fcp.AIDAsString) == "Zutritt")
                return true;
        }
        return false;
    }

    #region Properties

    /// <summary>
    /// These flags tell shared code which command variants and file layouts to use for this card.
    /// </summary>
    public override bool QUANEVIO => true;
    public override bool IsSignatureCard2 => false;
    public override bool IsQUANEVIO4Card => false;

    #endregion

    #region ImportKeyData

    public override CardResponse ImportKeyData(
        byte KeyID,
        byte[] OID,
        byte[] PrimeModulus,
        byte[] FirstCoefficient,
        byte[] SecondCoefficient,
        byte[] BasePointG,
        byte[] OrderN,
        byte[] PrivateKey,
        byte[] CofactorH,
        string RNR
    )
    {
        // Both key-import overrides throw. No elliptic-curve key material can be loaded through
        // this class.
        throw new SmartCardException("ImportKeyData()", "Not implemented!", true);
    }

    #endregion

    #region ImportPublicKeyData

    public override CardResponse ImportPublicKeyData(byte[] OID, byte[] PrimeModulus, byte[] FirstCoefficient, byte[] SecondCoefficient, byte[] BasePointG, byte[] OrderN, byte[] PublicKey, byte[] CofactorH, string RNR)
    {
        throw new SmartCardException("ImportPublicKeyData()", "Not implemented!", true);
    }

    #endregion

    #region GetRandom

    /// <summary>
    /// Sends GET CHALLENGE with iCount as the expected response length. A non-9000 status returns a
    /// failed CardResponse and does not throw. A PC/SC transport error becomes a
    /// SmartCardException.
    /// </summary>
    public override CardResponse getRandom(int iCount)
    {
        if (!Connected)
            throw SmartCardException.NotConnected("getRandom()");

        try
        {
            var C = new APDU(0x00, ClassByte.GETCHALLENGE, 0x00, 0x00, null, iCount);
            var R = new RAPDU(pcscWrapper.Transmit(iCard, C.COMMAND, dwProtocol));
            if (R.is9000)
                return new CardResponse(C, ClassByte.GETCHALLENGE, R.StatusWord, R.Response, "getRandom");
            return new CardResponse(C, ClassByte.GETCHALLENGE, R.StatusWord, R.Response, "Unknown Error !", "getRandom");
        }
        catch (pcscException e)
        {
            throw new SmartCardException("getRandom()", e.Message, true);
        }
    }

    #endregion

    #region GetCardType

    public override string getCardType()
    {
        // 0x2F00 is the standard EF.DIR file ID, which holds the application directory.
        return getCardType(0x2F00);
    }

    #endregion

    #region ListApplications

    /// <summary>
    /// Supports both EF.DIR layouts. A transparent file is read whole and parsed as a list of 0x61
    /// application templates. A record file is read one record at a time. In both layouts an entry
    /// counts only when it has an AID (tag 0x4F). The label (tag 0x50) is optional and becomes an
    /// empty name when absent. Returns an empty array if the master file or EF.DIR cannot be
    /// selected.
    /// </summary>
    public override Applications[] ListApplications(short bEFDIR)
    {
        // Every return path ends the transaction, and so does an exception. A new early return must
        // call EndTransaction too.
        BeginTransaction();
        try
        {
            if (SelectMF().Success)
            {
                var R = SelectFilebyID(bEFDIR, eFileInfo.FCP);
                if (R.Success)
                {
                    var fcp = getFCPFromData(R.Response);
                    if (fcp.isBinaryFile)
                    {
                        var AIDs = readBinaryFile().Response;
                        var Apps = new List<Applications>();
                        // The raw file content is a run of sibling TLVs with no outer tag.
                        // Wrapping it in a constructed 0xA0 object lets getSubObjects gather every
                        // 0x61 entry at once.
                        var tlv = new TLVObject(TLVObject.generateTLVObject(0xA0, AIDs));
                        if (tlv != null)
                        {
                            TLVObject[] objs = tlv.getSubObjects(0x61);
                            for (int i = 0; i < objs.Length; i++)
                            {
                                if (objs[i].hasSubObject(0x4F))
                                {
                                    var tmp = objs[i].getSubObject(0x4F);
                                    string AID = HelperClass.HexValuesToHexString(tmp.Value);
                                    string Name = "";
                                    if (objs[i].hasSubObject(0x50))
                                    {
                                        tmp = objs[i].getSubObject(0x50);
                                        Name = HelperClass.HexValuesToString(tmp.Value);
                                    }
                                    Apps.Add(new Applications(AID, Name));
                                }
                            }
                        }
                        EndTransaction();
                        return Apps.ToArray();
                    }
                    else
                    {
                        var Apps = new List<Applications>();
                        int iRec = 1;
                        R = SelectFilebyID(bEFDIR, eFileInfo.FCP);
                        // Reads records 1, 2, 3 and so on, and stops at the first failed read or
                        // empty record. For example, three entries end when the read of record 4
                        // fails.
                        while (true)
                        {
                            var Resp = readRecord(iRec++, false);
                            if (!Resp.Success)
                                break;
                            byte[] bRes = Resp.Response;
                            if (bRes == null || bRes.Length == 0)
                                break;
                            var tlv = new TLVObject(bRes);
                            if (tlv.hasSubObject(0x4F))
                            {
                                TLVObject tmp = tlv.getSubObject(0x4F);
                                string AID = HelperClass.HexValuesToHexString(tmp.Value);
                                string Name = "";
                                if (tlv.hasSubObject(0x50))
                                {
                                    tmp = tlv.getSubObject(0x50);
                                    Name = HelperClass.HexValuesToString(tmp.Value);
                                }
                                Apps.Add(new Applications(AID, Name));
                            }
                        }
                        EndTransaction();
                        return Apps.ToArray();
                    }
                }
            }
            EndTransaction();
            return new List<Applications>().ToArray();
        }
        catch
        {
            EndTransaction();
            throw;
        }
    }

    #endregion

    #region getCardType

    /// <summary>
    /// Keeps the result in myCardType. Once a concrete type is known, later calls return it without
    /// reading the card.
    /// </summary>
    public override string getCardType(short bFileID)
    {
        if (myCardType != "" && myCardType != CARDTYPE_UNDEFINED && myCardType != CARDTYPE_UNKNOWN)
            return myCardType;

        var Apps = ListApplications(bFileID);
        if (Apps != null)
        {
            // Every application is checked, so if several known names are present the last one in
            // directory order decides the type.
            for (int i = 0; i < Apps.Length; i++)
            {
                if (Apps[i].Name == "NKS V2.0")
                    myCardType = "Netkey 2000";
                if (Apps[i].Name == "NKS V2.1")
                    myCardType = "E4 NetKey";
                if (Apps[i].Name == "NKS V2.2")
                    myCardType = "E4 NetKey V2";
                if (Apps[i].Name == "NKS V3.0")
                    myCardType = "NetKey 3.0";
                // NKS V3.1 alone does not identify the card. The number of directories decides it:
                // 7 gives the E4 NetKey V2 name and 5 gives NetKey DI. Any other count leaves
                // myCardType unchanged.
                if (Apps[i].Name == "NKS V3.1")
                {
                    int cDirs = ListDirectories().Length;
                    if (cDirs == 7)
                        myCardType = "E4 NetKey V2";
                    else if (cDirs == 5)
                        myCardType = "NetKey DI";
                }
                if (Apps[i].Name == "TCKEY V1.0")
                    myCardType = "IDKey 1.0";
            }
        }
        // Turns "undefined" into "unknown" when no name matched. After this, a later call does not
        // return the cached value and scans the card again.
        if (myCardType == CARDTYPE_UNDEFINED)
            myCardType = CARDTYPE_UNKNOWN;
        return myCardType;
    }

    #endregion

    #region GetCardNumber

    public override string getCardNumber()
    {
        // Reads the card number from elementary file 2F02 under the master file.
        var fileID = new byte[2] { 0x2F, 0x02 };
        return getCardNumber(fileID);
    }

    public override string getCardNumber(byte[] bFileID)
    {
        // Returns "Unknown Number" when a select, the read, or the data step fails. The
        // transaction is still ended, also when one of them throws.
        BeginTransaction();
        try
        {
            string sRet = "Unknown Number";
            if (SelectMF().Success)
                if (SelectFilebyID(bFileID).Success)
                {
                    var Resp = readBinaryFile();
                    if (Resp.Success)
                    {
                        byte[] bData = Resp.Response;
                        if (bData != null)
                        {
                            var tlv = new TLVObject(bData);
                            if (tlv != null)
                            {
                                // The number is the hex form of the TLV value with its last
                                // character removed. For example, a six-character hex string
                                // becomes the first five characters.
                                string sNumber = HelperClass.HexValuesToHexString(tlv.Value);
                                if (sNumber.Length > 0)
                                    sRet = sNumber.Remove(sNumber.Length - 1);
                            }
                        }
                    }
                }
            EndTransaction();
            return sRet;
        }
        catch
        {
            EndTransaction();
            throw;
        }
    }

    #endregion

    #region GetCardInfo

    /// <summary>
    /// Uses a proprietary command (class 0x80, instruction 0xAA) with the requested info selector
    /// in P1. Unlike getRandom, a transport exception is not caught here.
    /// </summary>
    protected override CardResponse getCardInfo(CardInfo InfoByte)
    {
        if (!Connected)
            throw SmartCardException.NotConnected("getCardInfo()");
        var C = new APDU(0x80, 0xAA, (byte)InfoByte, 0x00, null, true);
        var R = new RAPDU(pcscWrapper.Transmit(iCard, C.COMMAND, dwProtocol));
        if (R.is9000)
            return new CardResponse(C, 0xAA, R.StatusWord, R.Response, "getCardInfo");
        return new CardResponse(C, 0xAA, R.StatusWord, R.Response, "Unknown Error !", "getCardInfo");
    }

    #endregion

    #region ExternalAuthentication

    public override CardResponse ExternalAuthenticate(byte bKeyID, byte[] bData)
    {
        if (!Connected)
            throw SmartCardException.NotConnected("ExternalAuthenticate()");
        // EXTERNAL AUTHENTICATE with P1 fixed at 0x53 and the key ID in P2. bData carries the
        // authentication data.
        var C = new APDU(0x00, 0x82, 0x53, bKeyID, bData, false);
        var R = new RAPDU(pcscWrapper.Transmit(iCard, C.COMMAND, dwProtocol));
        if (R.is9000)
            return new CardResponse(C, 0x82, R.StatusWord, R.Response, "ExternalAuthenticate");
        return new CardResponse(C, 0x82, R.StatusWord, R.Response, "Unknown Error !", "ExternalAuthenticate");
    }

    #endregion


    #region MSESet, SKCrypt, SignData, DoDES3

    /// <summary>
    /// Builds the MANAGE SECURITY ENVIRONMENT SET data as TLVs. The short form is just the key
    /// reference {KeyTag, 1, KeyID}. With bWithAlgoID, an algorithm reference {0x80, 1, AlgoID}
    /// goes before it. P1 and P2 pass straight through to select which environment template is set.
    /// </summary>
    public override CardResponse MSESet(byte AlgoID, byte KeyID, byte KeyTag, byte P1, byte P2, bool bWithAlgoID)
    {
        if (!Connected)
            throw SmartCardException.NotConnected("MSESet()");

        byte[] abReg = { KeyTag, 0x01, KeyID };
        if (bWithAlgoID)
            abReg = new byte[6] { 0x80, 0x01, AlgoID, KeyTag, 0x01, KeyID };
        var C = new APDU(0x00, 0x22, P1, P2, abReg, false);
        var R = new RAPDU(pcscWrapper.Transmit(iCard, C.COMMAND, dwProtocol));
        if (R.is9000)
            return new CardResponse(C, 0x22, R.StatusWord, R.Response, "MSESet");
        return new CardResponse(C, 0x22, R.StatusWord, R.Response, "MSE Set failed !", "MSESet");
    }

    /// <summary>
    /// Two commands, in order: set the key environment with key tag 0x84 and P1/P2 C1/B8, then run
    /// PERFORM SECURITY OPERATION with P1/P2 80/84 on bData. A failed MSE response is returned as
    /// it is and the crypto command is not sent.
    /// </summary>
    public override CardResponse SKCrypt(byte AlgoID, byte KeyID, byte[] bData, bool bWithAlgoID)
    {
        if (!Connected)
            throw SmartCardException.NotConnected("SKCrypt()");

        var tmp = MSESet(AlgoID, KeyID, 0x84, 0xC1, 0xB8, bWithAlgoID);
        if (!tmp.Success)
            return tmp;

        var C = new APDU(0x00, 0x2A, 0x80, 0x84, bData, true);
        var R = new RAPDU(pcscWrapper.Transmit(iCard, C.COMMAND, dwProtocol));
        if (R.is9000)
            return new CardResponse(C, 0x2A, R.StatusWord, R.Response, "SKCrypt");
        return new CardResponse(C, 0x2A, R.StatusWord, R.Response, "SKCrypt failed !", "SKCrypt");
    }

    /// <summary>
    /// Uses the key environment already set on the card, so an MSE SET must come first. P1/P2 80/86
    /// runs a decipher operation on bData. 9E/9A computes a digital signature.
    /// </summary>
    public override CardResponse SignData(byte[] bData, bool bAsDecrypt)
    {
        if (!Connected)
            throw SmartCardException.NotConnected("SKCrypt()");

        APDU C;
        // 255 is the largest length a short APDU's one-byte Lc can carry. Data of 256 bytes or
        // more uses the APDU constructor's extra true argument.
        if (bData.Length >= 256)
        {
            if (bAsDecrypt)
                C = new APDU(0x00, 0x2A, 0x80, 0x86, bData, true, true);
            else
                C = new APDU(0x00, 0x2A, 0x9E, 0x9A, bData, true, true);
        }
        else
        {
            if (bAsDecrypt)
                C = new APDU(0x00, 0x2A, 0x80, 0x86, bData, true);
            else
                C = new APDU(0x00, 0x2A, 0x9E, 0x9A, bData, true);
        }
        var R = new RAPDU(pcscWrapper.Transmit(iCard, C.COMMAND, dwProtocol));
        if (R.is9000)
            return new CardResponse(C, 0x2A, R.StatusWord, R.Response, "SignData");
        return new CardResponse(C, 0x2A, R.StatusWord, R.Response, "SignData failed !", "SignData");
    }

    public override CardResponse DoDES3(bool Encryption, byte AlgoID, byte KeyID, byte[] bData)
    {
        if (!Connected)
            throw SmartCardException.NotConnected("DoDES3()");

        // Sets the environment with the algorithm reference and key tag 0x83. Unlike SKCrypt, this
        // uses key tag 0x83 instead of 0x84 and always sends the AlgoID.
        var C = new APDU(0x00, 0x22, 0xC1, 0xB8, new byte[6] { 0x80, 0x01, AlgoID, 0x83, 0x01, KeyID }, false);
        var R = new RAPDU(pcscWrapper.Transmit(iCard, C.COMMAND, dwProtocol));
        if (!R.is9000)
            return new CardResponse(C, 0x22, R.StatusWord, R.Response, "MSE Set failed !", "DoDES3");
        byte P1 = 0x80;
        byte P2 = 0x84;
        // Swaps the P1/P2 pair to choose the direction. 84/80 encrypts plain input into a
        // cryptogram, and the default 80/84 decrypts.
        if (Encryption)
        {
            P1 = 0x84;
            P2 = 0x80;
        }
        C = new APDU(0x00, 0x2A, P1, P2, bData, true);
        R = new RAPDU(pcscWrapper.Transmit(iCard, C.COMMAND, dwProtocol));
        if (R.is9000)
            return new CardResponse(C, 0x2A, R.StatusWord, R.Response, "DoDES3");
        return new CardResponse(C, 0x2A, R.StatusWord, R.Response, "Unknown Error !", "DoDES3");
    }

    #endregion

    #region GetKeyStatus & GetPinStatus, GetGlobalPin

    /// <summary>
    /// Searches the records of bKeyDFile under the master file for the one whose first KeyID byte
    /// equals bKeyID. Returns the first match, or null when a read fails or the records run out. A
    /// failed select throws and does not return null.
    /// </summary>
    protected override KeyDRecord getKeyStatus(byte bKeyID, short bKeyDFile)
    {
        if (!Connected)
            throw SmartCardException.NotConnected("getKeyStatus()");

        if (!SelectMF().Success)
            throw SmartCardException.SelectFIDFailed("getKeyStatus()", "MasterFile");

        if (!SelectFilebyID(bKeyDFile).Success)
            throw SmartCardException.SelectFIDFailed("getKeyStatus()", Convert.ToString(bKeyDFile, 16));

        int iRec = 1;
        while (true)
        {
            var Resp = readRecord(iRec++);
            if (!Resp.Success)
                break;
            byte[] bRes = Resp.Response;
            if (bRes == null)
                break;
            var rec = new KeyDRecord(bRes);
            if (rec.KeyID[0] == bKeyID)
                return rec;
        }
        return null;
    }

    public override PinStatus getPinStatus(byte bPWDID)
    {
        if (!Connected)
            throw SmartCardException.NotConnected("getPinStatus()");

        // VERIFY with no data sends no PIN. The card reports the password state only in its status
        // word, and PinStatus_QUANEVIO3 decodes that word. The response body is ignored.
        var C = new APDU(0x00, 0x20, 0x00, bPWDID, null, false);
        var R = new RAPDU(pcscWrapper.Transmit(iCard, C.COMMAND, dwProtocol));
        return new PinStatus_QUANEVIO3(R.StatusWord);
    }

    /// <summary>
    /// Returns a fixed 0x00 as the global PIN reference and does not ask the card.
    /// </summary>
    public override byte GetGlobalPin()
    {
        return 0x00;
    }
    #endregion
}
