using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using libPCSC;
using libSmartCard.Types;

namespace libSmartCard
{
    /// <summary>
    /// The card commands in their ISO 7816-4 form (SELECT, READ/UPDATE BINARY, records, CREATE/
    /// DELETE/ACTIVATE FILE, VERIFY, CHANGE REFERENCE DATA, RESET RETRY COUNTER, GET CHALLENGE,
    /// EXTERNAL AUTHENTICATE, MSE, PSO), plus EF.GDO (card number) and EF.DIR (applications).
    /// </summary>
    public class SmartCard_ISO7816 : SmartCard
    {
        public SmartCard_ISO7816(nuint Context, string Reader, Type wrapperType) : base(Context, Reader, wrapperType)
        {
        }

        #region selection

        /// <summary>
        /// SELECT by P1 (00 file ID, 04 DF name, 08 path from MF); P2 asks for FCI (00), FCP (04)
        /// or nothing (0C).
        /// </summary>
        private CardResponse select(byte P1, byte[] bID, eFileInfo info, string sFunction)
        {
            byte P2 = info == eFileInfo.fiFCP ? (byte)0x04 : info == eFileInfo.fiFCI ? (byte)0x00 : (byte)0x0C;
            return Send(new APDU(0x00, ClassByte.SELECT, P1, P2, bID, P2 != 0x0C), sFunction);
        }

        public override CardResponse SelectMF() => select(0x00, new byte[] { 0x3F, 0x00 }, eFileInfo.fiNone, "SelectMF");

        public override CardResponse SelectFilebyID(byte[] bFID, eFileInfo info = eFileInfo.fiNone) => select(0x00, bFID, info, "SelectFilebyID");

        public override CardResponse SelectApplicationbyAppID(byte[] bAID) => select(0x04, bAID, eFileInfo.fiNone, "SelectApplicationbyAppID");

        public override CardResponse SelectApplicationbyFileID(byte[] bFID, eFileInfo info = eFileInfo.fiNone) => select(0x00, bFID, info, "SelectApplicationbyFileID");

        public override CardResponse SelectFilePath(byte[] bPath, eFileInfo info) => select(0x08, bPath, info, "SelectFilePath");

        #endregion

        #region transparent files

        /// <summary>
        /// READ BINARY from offset 0 in blocks of up to 256 bytes until iLength bytes are read or
        /// the file ends (a short block, 6282 or 6B00 after the first block).
        /// </summary>
        public override CardResponse readBinaryFile(int iLength)
        {
            List<byte> data = new List<byte>();
            CardResponse cr;
            while (true)
            {
                int le = Math.Min(256, iLength - data.Count);
                cr = Send(new APDU(0x00, 0xB0, HelperClass.HiByte(data.Count), HelperClass.LoByte(data.Count), null, le), "readBinaryFile");
                bool end = (cr.SW & 0xFFFF) == 0x6282 || ((cr.SW & 0xFFFF) == 0x6B00 && data.Count > 0);
                if (!cr.Success && !end)
                    return cr;
                data.AddRange(cr.Response);
                if (end || cr.Response.Length < le || data.Count >= iLength)
                    return new CardResponse(0xB0, unchecked((short)0x9000), data.ToArray(), "readBinaryFile");
            }
        }

        /// <summary>
        /// UPDATE BINARY from iOffset in blocks of up to 255 bytes.
        /// </summary>
        public override CardResponse updateBinaryFile(byte[] bData, int iOffset)
        {
            if (bData == null)
                return new CardResponse(0xD6, 0x0000, null, "Invalid Input !", "updateBinaryFile");
            CardResponse cr = CardResponse.Empty;
            for (int i = 0; i == 0 || i < bData.Length; i += 255)
            {
                int off = iOffset + i;
                cr = Send(new APDU(0x00, 0xD6, HelperClass.HiByte(off), HelperClass.LoByte(off), bData.Skip(i).Take(255).ToArray()), "updateBinaryFile");
                if (!cr.Success)
                    break;
            }
            return cr;
        }

        /// <summary>
        /// Deletes the binary file and creates it again with the length of bData, keeping the rest
        /// of its FCP, then writes bData.
        /// </summary>
        public override CardResponse writeBinaryFileResize(byte[] bData, byte[] bFID)
        {
            if (bData == null)
                return new CardResponse(0xD6, 0x0000, null, "Invalid Input !", "writeBinaryFileResize");
            CardResponse cr = SelectFilebyID(bFID, eFileInfo.FCP);
            if (!cr.Success)
                return cr;
            FCP old = getFCPFromData(cr.Response);
            if (!old.isBinaryFile)
                return new CardResponse(0xD6, 0x0000, null, "No binary file !", "writeBinaryFileResize");
            TLVObject t = new TLVObject(old.DATA);
            if (t.hasSubObject(0x62))
                t = t.getSubObject(0x62);
            byte[] size = { HelperClass.HiByte(bData.Length), HelperClass.LoByte(bData.Length) };
            byte[] fcp = TLVObject.generateTLVObject(0x62, SBConvert.Combine(t.getSubObjects().Select(s => s.Tag == 0x80 ? TLVObject.generateTLVObject(0x80, size) : s.TLV).ToArray()));
            deleteFile();
            cr = createFile(getFCPFromData(fcp));
            if (!cr.Success)
                return cr;
            return writeBinaryFile(bData);
        }

