/*
 * Drives a QUANEVIO 4 card over PC/SC. Most command methods check Connected, build an APDU, send
 * it through pcscWrapper.Transmit with the card handle iCard and protocol dwProtocol, and wrap the
 * reply in a CardResponse that carries an error text when the status word is not one they accept.
 * Static checks recognise the card from the ATR major version or from three bytes of its card
 * info. Card type detection lists the applications under file 0x2F00 and caches the result in
 * myCardType, which IsZCard40 later reads. Chip detection falls back to version info that is
 * fetched once and kept in myCardVersionInfo.
 */
using System;
using libSmartCard.Utility;
using libSmartCard.Types;
using libPCSC;



namespace libSmartCard.SmartCards
{
    /// <summary>
    /// Card class for QUANEVIO 4. It inherits the QUANEVIO 3 behaviour and overrides card type detection,
    /// key activation, key import, record search and erase, and signing.
    /// </summary>
    public class SmartCard_QUANEVIO4 : SmartCard_QUANEVIO3
    {
        #region Constructors

        /// <summary>
        /// Passes the PC/SC context, reader name and wrapper type unchanged to the QUANEVIO 3
        /// constructor.
        /// </summary>
        public SmartCard_QUANEVIO4(nuint Context, string Reader, Type wrapperType)
            : base(Context, Reader, wrapperType)
        {
        }

        #endregion

