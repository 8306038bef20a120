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