        /// <summary>
        /// Overwrites the whole binary file with fillByte.
        /// </summary>
        public override CardResponse emptyFile(byte[] bFID)
        {
            CardResponse cr = SelectFilebyID(bFID, eFileInfo.FCP);
            if (!cr.Success)
                return cr;
            return writeBinaryFile(Enumerable.Repeat(fillByte, getFCPFromData(cr.Response).FileSize).ToArray());
        }

        #endregion

        #region record files

        public override CardResponse readRecord(int iRecord, bool bThrow)
        {
            CardResponse cr = Send(new APDU(0x00, 0xB2, (byte)iRecord, 0x04, null, true), "readRecord");
            if (bThrow && !cr.Success)
                throw SmartCardException.UnExpectedSW("readRecord()", cr.SW & 0xFFFF);
            return cr;
        }

        public override CardResponse updateRecord(int iRecord, byte[] bData) => Send(new APDU(0x00, 0xDC, (byte)iRecord, 0x04, bData), "updateRecord");

        public override CardResponse appendRecord(byte[] bData) => Send(new APDU(0x00, 0xE2, 0x00, 0x00, bData), "appendRecord");

        /// <summary>
        /// SEARCH RECORD; the response lists the numbers of the records that hold bData.
        /// </summary>
        public override CardResponse searchRecord(byte[] bData, byte P1, byte P2) => Send(new APDU(0x00, 0xA2, P1, P2, bData, true), "searchRecord");

        #endregion

        #region file management

        public override CardResponse createFile(FCP fileFCP, byte[] bFCI, byte[] bFMD) => Send(new APDU(0x00, 0xE0, 0x00, 0x00, SBConvert.Combine(fileFCP.DATA, bFCI, bFMD)), "createFile");

        public override CardResponse deleteFile() => Send(new APDU(0x00, 0xE4, 0x00, 0x00), "deleteFile");

        public override CardResponse deleteFile(byte[] bFID) => Send(new APDU(0x00, 0xE4, 0x00, 0x00, bFID), "deleteFile");

        public override CardResponse activateFile() => Send(new APDU(0x00, 0x44, 0x00, 0x00), "activateFile");

        public override CardResponse deActivateFile() => Send(new APDU(0x00, 0x04, 0x00, 0x00), "deActivateFile");

        #endregion

        #region identity and applications

        private string cardNumber;

        /// <summary>
        /// Read once and kept: callers ask for it between their own SELECT and a write
        /// (CSPUniCard.ResetTSECMapFile), so it must not move the current file again.
        /// </summary>
        public override string getCardNumber() => cardNumber ??= getCardNumber(new byte[] { 0x2F, 0x02 });

        /// <summary>
        /// The value of the first TLV of EF.GDO (under the MF) as hex; "Unknown Number" on failure.
        /// </summary>
        public override string getCardNumber(byte[] bFileID)
        {
            BeginTransaction();
            try
            {
                if (SelectMF().Success && SelectFilebyID(bFileID).Success)
                {
                    CardResponse cr = readBinaryFile();
                    if (cr.Success && cr.Response.Length > 1)
                        return HelperClass.HexValuesToHexString(new TLVObject(cr.Response).Value);
                }
                return "Unknown Number";
            }
            finally
            {
                EndTransaction();
            }
        }

        /// <summary>
        /// The records 61 { 4F AID, 50 label } of EF.DIR (under the MF); empty when there is none.
        /// </summary>
        public override Applications[] ListApplications(short bEFDIR)
        {
            List<Applications> apps = new List<Applications>();
            BeginTransaction();
            try
            {
                if (SelectMF().Success && SelectFilebyID(bEFDIR).Success)
                {
                    CardResponse cr;
                    for (int i = 1; (cr = readRecord(i)).Success && cr.Response.Length > 0; i++)
                    {
                        TLVObject t = new TLVObject(cr.Response);
                        if (t.hasSubObject(0x4F))
                            apps.Add(new Applications(HelperClass.HexValuesToHexString(t.getSubObject(0x4F).Value),
                                                      HelperClass.HexValuesToString(t.getSubObject(0x50)?.Value)));
                    }
                }
            }
            finally
            {
                EndTransaction();
            }
            return apps.ToArray();
        }