        /// <summary>
        /// Recognises a QUANEVIO 4 card from the major version that getMajorVersion reads from the ATR.
        /// Every other major version returns false.
        /// </summary>
        public static bool isValidCard(byte[] bATR)
        {
            if (getMajorVersion(bATR) == 4)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Accepts card info only when it has at least 11 bytes and bytes 8, 9 and 10 are 0x03,
        /// 0x04 and 0x01. A 10-byte array is rejected by the length test before any of those
        /// indexes is read.
        /// </summary>
        public static bool isValidCardInfo(byte[] bCardInfo)
        {
            if (bCardInfo.Length < 11)
            {
                return false;
            }
            if (bCardInfo[8] == 0x03 && bCardInfo[9] == 0x04 && bCardInfo[10] == 0x01)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Sends the caller's prebuilt APDU as it is and reports the reply under 0x44; only status
        /// 9000 is returned without the error text.
        /// </summary>
        public override CardResponse GAKP(APDU aGAKP)
        {
            RAPDU rGAKP = new RAPDU(pcscWrapper.Transmit(iCard, aGAKP.COMMAND, dwProtocol));

            if (rGAKP.is9000)
                return new CardResponse(0x44, rGAKP.StatusWord, rGAKP.Response, "GAKP");
            else
                return new CardResponse(0x44, rGAKP.StatusWord, rGAKP.Response, "Error during GAKP", "GAKP");
        }

        /// <summary>
        /// Selects the master file, then the application CSP.AIDCSP11, then the file TSECCFG, and
        /// reads it. The flag is on when byte 6 of the content is 0x02, but it counts only if
        /// CSPUniCard.checkXOR accepts the whole content. Any failed select, failed read or failed
        /// check gives false.
        /// </summary>
        public bool GAKPEnabled()
        {
            if (SelectMF().Success == true)
            {
                if (SelectApplicationbyAppID(CSP.AIDCSP11).Success == true)
                {
                    if (SelectFilebyID(CSPUniCard.TSECCFG).Success == true)
                    {

                        CardResponse rCR_ReadBinaryTSECCFG = readBinaryFile();
                        if (rCR_ReadBinaryTSECCFG.Success)
                        {
                            byte[] bRecord = rCR_ReadBinaryTSECCFG.Response;

                            Boolean bGAKPEnabled = bRecord[6] == 0x02;

                            if (!CSPUniCard.checkXOR(bRecord))
                            {
                                return false;
                            }

                            return bGAKPEnabled;
                        }

                    }
                }
            }

            return false;
        }

        #region public properties
        override public bool QUANEVIO
        {
            get
            {
                return true;
            }
        }

        override public bool IsSignatureCard2
        {
            get
            {
                // The test is for version 3.4, even though this class stands for QUANEVIO 4 cards.
                return (getMajorVersion() == 3 && getMinorVersion() == 4);
            }
        }

        /// <summary>
        /// Compares only the cached myCardType, so it stays false until getCardType or other code
        /// has stored "QUANEVIO Z-Card 4.0".
        /// </summary>
        override public bool IsZCard40
        {
            get
            {
                return (myCardType == "QUANEVIO Z-Card 4.0");
            }
        }
        #endregion

        #region public methodes

        /// <summary>
        /// Detects the type from the applications listed under file ID 0x2F00, the EF.DIR
        /// identifier of ISO 7816-4.
        /// </summary>
        public override string getCardType()
        {
            return getCardType((short)0x2F00);
        }

        /// <summary>
        /// Tries the ATR first. Only when CardFactory finds no chip type there does it use version
        /// info: it fetches that info once through getVersionCardInfo, keeps it in
        /// myCardVersionInfo, and looks the chip up by the first two bytes. If the fetch returns
        /// null, the empty string is returned.
        /// </summary>
        override public string getChipType()
        {
            string ChipType = CardFactory.getChipType(getATR());
            if (ChipType == "")
            {
                if (myCardVersionInfo == null)
                {
                    myCardVersionInfo = getVersionCardInfo(sReader, pcscWrapper.GetType());
                }
                if (myCardVersionInfo != null)
                {
                    ChipType = CardFactory.getChipType(myCardVersionInfo[0], myCardVersionInfo[1]);
                }
            }
            return ChipType;
        }

        /// <summary>
        /// Returns a cached type unless it is empty or CARDTYPE_UNDEFINED. Otherwise the listed
        /// application names decide. Both "TCKEY V1.1" and "EXTKEY V1.2" give "QUANEVIO 4 IDLM".
        /// Neither of them, which includes an empty list, gives "QUANEVIO Z-Card 4.0". Exactly one
        /// of them, or a null list, leaves myCardType as it was, and a value still equal to
        /// CARDTYPE_UNDEFINED then becomes CARDTYPE_UNKNOWN.
        /// </summary>
        override public string getCardType(Int16 bFileID)
        {
            if ((myCardType != "") && (myCardType != SmartCard.CARDTYPE_UNDEFINED))
            {
                return myCardType;
            }

            Applications[] aAID = ListApplications(bFileID);

            Boolean isTCKEY = false;
            Boolean isEXTKEY = false;

            if (aAID != null)
            {
                for (int i = 0; i < aAID.Length; i++)
                {
                    if (aAID[i].Name == "TCKEY V1.1")
                    {
                        isTCKEY = true;
                    }

                    if (aAID[i].Name == "EXTKEY V1.2")
                    {
                        isEXTKEY = true;
                    }
                }

                if (isTCKEY && isEXTKEY)
                {
                    myCardType = "QUANEVIO 4 IDLM";
                }
                else if (!isTCKEY && !isEXTKEY)
                {
                    myCardType = "QUANEVIO Z-Card 4.0";
                }
            }

            if (myCardType == SmartCard.CARDTYPE_UNDEFINED)
            {
                myCardType = CARDTYPE_UNKNOWN;
            }

            return myCardType;
        }

        /// <summary>
        /// Sends 00 44 21 00 with a data field that puts AlgoID in the tag position, then length 3,
        /// then the nested object 84 01 KeyID. For AlgoID 0xB6 and KeyID 0x02 the data is B6 03 84
        /// 01 02. A PC/SC failure is rethrown as SmartCardException, and any status other than 9000
        /// comes back with the error text.
        /// </summary>
        override public CardResponse activateKey(byte AlgoID, byte KeyID)
        {
            if (!Connected)
                throw SmartCardException.NotConnected("activateKey()");

            try
            {
                Byte[] bAPDU = new Byte[] { AlgoID, 0x03, 0x84, 0x01, KeyID };
                APDU aActivateKey = new APDU(0x00, 0x44, 0x21, 0x00, bAPDU);

                RAPDU rActivateKey = new RAPDU(pcscWrapper.Transmit(iCard, aActivateKey.COMMAND, dwProtocol));
                if (rActivateKey.is9000)
                    return new CardResponse(0x44, rActivateKey.StatusWord, rActivateKey.Response, "activateKey");
                else
                    return new CardResponse(0x44, rActivateKey.StatusWord, rActivateKey.Response, "Unknown Error !", "activateKey");
            }
            catch (pcscException ex)
            {
                throw new SmartCardException("getRandom()", ex.Message, true);
            }
        }

        /// <summary>
        /// Sends ERASE RECORD (INS 0x0C) with the record number in P1 and P2 fixed at 0x04. The
        /// byte cast keeps only the low eight bits, so record 260 is sent as 4.
        /// </summary>
        public override CardResponse eraseRecord(int iRecord)
        {
            if (!Connected)
                throw SmartCardException.NotConnected("eraseRecord()");

            APDU aEraseRecord = new APDU(0x00, 0x0C, (byte)iRecord, 0x04);
            RAPDU rEraseRecord = new RAPDU(pcscWrapper.Transmit(iCard, aEraseRecord.COMMAND, dwProtocol));

            if (rEraseRecord.is9000)
                return new CardResponse(0xA2, rEraseRecord.StatusWord, rEraseRecord.Response, "eraseRecord");
            else
                return new CardResponse(0xA2, rEraseRecord.StatusWord, rEraseRecord.Response, "Unknown Error !", "eraseRecord");
        }


        /// <summary>
        /// Sends SEARCH RECORD (INS 0xA2) with the caller's P1, P2 and data. Besides 9000, the ISO
        /// 7816-4 status words 0x6282 (end of record reached) and 0x6A83 (record not found) go
        /// through the same constructor without the error text.
        /// </summary>
        public override CardResponse searchRecord(byte[] bData, byte P1, byte P2)
        {
            if (!Connected)
                throw SmartCardException.NotConnected("searchRecord()");

            APDU aSearchRecord = new APDU(0x00, 0xA2, P1, P2, bData, true);
            RAPDU rSearchRecord = new RAPDU(pcscWrapper.Transmit(iCard, aSearchRecord.COMMAND, dwProtocol));

            if (rSearchRecord.is9000 || rSearchRecord.StatusWord == 0x6282 || rSearchRecord.StatusWord == 0x6A83)
                return new CardResponse(0xA2, rSearchRecord.StatusWord, rSearchRecord.Response, "searchRecord");
            else
                return new CardResponse(0xA2, rSearchRecord.StatusWord, rSearchRecord.Response, "Unknown Error !", "searchRecord");
        }

        /// <summary>
        /// Encodes the parameters as TLV objects with tags 0x06 and 0x81 to 0x87 and stores a key
        /// template. With an empty RNR the template goes to writeBinaryFile; otherwise RNR and the
        /// template go to updateRecordIntNr. Any exception, including one from those calls, is
        /// rethrown as SmartCardException with its message.
        /// </summary>
        override public CardResponse ImportPublicKeyData(Byte[] OID, Byte[] PrimeModulus, Byte[] FirstCoefficient, Byte[] SecondCoefficient,
                                                                    Byte[] BasePointG, Byte[] OrderN, Byte[] PublicKey, Byte[] CofactorH, String RNR)
        {
            if (!Connected)
            {
                throw SmartCardException.NotConnected("ImportPublicKeyData QUANEVIO4()");
            }

            try
            {
                Byte[] OIDTLV = TLVObject.generateTLVObject((byte)0x06, OID);
                Byte[] PrimeModulusTLV = TLVObject.generateTLVObject((byte)0x81, PrimeModulus);
                Byte[] FirstCoefficientTLV = TLVObject.generateTLVObject((byte)0x82, FirstCoefficient);
                Byte[] SecondCoefficientTLV = TLVObject.generateTLVObject((byte)0x83, SecondCoefficient);
                Byte[] BasePointGTLV = TLVObject.generateTLVObject((byte)0x84, BasePointG);
                Byte[] OrderNTLV = TLVObject.generateTLVObject((byte)0x85, OrderN);
                Byte[] PublicKeyTLV = TLVObject.generateTLVObject((byte)0x86, PublicKey);
                Byte[] CofactorHTLV = TLVObject.generateTLVObject((byte)0x87, CofactorH);

                // The template is tag 0x7F49 around the OID TLV followed by the tag 0x86 TLV, in
                // that order.
                Byte[] KeyTemplate = TLVObject.generateTLVObject((short)0x7F49, SBConvert.Combine((new Byte[][] { OIDTLV, PublicKeyTLV })));


                if (RNR == "")
                {
                    return writeBinaryFile(KeyTemplate);
                }
                else
                {
                    return updateRecordIntNr(RNR, KeyTemplate);
                }
            }
            catch (Exception ex)
            {
                throw new SmartCardException("ImportPublicKeyData()", ex.Message, true);
            }
        }

        /// <summary>
        /// An empty RNR throws NotSupportedException before the try block, so that exception
        /// reaches the caller unwrapped. Otherwise the private key is sent as a single tag 0x86 TLV
        /// through updateRecordIntNr, and any failure there becomes a SmartCardException.
        /// </summary>
        override public CardResponse ImportKeyData(Byte KeyID, Byte[] OID, Byte[] PrimeModulus, Byte[] FirstCoefficient, Byte[] SecondCoefficient,
                                                    Byte[] BasePointG, Byte[] OrderN, Byte[] PrivateKey, Byte[] CofactorH, String RNR)
        {
            if (!Connected)
            {
                throw SmartCardException.NotConnected("ImportKeyData()");
            }

            if (RNR == "")
            {
                throw new NotSupportedException();
            }

            try
            {
                Byte[] PrivateKeyTLV = TLVObject.generateTLVObject((byte)0x86, PrivateKey);
                return updateRecordIntNr(RNR, PrivateKeyTLV);
            }
            catch (Exception ex)
            {
                throw new SmartCardException("ImportKeydata()", ex.Message, true);
            }
        }

        #endregion

        #region overridden members

        override public bool IsQUANEVIO4Card
        {
            get
            {
                return true;
            }
        }

        override public byte GetGlobalPin()
        {
            return 0x00;
        }

        /// <summary>
        /// Uses PERFORM SECURITY OPERATION (INS 0x2A). With bAsDecrypt set it uses P1 0x80, P2
        /// 0x86, the decipher form; otherwise it uses P1 0x9E, P2 0x9A, the compute digital
        /// signature form. Data of 256 bytes or more goes through the APDU constructor with the
        /// extra true argument, so a 255-byte input takes the six-argument path and a 256-byte
        /// input the seven-argument one. The request APDU is kept in the CardResponse.
        /// </summary>
        override public CardResponse SignData(Byte[] bData, bool bAsDecrypt)
        {
            if (!Connected)
                throw SmartCardException.NotConnected("SKCrypt()");

            APDU aSignature;
            if (bData.Length >= 256)
            {
                if (bAsDecrypt)
                {
                    aSignature = new APDU(0x00, 0x2A, 0x80, 0x86, bData, true, true);
                }
                else
                {
                    aSignature = new APDU(0x00, 0x2A, 0x9E, 0x9A, bData, true, true);
                }
            }
            else
            {
                if (bAsDecrypt)
                {
                    aSignature = new APDU(0x00, 0x2A, 0x80, 0x86, bData, true);
                }
                else
                {
                    aSignature = new APDU(0x00, 0x2A, 0x9E, 0x9A, bData, true);
                }
            }

            RAPDU rSignature = new RAPDU(pcscWrapper.Transmit(iCard, aSignature.COMMAND, dwProtocol));

            if (rSignature.is9000)
                return new CardResponse(aSignature, 0x2A, rSignature.StatusWord, rSignature.Response, "SignData");
            else
                return new CardResponse(aSignature, 0x2A, rSignature.StatusWord, rSignature.Response, "SignData failed !", "SignData");
        }
        #endregion
    }
}
