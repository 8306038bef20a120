/*
 * Talks to HBA and SMC-B health cards over PC/SC. It builds ISO 7816 command APDUs, sends them
 * with pcscWrapper.Transmit and wraps each status word in a CardResponse, while PIN pad entry goes
 * to the reader through SCardControl. Several commands act on whatever file or application is
 * currently selected, so a select must come first. Methods such as emptyFile, getCardNumber and
 * ChangePin select and then act inside one BeginTransaction/EndTransaction pair. The card type is
 * derived from the card number in file 2F02 and cached in myCardType, and it then chooses PIN
 * names and which application password 0x81 lives in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using libPCSC;
using libSmartCard.Types;

namespace libSmartCard
{
    /// <summary>
    /// Card access for HBA/SMC-B style cards on top of the ISO 7816 commands; file headers are
    /// built as FCP_QUANEVIO3 and PINs are sent as format 2 PIN blocks.
    /// </summary>
    public class SmartCard_HBA_Base : SmartCard_ISO7816
    {
        /// <summary>
        /// Cached result of isQUANEVIOCard(); null means the card has not been probed yet, so the probe
        /// runs at most once per instance.
        /// </summary>
        private bool? isQUANEVIO = null;
        
        public SmartCard_HBA_Base(nuint Context, String Reader, Type wrapperType) : base(Context, Reader, wrapperType)
        {
        }

        /// <summary>
        /// Accepts a card only when SmartCard.isHBACard classifies its ATR as 3; every other
        /// result, including other nonzero ones, gives false.
        /// </summary>
        public static bool isValidCard(byte[] bATR)
        {
            if (SmartCard.isHBACard(bATR) == 3)
                return true;
            return false;
        }

        public static bool isValidCardInfo(byte[] bCardInfo)
        {
            return false;
        }

        public override bool QUANEVIO
        {
            get
            {
                // The probe sends APDUs, so it runs on the first read only, and both true and
                // false are cached; if the probe throws, the field stays null and the next read
                // probes again.
                if (isQUANEVIO == null)
                    isQUANEVIO = isQUANEVIOCard();
                return (bool)isQUANEVIO;
            }
        }

        /// <summary>
        /// Returns true for every instance, independent of the QUANEVIO probe or the card number.
        /// </summary>
        public override bool isHBA()
        {
            return true;
        }

        /// <summary>
        /// Decides QUANEVIO by reading the file selected with ID 2F01 and looking for the text
        /// "TSYSITCOSFC20" in the value of the object that starts with D310.
        /// </summary>
        private bool isQUANEVIOCard()
        {
            if (!Connected)
                throw SmartCardException.NotConnected("activateFile()");

            // P1 0x02 and P2 0x0C select elementary file 2F01 below the current directory without
            // asking for FCI, so only the status word of this select matters; the Master File
            // select just below makes the root the current directory first.
            byte[] bData = new byte[2] { 0x2F, 0x01 };
            APDU cApdu = new APDU(0x00, ClassByte.SELECT, 0x02, 0x0C, bData, false);
            // The transaction keeps the Master File select, the 2F01 select and the read together
            // so no other PC/SC client can move the selection in between; both branches below end
            // it before returning.
            BeginTransaction();

            /* Select the HBA Master File */
            SelectMF();

            /* Now check if this is a QUANEVIO Card */
            RAPDU rApdu = new RAPDU(pcscWrapper.Transmit(iCard, cApdu.COMMAND, dwProtocol));

            // Only a 9000 on the 2F01 select leads to the read; any other status word counts the
            // card as non-QUANEVIO.
            if (rApdu.is9000)
            {
                CardResponse cr = readBinaryFile(65535);
                EndTransaction();
                if (cr.Success)
                {
                    // IndexOf works on the hex string, so the byte offset is half the character
                    // index; for example a hit at character 10 means byte 5. A hit at an odd
                    // character straddles two bytes and is skipped; no marker, or fewer than 18
                    // bytes from it, means no QUANEVIO card.
                    int iPos = cr.ResponseHexString.IndexOf("D310");
                    // When IndexOf finds nothing it returns -1, and -1 % 2 is -1 in C#, so the
                    // loop stops and the range check below returns false.
                    while (iPos % 2 == 1)
                        iPos = cr.ResponseHexString.IndexOf("D310", iPos + 1);
                    // Example: a marker at byte 5 of a 30-byte file needs bytes 5 through 22, and
                    // 5 + 18 = 23 is not above 30, so it passes; in a 20-byte file 23 > 20 and the
                    // card is rejected.
                    if (iPos < 0 || iPos / 2 + 18 > cr.Response.Length)
                        return false;
                    // Exactly 18 bytes starting at the marker are parsed as one TLV object, so the
                    // tag, its length and the value must all fit in that window; the value is then
                    // read as text and only its start is compared.
                    byte[] bMarker = new byte[18];
                    Array.Copy(cr.Response, iPos / 2, bMarker, 0, 18);
                    TLVObject tlvData = new TLVObject(bMarker);
                    String strData = HelperClass.HexValuesToString(tlvData.Value);
                    if (strData.StartsWith("TSYSITCOSFC20"))
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }
            else
            {

                EndTransaction();
                return false;
            }
        }

        /// <summary>
        /// All FCP parsing and creation on this card type uses the QUANEVIO 3 layout.
        /// </summary>
        public override FCP getFCPFromData(byte[] bData)
        {
           return new FCP_QUANEVIO3(bData);
        }

        /// <summary>
        /// Only builds a QUANEVIO 3 header object; nothing reaches the card until createFile sends
        /// it.
        /// </summary>
        public override FCP createBinaryFCP(Int16 FileSize, ushort FileID, byte ShortEF,
                                          LifeCycleStatus LifeCycle, InternalFileType FileType, bool KeyData,
                                          bool PasswordData, ACL AcccessRules)
        {
            return new FCP_QUANEVIO3(FileSize, FileID, ShortEF, LifeCycle, FileType, KeyData, PasswordData, AcccessRules);
        }

        public override FCP createRecordFCP(Int16 FileSize, ushort FileID, Int16 RecordLength, byte RecordCount, byte ShortEF,
                                          FileDescriptor Descriptor, LifeCycleStatus LifeCycle, InternalFileType FileType, bool KeyData,
                                          bool PasswordData, ACL AcccessRules)
        {
            return new FCP_QUANEVIO3(FileSize, FileID, RecordLength, RecordCount, ShortEF, Descriptor, LifeCycle, FileType, KeyData, PasswordData, AcccessRules);
        }

        public override FCP createDirectoryFCP(byte[] DirectoryName, ushort FileID, LifeCycleStatus LifeCycle,
                                              ACL AcccessRules)
        {
          return new FCP_QUANEVIO3(DirectoryName, FileID, LifeCycle, AcccessRules);

        }

        public override CardResponse activateFile()
        {
            if (!Connected)
                throw SmartCardException.NotConnected("activateFile()");
            // ACTIVATE FILE (INS 0x44) with P1 and P2 zero and no data acts on the currently
            // selected file, so a select must precede it; the status word only decides whether the
            // CardResponse carries the error text.
            APDU cApdu = new APDU(0x00, 0x44, 0x00, 0x00, null, false);
            RAPDU rApdu = new RAPDU(pcscWrapper.Transmit(iCard, cApdu.COMMAND, dwProtocol));

            if (rApdu.is9000)
            {
                return new CardResponse(0x44, rApdu.StatusWord, rApdu.Response, "activateFile");
            }
            else
            {
                return new CardResponse(0x44, rApdu.StatusWord, rApdu.Response, "Unknown Error !", "activateFile");
            }
        }

        public override CardResponse deActivateFile()
        {
            if (!Connected)
                throw SmartCardException.NotConnected("deActivateFile()");

            // DEACTIVATE FILE (INS 0x04) likewise targets the current file and carries no data.
            APDU cApdu = new APDU(0x00, 0x04, 0x00, 0x00, null, false);
            RAPDU rApdu = new RAPDU(pcscWrapper.Transmit(iCard, cApdu.COMMAND, dwProtocol));

            if (rApdu.is9000)
            {
                return new CardResponse(0x04, rApdu.StatusWord, rApdu.Response, "deActivateFile");
            }
            else
            {
                return new CardResponse(0x04, rApdu.StatusWord, rApdu.Response, "Unknown Error !", "deActivateFile");
            }
        }

        public override CardResponse writeBinaryFileResize(byte[] bData, byte[] bFileID)
        {
            // A null payload is refused before any card traffic, with status word 0.
            if (bData == null)
                return new CardResponse(0xD6, 0x0000, null, "Invalid Input !", "writeBinaryFile");
            // Every failure before the delete returns this generic response with status word 0,
            // and because the file is deleted only after all checks pass, such failures leave the
            // card unchanged.
            CardResponse cr = new CardResponse(0xD6, 0, null, "Unknown Error !", "writeBinaryFileResize");

            /* First we need to select the File ID to read the FCP */
            CardResponse cr_selFile = SelectFilebyID(bFileID, eFileInfo.FCP);
            if (!cr_selFile.Success)
                return cr;

            byte[] bFCP = cr_selFile.Response;
            if (bFCP == null)
                return cr;

            FCP headerFCP = getFCPFromData(bFCP);
            if (headerFCP == null)
                return cr;

            // Record files are refused here, before anything is deleted.
            if (!headerFCP.isBinaryFile)
                return cr;

            /* Now delete the File */
            deleteFile();

            /* Create the File header FCP */
            FCP newFCP = new FCP_QUANEVIO3((short)bData.Length, headerFCP.FileIDAsShort, headerFCP.ShortEF, headerFCP.LifeCycle,
                                    headerFCP.FileType, headerFCP.isKeyFile, headerFCP.isPasswordFile, ACL.Certificate_QUANEVIO3);

            /* Create the File with the File header FCP */
            CardResponse cr_createFile = createFile(newFCP);
            // On a create error the card's instruction, status word and response are passed back,
            // but the old file has already been deleted at this point.
            if (!cr_createFile.Success)
            {
                return new CardResponse(cr_createFile.Instruction, cr_createFile.SW, cr_createFile.Response, "Error while creating File!", "writeBinaryFileResize");
            }

            return writeBinaryFile(bData);

        }

        public override CardResponse emptyFile(byte[] bFileID)
        {

            // Unlike writeBinaryFileResize, the select, the checks and the overwrite all run in
            // one transaction, and each early return ends it first.
            BeginTransaction();
         CardResponse cr = new CardResponse(0xD2, 0, null, "Unknown Error !", "writeBinaryFileResize");

            CardResponse cr_selFile = SelectFilebyID(bFileID, eFileInfo.FCP);
            if (!cr_selFile.Success)
            {
                EndTransaction();
                return cr;
            }

            byte[] bFCP = cr_selFile.Response;
            if (bFCP == null)
            {
                EndTransaction();
                return cr;
            }

            FCP headerFCP = getFCPFromData(bFCP);
            if (headerFCP == null)
            {
                EndTransaction();
                return cr;
            }

            if (!headerFCP.isBinaryFile)
            {
                EndTransaction();
                return cr;
            }
            // The file keeps its size: FileSize bytes of fillByte are written, so a 256-byte file
            // becomes 256 copies of fillByte, and a zero-size file gets an empty write.
            byte[] bData = new byte[headerFCP.FileSize];
            for (int i = 0; i < bData.Length; i++)
                bData[i] = fillByte;

            cr = writeBinaryFile(bData);
            EndTransaction();
            return cr;
        }

        public override CardResponse deleteFile(byte[] bFileID)
        {
            if (!Connected)
                throw SmartCardException.NotConnected("deleteFile()");
            // P1 0x02 names the file by the two-byte identifier sent as data, using the SELECT
            // coding for a file below the current directory, so no prior select of the file itself
            // is needed.
            APDU cApdu = new APDU(0x00, 0xE4, 0x02, 0x00, bFileID, false);
            RAPDU rApdu = new RAPDU(pcscWrapper.Transmit(iCard, cApdu.COMMAND, dwProtocol));

            if (rApdu.is9000)
            {
                return new CardResponse(0xE4, rApdu.StatusWord, rApdu.Response, "deleteFile");
            }
            else
            {
                return new CardResponse(0xE4, rApdu.StatusWord, rApdu.Response, "Unknown Error !", "deleteFile");
            }
        }

        public override CardResponse deleteFile()
        {
            if (!Connected)
                throw SmartCardException.NotConnected("deleteFile()");
            // P1 0 and no data delete the currently selected file, which is what
            // writeBinaryFileResize relies on.
            APDU cApdu = new APDU(0x00, 0xE4, 0x00, 0x00, null, false);
            RAPDU rApdu = new RAPDU(pcscWrapper.Transmit(iCard, cApdu.COMMAND, dwProtocol));

            if (rApdu.is9000)
            {
                return new CardResponse(0xE4, rApdu.StatusWord, rApdu.Response, "deleteFile");
            }
            else
            {
                return new CardResponse(0xE4, rApdu.StatusWord, rApdu.Response, "Unknown Error !", "deleteFile");
            }
        }

        public override CardResponse createFile(FCP fileFCP, byte[] bFCI, byte[] bFMD)
        {

            if (!Connected)
                throw SmartCardException.NotConnected("createFile()");

            // CREATE FILE (INS 0xE0) takes a single data field: the FCP bytes, then the FCI and
            // FMD bytes when given; a null FCI or FMD is left out, so a 20-byte FCP with both null
            // sends 20 bytes.
            List<byte> bFileData = new List<byte>();
            bFileData.AddRange(fileFCP.DATA);

            if (bFCI != null)
                bFileData.AddRange(bFCI);

            if (bFMD != null)
                bFileData.AddRange(bFMD);

            APDU cApdu = new APDU(0x00, 0xE0, 0x00, 0x00, bFileData.ToArray(), false);
            RAPDU rApdu = new RAPDU(pcscWrapper.Transmit(iCard, cApdu.COMMAND, dwProtocol));

            if (rApdu.is9000)
            {
                return new CardResponse(0xE0, rApdu.StatusWord, rApdu.Response, "createFile");
            }
            else
            {
                return new CardResponse(0xE0, rApdu.StatusWord, rApdu.Response, "Unknown Error !", "createFile");
            }
        }

        public override CardResponse searchRecord(byte[] bData)
        {
            if (!Connected)
                throw SmartCardException.NotConnected("searchRecord()");
            // The search pattern goes out as data and response data is expected; 6282 and 6A83 are
            // returned through the same constructor as 9000, without the generic error text, so
            // callers read these status words themselves.
            APDU cApdu = new APDU(0x00, 0xA2, 0x00, 0x00, bData, true);
            RAPDU rApdu = new RAPDU(pcscWrapper.Transmit(iCard, cApdu.COMMAND, dwProtocol));

            if (rApdu.is9000 || rApdu.StatusWord == ((ushort)0x6282) || rApdu.StatusWord == ((ushort)0x6A83))
            {
                return new CardResponse(0xA2, rApdu.StatusWord, rApdu.Response, "searchRecord");
            }
            else
            {

                return new CardResponse(0xA2, rApdu.StatusWord, rApdu.Response, "Unknown Error !", "searchRecord");
            }
        }

        public override CardResponse DoDES3(bool Encryption, byte AlgoID, byte KeyID, byte[] bData)
        {
            if (!Connected)
                throw SmartCardException.NotConnected("DoDES3()");

            // MANAGE SECURITY ENVIRONMENT SET (INS 0x22, P1 0x81, P2 0xB8) sets the algorithm
            // reference (tag 80) and key reference (tag 83); the PERFORM SECURITY OPERATION below
            // depends on it, so it must come second and is not sent when this step fails.
            APDU cApdu = new APDU(0x00, 0x22, 0x81, 0xB8, new byte[6] { 0x80, 0x01, AlgoID, 0x83, 0x01, KeyID }, false);
            RAPDU rApdu = new RAPDU(pcscWrapper.Transmit(iCard, cApdu.COMMAND, dwProtocol));
            if (!rApdu.is9000)
            {
                return new CardResponse(0x22, rApdu.StatusWord, rApdu.Response, "MSE Set failed !", "DoDES3");
            }

            // PERFORM SECURITY OPERATION P1 and P2 name the output and input data objects: 80/86
            // deciphers, and encryption swaps them to 86/80.
            byte P1 = 0x80;
            byte P2 = 0x86;
            if (Encryption)
            {
                P1 = 0x86;
                P2 = 0x80;
            }
            cApdu = new APDU(0x00, 0x2A, P1, P2, bData, true);
            rApdu = new RAPDU(pcscWrapper.Transmit(iCard, cApdu.COMMAND, dwProtocol));

            if (rApdu.is9000)
            {
                return new CardResponse(0x2A, rApdu.StatusWord, rApdu.Response, "DoDES3");
            }
            else
            {
                return new CardResponse(0x2A, rApdu.StatusWord, rApdu.Response, "Unknown Error !", "DoDES3");
            }
        }

        public override CardResponse ImportKeyData(byte KeyID,
                                           byte[] OID,
                                           byte[] PrimeModulus,
                                           byte[] FirstCoefficient,
                                           byte[] SecondCoefficient,
                                           byte[] BasePointG,
                                           byte[] OrderN,
                                           byte[] PrivateKey,
                                           byte[] CofactorH,
                                           String RNR)
        {
            if (!Connected)
                throw SmartCardException.NotConnected("ImportKeyData()");
            // Encoding and sending sit inside the try, so any exception they raise is rethrown as
            // a SmartCardException carrying only its message; the connection check comes before
            // the try and is not rewrapped.
            try
            {
                byte[] bOID, bPrimeModulus, bFirstCoeff, bSecondCoeff, bBasePointG, bOrderN, bPrivateKey, bCofactorH;
                // Each curve parameter becomes its own TLV, 06 for the OID and 81 to 87 for the
                // rest, concatenated in this order inside a 7F48 template; the key number is
                // wrapped as 84 inside a B8 template and sent in front of the key data.
                bOID = TLVObject.generateTLVObject(0x06, OID);
                bPrimeModulus = TLVObject.generateTLVObject(0x81, PrimeModulus);
                bFirstCoeff = TLVObject.generateTLVObject(0x82, FirstCoefficient);
                bSecondCoeff = TLVObject.generateTLVObject(0x83, SecondCoefficient);
                bBasePointG = TLVObject.generateTLVObject(0x84, BasePointG);
                bOrderN = TLVObject.generateTLVObject(0x85, OrderN);
                bPrivateKey = TLVObject.generateTLVObject(0x86, PrivateKey);
                bCofactorH = TLVObject.generateTLVObject(0x87, CofactorH);

                byte[] bKeyData = TLVObject.generateTLVObject((short)0x7F48, SBConvert.Combine(bOID, bPrimeModulus, bFirstCoeff, bSecondCoeff, bBasePointG, bOrderN, bPrivateKey, bCofactorH));
                byte[] bKeyID = TLVObject.generateTLVObject(0xB8, TLVObject.generateTLVObject(0x84, KeyID));

                byte[] bData = SBConvert.Combine(bKeyID, bKeyData);
                // Class 0x80 with INS 0x54 sends the key reference and the key template together
                // in one command.
                APDU cApdu = new APDU(0x80, 0x54, 0x00, 0x00, bData);
                RAPDU rApdu = new RAPDU(pcscWrapper.Transmit(iCard, cApdu.COMMAND, dwProtocol));

                if (rApdu.is9000)
                {
                    return new CardResponse(0x54, rApdu.StatusWord, rApdu.Response, "ImportKeyData");
                }
                else
                {
                    return new CardResponse(0x54, rApdu.StatusWord, rApdu.Response, "Unknown Error !", "ImportKeyData");
                }
            }
            catch (Exception ex)
            {
                throw new SmartCardException("ImportKeydata()", ex.Message, true);
            }
        }

        public override CardResponse ImportPublicKeyData(byte[] OID,
                                                   byte[] PrimeModulus,
                                                   byte[] FirstCoefficient,
                                                   byte[] SecondCoefficient,
                                                   byte[] BasePointG,
                                                   byte[] OrderN,
                                                   byte[] PublicKey,
                                                   byte[] CofactorH,
                                                   String RNR)
        {
            if (!Connected)
                throw SmartCardException.NotConnected("ImportPublicKeyData()");
            try
            {
                byte[] bOID, bPrimeModulus, bFirstCoeff, bSecondCoeff, bBasePointG, bOrderN, bPublicKey, bCofactorH;
                bOID = TLVObject.generateTLVObject(0x06, OID);
                bPrimeModulus = TLVObject.generateTLVObject(0x81, PrimeModulus);
                bFirstCoeff = TLVObject.generateTLVObject(0x82, FirstCoefficient);
                bSecondCoeff = TLVObject.generateTLVObject(0x83, SecondCoefficient);
                bBasePointG = TLVObject.generateTLVObject(0x84, BasePointG);
                bOrderN = TLVObject.generateTLVObject(0x85, OrderN);
                bPublicKey = TLVObject.generateTLVObject(0x86, PublicKey);
                bCofactorH = TLVObject.generateTLVObject(0x87, CofactorH);

                // Same TLV layout as ImportKeyData but in a 7F49 template with the public point
                // under tag 86; it is not sent as a command but written with writeBinaryFile into
                // the currently selected file, so the target file must be selected first.
                byte[] bKeyData = TLVObject.generateTLVObject((short)0x7F49, SBConvert.Combine(bOID, bPrimeModulus, bFirstCoeff, bSecondCoeff, bBasePointG, bOrderN, bPublicKey, bCofactorH));
                return writeBinaryFile(bKeyData);
            }
            catch (Exception ex)
            {
                throw new SmartCardException("ImportPublicKeyData()", ex.Message, true);
            }
        }

        public override string getCardType()
        {
            // The card number is read only while myCardType is undefined; the result is stored, so
            // later calls return it without card traffic unless it equals CARDTYPE_UNDEFINED.
            if (myCardType == SmartCard.CARDTYPE_UNDEFINED)
                myCardType = getCardType(0x2F00);
            return myCardType;
        }

        public String getHBACardType(String CardNumber)
        {
            // Types are decided by prefix, and anything not starting with 80276 is unknown.
            // Numbers that do start with it need at least 10 characters (13 for the 8027600369
            // branch), or Substring throws, and a null number also throws. Example: "Unknown
            // Number" from getCardNumber gives the prefix "Unkno" and so CARDTYPE_UNKNOWN.
            if (!CardNumber.Substring(0, 5).Equals("80276"))
                return SmartCard.CARDTYPE_UNKNOWN;

            /* Now determine what sort of card we have if we have a valid card number */
            if (CardNumber.Substring(0, 10).Equals("8027600108"))
                return "elektronischer Arztausweis";
            else if (CardNumber.Substring(0, 10).Equals("8027600109"))
                return "elektronischer Psychotherapeutenausweis";
            else if (CardNumber.Substring(0, 10).Equals("8027600110"))
                return "elektronischer Zahnarztausweis";
            else if (CardNumber.Substring(0, 10).Equals("8027600279"))
                return "Kassenzahnärztliche Bundesvereinigung Praxisausweis";
            else if (CardNumber.Substring(0, 10).Equals("8027600173"))
                return "Institutionskarte";
            else if (CardNumber.Substring(0, 10).Equals("8027600271"))
                return "Kassenärztliche Bundesvereingung Praxisausweis";
            else if (CardNumber.Substring(0, 10).Equals("8027688311"))
                return "SMC-B Testkarte";
            else if (CardNumber.Substring(0, 10).Equals("8027600369"))
            {
                // Inside the 8027600369 range the next three digits separate SMC-B (122) from HBA
                // (121); any other digits keep the generic register name.
                if (CardNumber.Substring(0, 13).Equals("8027600369122"))
                    return "Elektronisches Gesundheitsberuferegister eGBR SMC-B";
                else if (CardNumber.Substring(0, 13).Equals("8027600369121"))
                    return "Elektronisches Gesundheitsberuferegister eGBR HBA";
                else
                    return "Elektronisches Gesundheitsberuferegister eGBR";
            }
            else if (CardNumber.Substring(0, 10).Equals("8027600500"))
                return "HBA ZDH";
            else if (CardNumber.Substring(0, 10).Equals("8027600501"))
                return "SMC-B ZDH";
            else
                return SmartCard.CARDTYPE_UNKNOWN;
        }

        public String getPinName(String CardNumber, String AppID, bool PIN2)
        {
            // A PIN2 request returns PUK before the card number is looked at.
            if (PIN2)
                return "PUK";
            // The case strings must match getHBACardType's return values exactly. AppID
            // D27600006601 picks PIN.QES or PIN.CONF; any other AppID, null included, picks PIN.CH
            // or PIN.SMC, and types outside both groups give PIN.
            switch (getHBACardType(CardNumber))
            {
                // HBA
                case "D27600014601":
                case "elektronischer Arztausweis":
                case "elektronischer Psychotherapeutenausweis":
                case "elektronischer Zahnarztausweis":
                case "Elektronisches Gesundheitsberuferegister eGBR HBA":
                case "Elektronisches Gesundheitsberuferegister eGBR":
                case "HBA ZDH":
                    if (AppID != "D27600006601")
                        return "PIN.CH";
                    else
                        return "PIN.QES";
                // SMC-B
                case "Institutionskarte":
                case "Kassenärztliche Bundesvereingung Praxisausweis":
                case "Kassenzahnärztliche Bundesvereinigung Praxisausweis":
                case "Elektronisches Gesundheitsberuferegister eGBR SMC-B":
                case "SMC-B Testkarte":
                case "SMC-B ZDH":
                    if (AppID != "D27600006601")
                        return "PIN.SMC";
                    else
                        return "PIN.CONF";
                default:
                    return "PIN";
            }
        }

        public override String getCardType(short bFileID)
        {
            // Returns the cached type when it is set; otherwise it reads the card number from 2F02
            // and maps it, but does not store the result, which only the parameterless
            // getCardType() does.
            if (myCardType != SmartCard.CARDTYPE_UNDEFINED)
                return myCardType;
            String CardNumber = getCardNumber();
            return getHBACardType(CardNumber);
        }

        public override String getCardNumber()
        {
            byte[] FileID = new byte[2] { 0x2F, 0x02 };
            return getCardNumber(FileID);
        }

        public override String getCardNumber(byte[] bFileID)
        {
            // Each step runs only if the previous one succeeded, and any failure leaves the
            // default "Unknown Number". The transaction keeps the Master File select, file select
            // and read together.
            BeginTransaction();
            String CardNumber = "Unknown Number";
            if (SelectMF().Success)
            {
                if (SelectFilebyID(bFileID).Success)
                {
                    CardResponse cr_data = readBinaryFile();
                    if (cr_data.Success)
                    {
                        byte[] bData = cr_data.Response;
                        if (bData != null)
                        {
                            // The file content is parsed as one TLV object and only its value
                            // bytes become the hex string that getHBACardType compares with its
                            // prefixes; an empty value keeps the default.
                            TLVObject tData = new TLVObject(bData);
                            if (tData != null)
                            {
                                String sNr = HelperClass.HexValuesToHexString(tData.Value);
                                if (sNr.Length > 0)
                                    CardNumber = sNr;
                            }
                        }
                    }
                }
            }
            EndTransaction();
            return CardNumber;
        }

        protected override CardResponse getCardInfo(CardInfo InfoByte)
        {
            if (!Connected)
                throw SmartCardException.NotConnected("getCardInfo()");
            BeginTransaction();
            // Proprietary command 0x80 0xAA takes the info selector as P1, with P2 fixed at 01,
            // and expects response data; getPukStatus uses the same instruction with P1 0x09.
            APDU cApdu = new APDU(0x80, 0xAA, (byte)InfoByte, 0x01, null, true);
            RAPDU rApdu = new RAPDU(pcscWrapper.Transmit(iCard, cApdu.COMMAND, dwProtocol));
            EndTransaction();

            if (rApdu.is9000)
            {
                return new CardResponse(0xAA, rApdu.StatusWord, rApdu.Response, "getCardInfo");
            }
            else
            {
                return new CardResponse(0xAA, rApdu.StatusWord, rApdu.Response, "Unknown Error !", "getCardInfo");
            }
        }

        public override PinStatus getPinStatus(byte bPWDID)
        {
            if (!Connected)
                throw SmartCardException.NotConnected("getPinStatus()");
            // IDs 0x02 and 0x82 are treated as the PUKs of 0x01 and 0x81: subtracting 1 gives the
            // password they belong to, for example 0x82 - 0x01 = 0x81, and their status comes from
            // getPukStatus instead.
            if ((bPWDID == 0x02) || (bPWDID == 0x82))
            {
                return getPukStatus((byte)(bPWDID - 0x01));
            }
            BeginTransaction();
            SelectMF();
            // The four SMC-B type names select application D27600014607 and any other myCardType
            // value selects D27600006601; myCardType is only read here, so getCardType() must have
            // run first for an SMC-B card to get its application.
            if (bPWDID == 0x81)
            {
                /* The new HBAs have a different AppID for the Qual. Sig Key*/
                if ((myCardType == "Institutionskarte") || (myCardType == "Kassenärztliche Bundesvereingung Praxisausweis") ||
                    (myCardType == "SMC-B Testkarte") || (myCardType == "Kassenzahnärztliche Bundesvereinigung Praxisausweis"))
                {

                    CardResponse cr = SelectApplicationbyAppID("D27600014607");
                    if (!cr.Success)
                    {
                        EndTransaction();
                        return new PinStatus_HBA((ushort)cr.SW);
                    }
                }
                else /* Old HBA */
                {
                    CardResponse cr = SelectApplicationbyAppID("D27600006601");
                    if (!cr.Success)
                    {
                        EndTransaction();
                        return new PinStatus_HBA((ushort)cr.SW);
                    }

                }
            }
            // VERIFY (INS 0x20) with class 0x80 and no data only asks for the state; the status
            // word alone is the answer, and PinStatus_HBA interprets it.
            APDU cApdu = new APDU(0x80, 0x20, 0x00, bPWDID, null, false);
            RAPDU rApdu = new RAPDU(pcscWrapper.Transmit(iCard, cApdu.COMMAND, dwProtocol));
            EndTransaction();
            return new PinStatus_HBA((ushort)rApdu.StatusWord);
        }

        /// <summary>
        /// Only supported on QUANEVIO cards; other cards get status -2, and any query failure gives -1.
        /// </summary>
        public PinStatus getPukStatus(byte bPWDID)
        {
            if (!Connected)
                throw SmartCardException.NotConnected("getPinStatus()");
            // Reading QUANEVIO may probe the card once; non-QUANEVIO cards get -2 with no further
            // traffic.
            if (!QUANEVIO)
            {
                return new PukStatus_HBA(-2);
            }

            // The query data is fixed at 83 01 81 whatever bPWDID is; bPWDID only decides whether
            // an application is selected first.
            byte[] bData = new byte[3] { 0x83, 0x01, 0x81 };
            BeginTransaction();
            SelectMF();
            if (bPWDID == 0x81)
            {
                /* The new HBAs have a different AppID for the Qual. Sig Key*/
                if ((myCardType == "Institutionskarte") || (myCardType == "Kassenärztliche Bundesvereingung Praxisausweis") ||
                    (myCardType == "SMC-B Testkarte") || (myCardType == "Kassenzahnärztliche Bundesvereinigung Praxisausweis"))
                {

                    CardResponse cr = SelectApplicationbyAppID("D27600014607");
                    if (!cr.Success)
                    {
                        EndTransaction();
                        return new PinStatus_HBA((ushort)cr.SW);
                    }
                }
                else /* Old HBA */
                {
                    CardResponse cr = SelectApplicationbyAppID("D27600006601");
                    if (!cr.Success)
                    {
                        EndTransaction();
                        return new PinStatus_HBA((ushort)cr.SW);
                    }

                }
            }
            APDU cApdu = new APDU(0x80, 0xAA, 0x09, 0x00, bData, 0xFFFF);
            RAPDU rApdu = new RAPDU(pcscWrapper.Transmit(iCard, cApdu.COMMAND, dwProtocol));
            EndTransaction();
            if (rApdu.is9000)
            {
                // The response is parsed as TLV and the first byte of sub-object 92 becomes the
                // status, so a value of 03 gives PukStatus_HBA(3); a missing 92 or any status word
                // other than 9000 gives -1.
                TLVObject tlvResponse = new TLVObject(rApdu.Response);
                TLVObject mTlv = tlvResponse.getSubObject(0x92);
                if (mTlv == null)
                {
                    return new PukStatus_HBA(-1);
                }
                byte[] b = mTlv.Value;
                return new PukStatus_HBA(b[0]);
            }
            else
            {
                return new PukStatus_HBA(-1);
            }
        }

        /// <summary>
        /// This function resets the PIN code
        /// </summary>
        /// <param name="bPWDID">the ID of the password to reset</param>
        /// <param name="bPWDOld">the PUK PIN code</param>
        /// <param name="bPWDNew">The new PIN code, null for PUK input only</param>
        /// <returns>CardResponse Object</returns>
        public override CardResponse resetPin(byte bPWDID, byte[] bPWDOld, byte[] bPWDNew)
        {
            if (!Connected)
                throw SmartCardException.NotConnected("resetPin()");

            if (bPWDOld == null)
            {
                return new CardResponse(0x24, 0x0000, null, "Wrong Parameters !", "resetPin");
            }
            byte[] bInput;
            byte P1;
            // Without a new PIN, P1 0x01 sends only the 8-byte PUK block; with a new PIN, P1 0x00
            // sends the PUK block and then the new PIN block, 16 bytes. Example: ASCII PUK
            // 12345678 and PIN 1234 give 28 12 34 56 78 FF FF FF followed by 24 12 34 FF FF FF FF
            // FF.
            if (bPWDNew == null)
            {
                P1 = 0x01; //input is just PUK
                bInput = createFormat2PinBlock(bPWDOld);
            }
            else
            {
                P1 = 0x00;
                bPWDOld = createFormat2PinBlock(bPWDOld);
                bPWDNew = createFormat2PinBlock(bPWDNew);
                bInput = new byte[bPWDOld.Length + bPWDNew.Length];
                bPWDOld.CopyTo(bInput, 0);
                bPWDNew.CopyTo(bInput, bPWDOld.Length);
            }

            BeginTransaction();
            // For ID 0x81 the application is selected first, as in ChangePin; the command keeps
            // the input built above.
            if (bPWDID == 0x81)
            {
                /* The new HBAs have a different AppID for the Qual. Sig Key*/
                bool newHBA = (myCardType == "Institutionskarte") || (myCardType == "Kassenärztliche Bundesvereingung Praxisausweis") ||
                    (myCardType == "SMC-B Testkarte") || (myCardType == "Kassenzahnärztliche Bundesvereinigung Praxisausweis");
                CardResponse cr = SelectApplicationbyAppID(newHBA ? "D27600014607" : "D27600006601");
                if (!cr.Success)
                {
                    EndTransaction();
                    return new CardResponse(0x24, cr.SW, null, "Select Application failed", "resetpin");
                }
            }
            // RESET RETRY COUNTER (INS 0x2C) is addressed to the same password ID, and for 0x81 it
            // reaches the application selected above inside the same transaction.
            APDU cApdu = new APDU(0x00, 0x2C, P1, bPWDID, bInput, false);
            RAPDU rApdu = new RAPDU(pcscWrapper.Transmit(iCard, cApdu.COMMAND, dwProtocol));
            EndTransaction();
            if (rApdu.is9000)
            {
                return new CardResponse(0x2C, rApdu.StatusWord, rApdu.Response, "resetPin");
            }
            else
            {
                return new CardResponse(0x2C, rApdu.StatusWord, rApdu.Response, "Unknown Error !", "resetPin");
            }
        }

        public override CardResponse resetPinPinPad(byte bPWDID, int iMinLen, int iMaxLen)
        {
            // Without PIN pad modify support the method returns status word 0x6400 and sends
            // nothing to the reader.
            if (!SupportsModifyPinPad)
                return new CardResponse(0x2C, 0x6400, null, "PinPad not supported !", "ResetPinPinPad");
            // The 28-byte block goes to the reader unchanged except for its last byte, which
            // receives the password ID; it equals ChangePinPinPad's block except at index 25,
            // which is 0x2C here and 0x24 there.
            byte[] myByte = new byte[]
            {
                0x1E, 0x05, 0x89, 0x47, 0x04, 0x00, 0x00, 0x0C, 0x06, 0x03,
                0x02, 0x03, 0x09, 0x04, 0x00, 0x01, 0x02, 0x00, 0x00, 0x00,
                0x04, 0x00, 0x00, 0x00, 0x00, 0x2C, 0x00, 0x00
            };

            myByte[27] = bPWDID;

            byte[] retVal = null;

            // A reader with the direct feature gets a single control call; otherwise start and
            // finish are two calls, and only the finish answer is kept. With neither feature
            // retVal stays null and the error response below is returned.
            if (myFeatures.ModifyPinDirect)
                retVal = pcscWrapper.SCardControl(iCard, myFeatures.pModifyPinDirect, myByte, (nuint)myByte.Length);
            else
            if (myFeatures.ModifyPin)
            {
                retVal = pcscWrapper.SCardControl(iCard, myFeatures.pModifyPinStart, myByte, (nuint)myByte.Length);
                    retVal = pcscWrapper.SCardControl(iCard, myFeatures.pModifyPinFinish, null, UIntPtr.Zero);
            }
            // A valid answer is exactly two bytes read as a big-endian status word: 63 C2 gives
            // 0x63C2 and an error response, while 90 00 gives success. The cast to short keeps the
            // bits, so 0x9000 is stored as -28672.
            if ((retVal != null) && (retVal.Length == 2))
            {
                int SW = (retVal[0] << 8) + retVal[1];
                if (SW != 0x9000)
                {
                    return new CardResponse(0x2C, (short)SW, retVal, "Unknown Error !", "resetPinPinPad");

                }
                return new CardResponse(0x2C, (short)SW, retVal, "resetPinPinPad");
            }
            else
                return new CardResponse(0x20, 0x0000, null, "Unknown Error !", "resetPinPinPad");
        }

        public override CardResponse initPinPinPad(byte bPWDID, byte[] bNullPin, int iMinLen, int iMaxLen)
        {
            return null;
        }

        /// <summary>
        /// change pin on the pin pad 
        /// </summary>
        /// <param name="bPWDID">Password ID to be changed: AC,CH,CA,CB,CE,QS,QT </param>
        /// <param name="iMinLen">min password leng</param>
        /// <param name="iMaxLen">max password leng</param>
        /// <returns>CardResponse</returns>
        public override CardResponse ChangePinPinPad(byte bPWDID, int iMinLen, int iMaxLen)
        {
            if (!SupportsModifyPinPad)
                return new CardResponse(0x2C, (short)(0x6400), null, "PinPad not supported !", "ChangePinPinPad");
            byte[] myByte = new byte[]
            {
                0x1E, 0x05, 0x89, 0x47, 0x04, 0x00, 0x00, 0x0C, 0x06, 0x03,
                0x02, 0x03, 0x09, 0x04, 0x00, 0x01, 0x02, 0x00, 0x00, 0x00,
                0x04, 0x00, 0x00, 0x00, 0x00, 0x24, 0x00, 0x00
            };

            myByte[27] = bPWDID;

            byte[] retVal = null;

            if (myFeatures.ModifyPinDirect)
                retVal = pcscWrapper.SCardControl(iCard, myFeatures.pModifyPinDirect, myByte, (nuint)myByte.Length);
            else
            if (myFeatures.ModifyPin)
            {
                retVal = pcscWrapper.SCardControl(iCard, myFeatures.pModifyPinStart, myByte, (nuint)myByte.Length);

                // While the user types, the reader is polled for key events. 0x0D, 0x0E, 0x1B and
                // 0x40 end the loop, any other value keeps polling, and a null answer breaks out
                // at once; the finish call then fetches the card's answer, which replaces the last
                // poll result.
                if (myFeatures.GetKeyPressed)
                {
                    bool done = false;
                    do
                    {
                        retVal = pcscWrapper.SCardControl(iCard, myFeatures.pGet_Key_Pressed, null, UIntPtr.Zero);
                        if (retVal == null)
                            break;
                        done = false;
                        switch (retVal[0])
                        {
                            case 0x0D:
                            case 0x0E:
                                done = true;
                                break;
                            // Cancel pressed
                            case 0x1b:
                            case 0x40:
                                {
                                    done = true;
                                    break;
                                }
                        }
                    } while (!done);
                }
                    retVal = pcscWrapper.SCardControl(iCard, myFeatures.pModifyPinFinish, null, UIntPtr.Zero);
            }
            if ((retVal != null) && (retVal.Length == 2))
            {
                int SW = (retVal[0] << 8) + retVal[1];
                if (SW != 0x9000)
                {
                    return new CardResponse(0x20, (short)SW, retVal, "Unknown Error !", "ChangePinPinPad");

                }
                return new CardResponse(0x20, (short)SW, retVal, "ChangePinPinPad");
            }
            else
                return new CardResponse(0x20, 0x0000, null, "Unknown Error !", "ChangePinPinPad");
        }

        public bool HasZutrittsApp()
        {
            return false;
        }

        /// <summary>
        /// change pin 
        /// </summary>
        /// <param name="bPWDID">Password ID to be changed</param>
        /// <param name="bPWDOld">the old password</param>
        /// <param name="bPWDNew">the new password</param>
        /// <returns></returns>
        public override CardResponse ChangePin(byte bPWDID, byte[] bPWDOld, byte[] bPWDNew)
        {
            if (!Connected)
                throw SmartCardException.NotConnected("ChangePin()");
            if ((bPWDOld == null) || (bPWDNew == null))
            {
                return new CardResponse(0x24, 0x0000, null, "Wrong Parameters !", "ChangePin");
            }

            // Both PINs become 8-byte format 2 blocks, so the card receives 16 bytes with the old
            // block first; a PIN of the wrong length or with a non-digit byte throws here before
            // any card traffic.
            bPWDOld = createFormat2PinBlock(bPWDOld);
            bPWDNew = createFormat2PinBlock(bPWDNew);

            byte[] bInput = new byte[bPWDOld.Length + bPWDNew.Length];
            bPWDOld.CopyTo(bInput, 0);
            bPWDNew.CopyTo(bInput, bPWDOld.Length);
            byte P1 = 0x00;
            if (bPWDOld == null)
                P1++;

            BeginTransaction();
            // The application choice for password 0x81 is the same as in getPinStatus, and it is
            // made inside the transaction so the selection still holds when CHANGE REFERENCE DATA
            // (INS 0x24) is sent.
            if (bPWDID == 0x81)
            {
                /* The new HBAs have a different AppID for the Qual. Sig Key*/
                if ((myCardType == "Institutionskarte") || (myCardType == "Kassenärztliche Bundesvereingung Praxisausweis") ||
                    (myCardType == "SMC-B Testkarte") || (myCardType == "Kassenzahnärztliche Bundesvereinigung Praxisausweis"))
                {

                    CardResponse cr = SelectApplicationbyAppID("D27600014607");
                    if (!cr.Success)
                    {
                        EndTransaction();
                        return new CardResponse(0x24, cr.SW, null, "Select Application failed", "resetpin");
                    }
                }
                else /* Old HBA */
                {
                    CardResponse cr = SelectApplicationbyAppID("D27600006601");
                    if (!cr.Success)
                    {
                        EndTransaction();
                        return new CardResponse(0x24, cr.SW, null, "Select Application failed", "resetpin");
                    }

                }

            }
            APDU cApdu = new APDU(0x00, 0x24, P1, bPWDID, bInput, false);
            RAPDU rApdu = new RAPDU(pcscWrapper.Transmit(iCard, cApdu.COMMAND, dwProtocol));
            EndTransaction();
            if (rApdu.is9000)
            {
                return new CardResponse(0x24, rApdu.StatusWord, rApdu.Response, "ChangePin");
            }
            else
            {

                return new CardResponse(0x24, rApdu.StatusWord, rApdu.Response, "Unknown Error !", "ChangePin");
            }
        }

        /// <summary>
        /// This function performs the password verification
        /// </summary>
        /// <param name="bPWDID">the ID of the password to verify</param>
        /// <param name="bPWD">The entered password</param>
        /// <returns>true if succsess</returns>
        public override CardResponse Login(byte bPWDID, byte[] bPWD)
        {
            if (!Connected)
            {
                throw SmartCardException.NotConnected("Login()");
            }

            // VERIFY (INS 0x20) carries the format 2 block. No application is selected here, so
            // the caller's current selection decides where bPWDID is checked; a null or badly
            // sized PIN throws SmartCardException from createFormat2PinBlock.
            APDU cApdu = new APDU(0x00, 0x20, 0x00, bPWDID, createFormat2PinBlock(bPWD), false);
            RAPDU rApdu = new RAPDU(pcscWrapper.Transmit(iCard, cApdu.COMMAND, dwProtocol));

            if (rApdu.is9000)
            {
                return new CardResponse(0x20, rApdu.StatusWord, rApdu.Response, "Login");
            }
            else
            {
                return new CardResponse(0x20, rApdu.StatusWord, rApdu.Response, "Unknown Error !", "Login");
            }
        }

        /// <summary>
        /// This function performs the password verification on the pin pad
        /// </summary>
        /// <param name="bPWDID">the ID of the password to verify</param>
        /// <param name="iMinLen">min password length</param>
        /// <param name="iMaxLen">max password length</param>
        /// <returns>CardResponse</returns>
        public override CardResponse LoginPinPad(byte bPWDID, int iMinLen, int iMaxLen)
        {

            if (!SupportsVerifyPinPad)
                return new CardResponse(0x2C, 0x6400, null, "PinPad not supported !", "LoginPinPad");
            CCID_PIN_VERIFY_STRUCTURE vpin;
            vpin = new CCID_PIN_VERIFY_STRUCTURE();
            vpin.bTimeOut = 0x1E;
            vpin.bTimeOut2 = 0x05; //30 seconds, 5 seconds
            vpin.bmFormatString = 0x89;
            vpin.bmPINBlockString = 0x47;
            vpin.bmPINLengthFormat = 0x04;
            vpin.wPINMaxExtraDigit = 0x0000;
            vpin.bEntryValidationCondition = 7;
            vpin.bNumberMessage = 0x00;
            vpin.wLangId = 0x0907;
            vpin.bMsgIndex = 0x00;
            vpin.bTeoPrologue = new byte[3];
            vpin.bTeoPrologue[0] = 0x00;
            vpin.bTeoPrologue[1] = 0x00;
            vpin.bTeoPrologue[2] = 0x00;
            vpin.ulDataLength = 0x04;
            byte[] myAPDU = new byte[4];
            myAPDU[0] = 0x00;
            myAPDU[1] = 0x20;
            myAPDU[2] = 0x00;
            myAPDU[3] = bPWDID;
            vpin.abData = new byte[1];
            vpin.abData[0] = 0x00;

            byte[] myByte = getBytes(vpin);
            myByte[6] = (byte)iMinLen;
            myByte[5] = (byte)iMaxLen;

            byte[] myInputBuffer = new byte[myByte.Length - 1];
            Array.Copy(myByte, 0, myInputBuffer, 0, myByte.Length - 1);
            Array.Copy(myAPDU, 0, myInputBuffer, myByte.Length - 1 - myAPDU.Length, myAPDU.Length);
            // The 23-byte block sent to the reader gets the maximum length at index 5, the minimum
            // at index 6 and the password ID in its last byte, index 22. Example: iMinLen 6,
            // iMaxLen 8 and ID 0x81 set those bytes to 08, 06 and 81.
            byte[] myByteNew = new byte[]{0x1E ,0x05 ,0x89 ,0x48 ,0x24 ,0x18 ,0x06 ,0x02 ,0x01 ,0x07 ,0x09 ,0x01 ,0x00 ,0x00 ,0x00 ,0x04 ,0x00 ,0x00 ,0x00 ,0x00 ,0x20 ,0x00 ,0x00};
            myByteNew[6] = (byte)iMinLen;
            myByteNew[5] = (byte)iMaxLen;
            myByteNew[22] = bPWDID;
            byte[] retVal = null;
            // Same direct or start, poll and finish pattern as ChangePinPinPad, using the verify
            // control codes instead of the modify ones.
            if (myFeatures.VerifyPinDirect)
                retVal = pcscWrapper.SCardControl(iCard, myFeatures.pVerifyPinDirect, myByteNew, (nuint)myByteNew.Length);
            else
            if (myFeatures.VerifyPin)
            {
                retVal = pcscWrapper.SCardControl(iCard, myFeatures.pVerifyPinStart, myByteNew, (nuint)myByteNew.Length);

                if (myFeatures.GetKeyPressed)
                {
                    bool done = false;
                    do
                    {
                        retVal = pcscWrapper.SCardControl(iCard, myFeatures.pGet_Key_Pressed, null, UIntPtr.Zero);
                        if (retVal == null)
                            break;
                        done = false;
                        switch (retVal[0])
                        {
                            case 0x0D:
                            case 0x0E:
                                done = true;
                                break;
                            // Cancel pressed
                            case 0x1b:
                            case 0x40:
                                {
                                    done = true;
                                    break;
                                }
                        }
                    } while (!done);
                }
                retVal = pcscWrapper.SCardControl(iCard, myFeatures.pVerifyPinFinish, null, UIntPtr.Zero);
            }
            // The answer is decoded as in resetPinPinPad: only a two-byte answer counts, read as a
            // big-endian status word, and anything else becomes a generic error with status word
            // 0.
            if ((retVal != null) && (retVal.Length == 2))
            {
                int SW = (retVal[0] << 8) + retVal[1];
                if (SW != 0x9000)
                {
                    return new CardResponse(0x20, (short)SW, retVal, "Unknown Error !", "Login");
                }
                return new CardResponse(0x20, (short)SW, retVal, "Login");
            }
            else
                return new CardResponse(0x20, 0x0000, null, "Unknown Error !", "Login");
        }

        private byte[] getBytes(CCID_PIN_VERIFY_STRUCTURE str)
        {
            // Marshal.SizeOf gives the unmanaged layout size; the structure is copied into
            // unmanaged memory and then into the managed array, so the bytes follow the
            // structure's declared layout, and the memory is freed before returning.
            int size = Marshal.SizeOf(str);
            byte[] arr = new byte[size];

            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(str, ptr, true);
            Marshal.Copy(ptr, arr, 0, size);
            Marshal.FreeHGlobal(ptr);
            return arr;
        }


        /// <summary>
        /// This routine creates a format 2 pin block 
        /// </summary>
        /// <param name="pin">The pin should be 4 to 8 digits in a byte array.</param>
        /// <returns>8 byte format 2 pin block ready to send to the card.</returns>
        private byte[] createFormat2PinBlock(byte[] pin)
        {
            try
            {
                byte[] buffer = new byte[16];
                // The length check throws inside the try, so the catch rethrows it as a new
                // SmartCardException with the same message, as it does for any other failure such
                // as a null pin.
                if ((pin.Length < 4) || (pin.Length > 8))
                {
                    throw new SmartCardException("CreateFormat2PinBlock", "Wrong Pin Length!");
                }
                byte fill = 0xf;
                /* Control Byte*/
                buffer[0] = 0x02;
                buffer[1] = (byte)pin.Length;
                for (int Loop = 0; Loop < pin.Length; Loop++)
                {
                    // Each pin byte is read as an ASCII character and parsed as one decimal digit,
                    // so '7' (0x37) becomes 7; a byte that is not a digit makes byte.Parse throw.
                    char[] InVal = Encoding.ASCII.GetChars(pin, Loop, 1);
                    if (InVal.Length == 1) buffer[Loop + 2] = byte.Parse(InVal[0].ToString());
                }
                /* Fill the remaining bytes with 0xF */
                for (int Loop = 0; Loop < (16 - pin.Length - 2); Loop++)
                {
                    // The 16 nibbles are control, length, digits and then F padding filled from
                    // the end: for a 4-digit PIN, 16 - 4 - 2 = 10 nibbles, indexes 15 down to 6,
                    // become F.
                    buffer[15 - Loop] = fill;
                }

                byte[] retVal = new byte[8];
                // Nibbles are packed in pairs, high then low: ASCII "1234" gives nibbles 2, 4, 1,
                // 2, 3, 4 and ten Fs, which become the bytes 24 12 34 FF FF FF FF FF.
                for (int i = 0; i < 8; i++)
                    retVal[i] = (byte)((buffer[(i * 2)] << 4) | buffer[(i * 2) + 1]);

                return retVal;
            }
            catch(Exception ex)
            {
                throw new SmartCardException("CreateFormat2PinBlock", ex.Message);
            }
        }
    }
}