        public override string[] ListDirectories() => listFileIDs(CardInfo.DirList);

        public override string[] ListFiles() => listFileIDs(CardInfo.FileList);

        /// <summary>
        /// The file IDs (2 bytes each) the card lists for the current DF, as hex; null when the
        /// card does not list them.
        /// </summary>
        private string[] listFileIDs(CardInfo info)
        {
            CardResponse cr = getCardInfo(info);
            if (!cr.Success)
                return null;
            string[] ids = new string[cr.Response.Length / 2];
            for (int i = 0; i < ids.Length; i++)
                ids[i] = HelperClass.HexValuesToHexString(new[] { cr.Response[2 * i], cr.Response[2 * i + 1] });
            return ids;
        }

        #endregion

        #region PINs

        public override CardResponse Login(byte bPWDID, byte[] bPWD) => Send(new APDU(0x00, 0x20, 0x00, bPWDID, bPWD), "Login");

        public override CardResponse ChangePin(byte bPWDID, byte[] bPWDOld, byte[] bPWDNew) => Send(new APDU(0x00, 0x24, 0x00, bPWDID, SBConvert.Combine(bPWDOld, bPWDNew)), "ChangePin");

        /// <summary>
        /// RESET RETRY COUNTER with reset code and new PIN (P1 00), the reset code only (P1 01),
        /// the new PIN only (P1 02, after an authentication) or nothing (P1 03).
        /// </summary>
        public override CardResponse resetPin(byte bPWDID, byte[] bPWDOld, byte[] bPWDNew)
        {
            byte P1 = (byte)((bPWDOld == null ? 2 : 0) + (bPWDNew == null ? 1 : 0));
            return Send(new APDU(0x00, 0x2C, P1, bPWDID, SBConvert.Combine(bPWDOld, bPWDNew)), "resetPin");
        }

        #endregion

        #region keys and cryptography

        public override CardResponse getRandom(int iCount) => Send(new APDU(0x00, ClassByte.GETCHALLENGE, 0x00, 0x00, null, iCount), "getRandom");

        public override CardResponse ExternalAuthenticate(byte bKeyID, byte[] bData) => Send(new APDU(0x00, 0x82, 0x00, bKeyID, bData), "ExternalAuthenticate");

        /// <summary>
        /// Challenge-response with the 3DES key bKey: GET CHALLENGE (8 bytes), encrypt it (ECB),
        /// EXTERNAL AUTHENTICATE with the result.
        /// </summary>
        public override CardResponse AuthenticateCR(byte bKeyID, byte[] bKey)
        {
            BeginTransaction();
            try
            {
                CardResponse cr = getRandom(8);
                if (!cr.Success)
                    return cr;
                using (TripleDES des = TripleDES.Create())
                {
                    des.Mode = CipherMode.ECB;
                    des.Padding = PaddingMode.None;
                    byte[] answer = des.CreateEncryptor(bKey, null).TransformFinalBlock(cr.Response, 0, cr.Response.Length);
                    return ExternalAuthenticate(bKeyID, answer);
                }
            }
            finally
            {
                EndTransaction();
            }
        }

        /// <summary>
        /// MANAGE SECURITY ENVIRONMENT SET: [80 01 AlgoID] KeyTag 01 KeyID.
        /// </summary>
        public override CardResponse MSESet(byte AlgoID, byte KeyID, byte KeyTag, byte P1, byte P2, bool bWithAlgoID)
        {
            byte[] crt = bWithAlgoID ? new byte[] { 0x80, 0x01, AlgoID, KeyTag, 0x01, KeyID } : new byte[] { KeyTag, 0x01, KeyID };
            return Send(new APDU(0x00, 0x22, P1, P2, crt), "MSESet");
        }

        /// <summary>
        /// Deciphers bData with the symmetric key KeyID: MSE SET for confidentiality, then PSO DECIPHER.
        /// </summary>
        public override CardResponse SKCrypt(byte AlgoID, byte KeyID, byte[] bData, bool bWithAlgoID)
        {
            CardResponse cr = MSESet(AlgoID, KeyID, 0x84, 0xC1, 0xB8, bWithAlgoID);
            if (!cr.Success)
                return cr;
            return Send(new APDU(0x00, 0x2A, 0x80, 0x84, bData, true), "SKCrypt");
        }

        /// <summary>
        /// PSO DECIPHER (80 86) or COMPUTE DIGITAL SIGNATURE (9E 9A) with the key set before.
        /// </summary>
        public override CardResponse SignData(byte[] bData, bool bAsDecrypt)
        {
            return Send(bAsDecrypt ? new APDU(0x00, 0x2A, 0x80, 0x86, bData, true, bData.Length >= 256)
                                   : new APDU(0x00, 0x2A, 0x9E, 0x9A, bData, true, bData.Length >= 256), "SignData");
        }

        #endregion
    }
}
