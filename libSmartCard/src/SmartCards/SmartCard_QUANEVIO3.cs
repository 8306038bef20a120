using System;
using libPCSC;
using libSmartCard.Types;

namespace libSmartCard.SmartCards
{
    /// <summary>
    /// Card class for QUANEVIO 3: FCPs in the QUANEVIO 3 layout, PIN status from the VERIFY status
    /// word, card info (80 AA) and the KeyD files of its keys.
    /// </summary>
    public class SmartCard_QUANEVIO3 : SmartCard_ISO7816
    {
        public SmartCard_QUANEVIO3(nuint Context, string Reader, Type wrapperType)
            : base(Context, Reader, wrapperType)
        {
        }

        /// <summary>
        /// A major version of 3 in the ATR.
        /// </summary>
        public static bool isValidCard(byte[] bATR)
        {
            return getMajorVersion(bATR) == 3;
        }

        /// <summary>
        /// Card info never identifies this card; see SmartCard_QUANEVIO4.isValidCardInfo.
        /// </summary>
        public static bool isValidCardInfo(byte[] bCardInfo)
        {
            return false;
        }

        public override bool QUANEVIO => true;

        /// <summary>
        /// The card type from the applications in EF.DIR: "TCKEY V1.0" makes an IDKey 1.0.
        /// </summary>
        public override string getCardType(short bFileID)
        {
            if (myCardType == CARDTYPE_UNDEFINED)
                myCardType = Array.Exists(ListApplications(bFileID), a => a.Name == "TCKEY V1.0") ? AppIDs.IDKey1 : CARDTYPE_UNKNOWN;
            return myCardType;
        }

        public override FCP getFCPFromData(byte[] bData) => new FCP_QUANEVIO3(bData);

        public override FCP createBinaryFCP(short FileSize, ushort FileID, byte ShortEF, LifeCycleStatus LifeCycle, InternalFileType FileType,
                                            bool KeyData, bool PasswordData, ACL AcccessRules)
        {
            return new FCP_QUANEVIO3(FileSize, FileID, ShortEF, LifeCycle, FileType, KeyData, PasswordData, AcccessRules);
        }

        public override FCP createRecordFCP(short FileSize, ushort FileID, short RecordLength, byte RecordCount, byte ShortEF, FileDescriptor Descriptor,
                                            LifeCycleStatus LifeCycle, InternalFileType FileType, bool KeyData, bool PasswordData, ACL AcccessRules)
        {
            return new FCP_QUANEVIO3(FileSize, FileID, RecordLength, RecordCount, ShortEF, Descriptor, LifeCycle, FileType, KeyData, PasswordData, AcccessRules);
        }

        public override FCP createDirectoryFCP(byte[] DirectoryName, ushort FileID, LifeCycleStatus LifeCycle, ACL AcccessRules)
        {
            return new FCP_QUANEVIO3(DirectoryName, FileID, LifeCycle, AcccessRules);
        }

        /// <summary>
        /// Proprietary command 80 AA with the kind of information in P1.
        /// </summary>
        protected override CardResponse getCardInfo(CardInfo InfoByte) => Send(new APDU(0x80, 0xAA, (byte)InfoByte, 0x00, null, true), "getCardInfo");

        /// <summary>
        /// VERIFY without data: the status word tells the retries left (63Cx), a blocked or unset PIN.
        /// </summary>
        public override PinStatus getPinStatus(byte bPWDID)
        {
            if (!Connected)
                throw SmartCardException.NotConnected("getPinStatus()");
            return new PinStatus_QUANEVIO3(new RAPDU(Transmit(new APDU(0x00, 0x20, 0x00, bPWDID).COMMAND)).StatusWord);
        }

        // The reader's pin pad (PC/SC part 10, through the features it announces). A QUANEVIO PIN
        // goes as ASCII of the entered length: byte units, at the start of the data, left-justified,
        // no length field and no fixed block (bmFormatString 82, bmPINBlockString and
        // bmPINLengthFormat 00); wPINMaxExtraDigit is the maximum, then the minimum length.

        public override CardResponse LoginPinPad(byte bPWDID, int iMinLen, int iMaxLen)
        {
            byte[] verify = { 0x1E, 0x05, 0x82, 0x00, 0x00, (byte)iMaxLen, (byte)iMinLen, 0x02, 0x01, 0x09, 0x04, 0x00,
                              0x00, 0x00, 0x00, 0x04, 0x00, 0x00, 0x00, 0x00, 0x20, 0x00, bPWDID };
            return pinPad(0x20, verify, myFeatures.pVerifyPinDirect, myFeatures.pVerifyPinStart, myFeatures.pVerifyPinFinish, "LoginPinPad");
        }

        public override CardResponse ChangePinPinPad(byte bPWDID, int iMinLen, int iMaxLen) => modifyPinPad(0x24, bPWDID, null, iMinLen, iMaxLen, "ChangePinPinPad");

        /// <summary>
        /// RESET RETRY COUNTER (P1 00) of the PIN bPWDID: the resetting PIN, then the new PIN.
        /// </summary>
        public override CardResponse resetPinPinPad(byte bPWDID, int iMinLen, int iMaxLen) => modifyPinPad(0x2C, bPWDID, null, iMinLen, iMaxLen, "resetPinPinPad");

        /// <summary>
        /// The first PIN of a PIN in NullPIN state: the NullPIN stands in the command, the pin pad
        /// asks for the new PIN only and puts it after the NullPIN.
        /// </summary>
        public override CardResponse initPinPinPad(byte bPWDID, byte[] bNullPin, int iMinLen, int iMaxLen) => modifyPinPad(0x24, bPWDID, bNullPin, iMinLen, iMaxLen, "initPinPinPad");

        /// <summary>
        /// PIN_MODIFY_STRUCTURE for INS bINS: the current PIN (none with bOldPin, which then stands
        /// in the command) and the new PIN with its confirmation.
        /// </summary>
        private CardResponse modifyPinPad(byte bINS, byte bPWDID, byte[] bOldPin, int iMinLen, int iMaxLen, string sFunction)
        {
            byte[] apdu = bOldPin == null ? new byte[] { 0x00, bINS, 0x00, bPWDID } : SBConvert.Combine(new byte[] { 0x00, bINS, 0x00, bPWDID, (byte)bOldPin.Length }, bOldPin);
            byte[] modify = SBConvert.Combine(new byte[] { 0x1E, 0x05, 0x82, 0x00, 0x00, 0x00, (byte)(bOldPin == null ? 0 : bOldPin.Length), (byte)iMaxLen, (byte)iMinLen,
                                                           (byte)(bOldPin == null ? 0x03 : 0x01), 0x02, (byte)(bOldPin == null ? 0x03 : 0x02), 0x09, 0x04, 0x00, 0x01, 0x02,
                                                           0x00, 0x00, 0x00, (byte)apdu.Length, 0x00, 0x00, 0x00 }, apdu);
            return pinPad(bINS, modify, myFeatures.pModifyPinDirect, myFeatures.pModifyPinStart, myFeatures.pModifyPinFinish, sFunction);
        }

        /// <summary>
        /// Hands the structure to the reader, directly or by start and finish; the answer is the
        /// card's status word. 6400 when the reader lacks the feature.
        /// </summary>
        private CardResponse pinPad(byte bINS, byte[] structure, nuint direct, nuint start, nuint finish, string sFunction)
        {
            if (direct == 0 && (start == 0 || finish == 0))
                return new CardResponse(bINS, 0x6400, null, "PinPad not supported !", sFunction);
            byte[] retVal = direct != 0 ? pcscWrapper.SCardControl(iCard, direct, structure, (nuint)structure.Length)
                          : pcscWrapper.SCardControl(iCard, start, structure, (nuint)structure.Length) == null ? null : pcscWrapper.SCardControl(iCard, finish, null, UIntPtr.Zero);
            if (retVal == null || retVal.Length != 2)
                return new CardResponse(bINS, 0x0000, null, "Unknown Error !", sFunction);
            short SW = (short)((retVal[0] << 8) + retVal[1]);
            return SW == unchecked((short)0x9000) ? new CardResponse(bINS, SW, retVal, sFunction) : new CardResponse(bINS, SW, retVal, "Unknown Error !", sFunction);
        }

        /// <summary>
        /// The record of key bKeyID in the KeyD file bKeyDFile under the MF; null when there is none.
        /// </summary>
        protected override KeyDRecord getKeyStatus(byte bKeyID, short bKeyDFile)
        {
            if (!SelectMF().Success)
                throw SmartCardException.SelectMFFailed("getKeyStatus()");
            if (!SelectFilebyID(bKeyDFile).Success)
                throw SmartCardException.SelectFIDFailed("getKeyStatus()", Convert.ToString(bKeyDFile, 16));
            CardResponse cr;
            for (int i = 1; (cr = readRecord(i)).Success && cr.Response.Length > 0; i++)
            {
                KeyDRecord rec = new KeyDRecord(cr.Response);
                if (rec.KeyID != null && rec.KeyID.Length > 0 && rec.KeyID[0] == bKeyID)
                    return rec;
            }
            return null;
        }
    }
}
