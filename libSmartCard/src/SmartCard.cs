using System;
using libPCSC;
using libSmartCard.Types;
using libSmartCard.Utility;

namespace libSmartCard
{
    /// <summary>
    /// A card in a reader: the PC/SC connection (context from CardFactory, card handle, protocol,
    /// reader features), transactions, the ATR and version, and the card commands that every card
    /// class answers in its own way.
    /// </summary>
    public abstract class SmartCard
    {
        public const string CARDTYPE_UNDEFINED = "Undefined";
        public const string CARDTYPE_UNKNOWN = "Unknown";

        protected pcscWrapper pcscWrapper;
        protected nuint iCard;
        protected nuint dwProtocol;
        protected PinPadFeatures myFeatures = new PinPadFeatures();
        protected string sReader;
        protected string myCardType = CARDTYPE_UNDEFINED;
        protected byte[] myCardVersionInfo;
        protected byte fillByte = 0x00;

        private byte[] myATR;
        private int transactionDepth;

        /// <summary>
        /// Connects to the card in Reader within the PC/SC context Context, through a wrapper of
        /// type wrapperType (pcscWrapper or a subclass of it).
        /// </summary>
        public SmartCard(nuint Context, string Reader, Type wrapperType)
        {
            sReader = Reader;
            try
            {
                pcscWrapper = (pcscWrapper)Activator.CreateInstance(wrapperType);
                iCard = pcscWrapper.Connect(Context, Reader, out dwProtocol);
                myATR = pcscWrapper.GetATR(iCard);
            }
            catch (pcscException e)
            {
                throw SmartCardException.Constructor(Reader, e.Message);
            }
            myFeatures.Read(pcscWrapper, iCard);
        }

        /// <summary>
        /// PC/SC part 10 features of the reader (CM_IOCTL_GET_FEATURE_REQUEST): which PIN pad
        /// functions it has and their control codes.
        /// </summary>
        protected class PinPadFeatures
        {
            public nuint pVerifyPinStart, pVerifyPinFinish, pModifyPinStart, pModifyPinFinish, pGet_Key_Pressed, pVerifyPinDirect, pModifyPinDirect;

            public bool VerifyPin => pVerifyPinStart != 0 && pVerifyPinFinish != 0;
            public bool ModifyPin => pModifyPinStart != 0 && pModifyPinFinish != 0;
            public bool GetKeyPressed => pGet_Key_Pressed != 0;
            public bool VerifyPinDirect => pVerifyPinDirect != 0;
            public bool ModifyPinDirect => pModifyPinDirect != 0;

            /// <summary>
            /// The answer is a list of tag(1) 04 code(4, big-endian); tags 01..07 are the PIN functions.
            /// </summary>
            internal void Read(pcscWrapper w, nuint hCard)
            {
                byte[] f = w.SCardControl(hCard, pcscWrapper.CM_IOCTL_GET_FEATURE_REQUEST, null, UIntPtr.Zero);
                for (int i = 0; f != null && i + 6 <= f.Length; i += 6)
                {
                    nuint code = (nuint)(uint)SBConvert.BytesToInt(new[] { f[i + 2], f[i + 3], f[i + 4], f[i + 5] });
                    switch (f[i])
                    {
                        case 0x01: pVerifyPinStart = code; break;
                        case 0x02: pVerifyPinFinish = code; break;
                        case 0x03: pModifyPinStart = code; break;
                        case 0x04: pModifyPinFinish = code; break;
                        case 0x05: pGet_Key_Pressed = code; break;
                        case 0x06: pVerifyPinDirect = code; break;
                        case 0x07: pModifyPinDirect = code; break;
                    }
                }
            }
        }

        #region connection, transactions and raw I/O

        public bool Connected => iCard != 0;

        public string Reader => sReader;

        public bool SupportsVerifyPinPad => myFeatures.VerifyPinDirect || myFeatures.VerifyPin;

        public bool SupportsModifyPinPad => myFeatures.ModifyPinDirect || myFeatures.ModifyPin;

        /// <summary>
        /// Locks the card for this program. Calls nest: only the outermost pair talks to PC/SC.
        /// </summary>
        public void BeginTransaction()
        {
            if (!Connected)
                throw SmartCardException.NotConnected("BeginTransaction()");
            if (transactionDepth == 0)
                pcsc("BeginTransaction()", () => pcscWrapper.BeginTransaction(iCard));
            transactionDepth++;
        }

        public void EndTransaction()
        {
            if (transactionDepth == 0)
                return;
            if (--transactionDepth == 0)
                pcsc("EndTransaction()", () => pcscWrapper.EndTransaction(iCard));
        }

        /// <summary>
        /// Sends a raw APDU and returns data || SW1 SW2.
        /// </summary>
        public byte[] Transmit(byte[] bCommand)
        {
            if (!Connected)
                throw SmartCardException.NotConnected("Transmit()");
            byte[] r = null;
            pcsc("Transmit()", () => r = pcscWrapper.Transmit(iCard, bCommand, dwProtocol));
            return r;
        }

        /// <summary>
        /// Resets the card and connects again, e.g. after an error left it in an unknown state;
        /// a transaction does not survive the reset.
        /// </summary>
        public void Reconnect()
        {
            if (!Connected)
                throw SmartCardException.NotConnected("Reconnect()");
            pcsc("Reconnect()", () => dwProtocol = pcscWrapper.Reconnect(iCard, true));
            transactionDepth = 0;
        }

        /// <summary>
        /// Sends an APDU and turns the answer into a CardResponse: success on 9000, else the status
        /// word with error text (sFunction names the command in both).
        /// </summary>
        protected CardResponse Send(APDU C, string sFunction)
        {
            if (!Connected)
                throw SmartCardException.NotConnected(sFunction + "()");
            RAPDU R = new RAPDU(Transmit(C.COMMAND));
            byte ins = C.COMMAND[1];
            if (R.is9000)
                return new CardResponse(C, ins, R.StatusWord, R.Response, sFunction);
            return new CardResponse(C, ins, R.StatusWord, R.Response, "Unknown Error !", sFunction);
        }

        private static void pcsc(string sDestination, Action a)
        {
            try
            {
                a();
            }
            catch (pcscException e)
            {
                throw SmartCardException.PCSCError(sDestination, e.Message);
            }
        }

        #endregion

        #region ATR, version and identity

        public byte[] getATR() => myATR;

        /// <summary>
        /// QUANEVIO generation from the historical bytes of the ATR: "QUANEVIO", then the major and
        /// minor version (and, optionally, two chip bytes). 0 when the ATR is no QUANEVIO ATR.
        /// </summary>
        public static int getMajorVersion(byte[] bATR) => atrVersion(bATR, "QUANEVIO").MajorVersion;

        /// <summary>
        /// Generation of a health professional card (HBA/SMC-B): historical bytes "HBA", then the
        /// major and minor version of its operating system. 0 for any other card.
        /// </summary>
        public static int isHBACard(byte[] bATR) => atrVersion(bATR, "HBA").MajorVersion;

        /// <summary>
        /// Historical bytes of an ATR (ISO 7816-3): the last K bytes after T0 and the interface
        /// bytes announced by T0 and each TDi.
        /// </summary>
        internal static byte[] getHistoricalBytes(byte[] bATR)
        {
            if (bATR == null || bATR.Length < 2)
                return new byte[0];
            int pos = 2;
            for (byte y = bATR[1]; ; y = bATR[pos++])
            {
                pos += ((y >> 4) & 1) + ((y >> 5) & 1) + ((y >> 6) & 1);
                if ((y & 0x80) == 0 || pos >= bATR.Length)
                    break;
            }
            int k = Math.Max(0, Math.Min(bATR[1] & 0x0F, bATR.Length - pos));
            byte[] h = new byte[k];
            Array.Copy(bATR, pos, h, 0, k);
            return h;
        }

        private static CardVersion atrVersion(byte[] bATR, string sFamily)
        {
            CardVersion v = new CardVersion();
            byte[] h = getHistoricalBytes(bATR);
            if (h.Length >= sFamily.Length + 2 && HelperClass.HexValuesToString(h).StartsWith(sFamily))
            {
                v.MajorVersion = h[sFamily.Length];
                v.MinoVersion = h[sFamily.Length + 1];
            }
            return v;
        }

        /// <summary>
        /// Version of the card's operating system: from the ATR, or else from the version info of
        /// the card (80 AA 06: major, minor and file system version at bytes 8..10).
        /// </summary>
        private CardVersion getCardVersion()
        {
            CardVersion v = atrVersion(myATR, isHBACard(myATR) != 0 ? "HBA" : "QUANEVIO");
            if (v.MajorVersion != 0)
                return v;
            if (myCardVersionInfo == null)
                myCardVersionInfo = getVersionCardInfo(sReader, pcscWrapper.GetType());
            if (myCardVersionInfo != null && myCardVersionInfo.Length > 10)
            {
                v.MajorVersion = myCardVersionInfo[8];
                v.MinoVersion = myCardVersionInfo[9];
                v.FilesystemVersion = myCardVersionInfo[10];
            }
            return v;
        }

        public int getMajorVersion() => getCardVersion().MajorVersion;

        public int getMinorVersion() => getCardVersion().MinoVersion;

        /// <summary>
        /// Version info of the card in sReader (80 AA 06 00), read over a connection of its own, so
        /// that CardFactory can classify a card before it creates the card object. Null when the
        /// card does not answer it.
        /// </summary>
        public static byte[] getVersionCardInfo(string sReader, Type wrapperType)
        {
            pcscWrapper w = (pcscWrapper)Activator.CreateInstance(wrapperType);
            try
            {
                nuint ctx = w.EstablishContext();
                try
                {
                    nuint card = w.Connect(ctx, sReader, out nuint protocol);
                    try
                    {
                        RAPDU R = new RAPDU(w.Transmit(card, new APDU(0x80, 0xAA, (byte)CardInfo.VersionInfo, 0x00, null, true).COMMAND, protocol));
                        return R.is9000 ? R.Response : null;
                    }
                    finally
                    {
                        w.Disconnect(card, false);
                    }
                }
                finally
                {
                    w.ReleaseContext(ctx);
                }
            }
            catch (pcscException)
            {
                return null;
            }
        }

        public virtual string getChipType() => CardFactory.getChipType(getATR());

        public virtual bool QUANEVIO => false;

        public virtual bool IsQUANEVIO4Card => false;

        public virtual bool IsSignatureCard2 => false;

        public virtual bool IsSignatureCard3 => getCardType() == AppIDs.SignatureCard3;

        public virtual bool IsZCard40 => false;

        public virtual bool isHBA() => false;

        public virtual string getCardType() => getCardType(0x2F00);

        public virtual string getCardType(short bFileID) => myCardType = CARDTYPE_UNKNOWN;

        public abstract string getCardNumber();

        public abstract string getCardNumber(byte[] bFileID);

        protected virtual CardResponse getCardInfo(CardInfo InfoByte) => throw SmartCardException.NotImplemented("getCardInfo()");

        public Applications[] ListApplications() => ListApplications(0x2F00);

        public abstract Applications[] ListApplications(short bEFDIR);

        public abstract string[] ListDirectories();

        public abstract string[] ListFiles();

        #endregion

        #region selection

        public abstract CardResponse SelectMF();

        public abstract CardResponse SelectFilebyID(byte[] bFID, eFileInfo info = eFileInfo.fiNone);

        public CardResponse SelectFilebyID(string sFID, eFileInfo info = eFileInfo.fiNone) => SelectFilebyID(SBConvert.HexStringToByte(sFID), info);

        public CardResponse SelectFilebyID(short sFID, eFileInfo info = eFileInfo.fiNone) => SelectFilebyID(new[] { HelperClass.HiByte(sFID), HelperClass.LoByte(sFID) }, info);

        public abstract CardResponse SelectApplicationbyAppID(byte[] bAID);

        public CardResponse SelectApplicationbyAppID(string sAID) => SelectApplicationbyAppID(SBConvert.HexStringToByte(sAID));

        public abstract CardResponse SelectApplicationbyFileID(byte[] bFID, eFileInfo info = eFileInfo.fiNone);

        public CardResponse SelectApplicationbyFileID(string sFID, eFileInfo info = eFileInfo.fiNone) => SelectApplicationbyFileID(SBConvert.HexStringToByte(sFID), info);

        public abstract CardResponse SelectFilePath(byte[] bPath, eFileInfo info);

        public bool FileExists(string sFID) => SelectFilebyID(sFID).Success;

        #endregion

        #region transparent and record files

        public virtual CardResponse readBinaryFile() => readBinaryFile(0xFFFF);

        public abstract CardResponse readBinaryFile(int iLength);

        public virtual CardResponse writeBinaryFile(byte[] bData) => updateBinaryFile(bData, 0);

        public CardResponse writeBinaryFile(byte[] bData, int iOffset) => updateBinaryFile(bData, iOffset);

        public abstract CardResponse updateBinaryFile(byte[] bData, int iOffset);

        public abstract CardResponse writeBinaryFileResize(byte[] bData, byte[] bFID);

        public abstract CardResponse emptyFile(byte[] bFID);

        public CardResponse emptyFile(string sFID) => emptyFile(SBConvert.HexStringToByte(sFID));

        public CardResponse readRecord(int iRecord) => readRecord(iRecord, false);

        /// <summary>
        /// READ RECORD; with bThrow a failure raises SmartCardException.UnExpectedSW instead of
        /// coming back as a failed CardResponse.
        /// </summary>
        public abstract CardResponse readRecord(int iRecord, bool bThrow);

        /// <summary>
        /// Record number written in decimal, as the container and key descriptions hold it (RNR).
        /// </summary>
        public CardResponse readRecord(string sRecord) => readRecord(Convert.ToInt32(sRecord));

        public abstract CardResponse updateRecord(int iRecord, byte[] bData);

        public CardResponse updateRecordIntNr(string RNR, byte[] bData) => updateRecord(Convert.ToInt32(RNR), bData);

        public abstract CardResponse appendRecord(byte[] bData);

        public virtual CardResponse searchRecord(byte[] bData) => searchRecord(bData, 0x01, 0x04);

        public abstract CardResponse searchRecord(byte[] bData, byte P1, byte P2);

        public virtual CardResponse eraseRecord(int iRecord) => throw SmartCardException.NotImplemented("eraseRecord()");

        #endregion

        #region file management

        public CardResponse createFile(FCP fileFCP) => createFile(fileFCP, null, null);

        public abstract CardResponse createFile(FCP fileFCP, byte[] bFCI, byte[] bFMD);

        public abstract CardResponse deleteFile();

        public abstract CardResponse deleteFile(byte[] bFID);

        public CardResponse deleteFile(string sFID) => deleteFile(SBConvert.HexStringToByte(sFID));

        public CardResponse deleteFile(short sFID) => deleteFile(new[] { HelperClass.HiByte(sFID), HelperClass.LoByte(sFID) });

        public abstract CardResponse activateFile();

        public abstract CardResponse deActivateFile();

        public virtual FCP getFCPFromData(byte[] bData) => throw SmartCardException.NotImplemented("getFCPFromData()");

        public virtual FCP createBinaryFCP(short FileSize, ushort FileID, byte ShortEF, LifeCycleStatus LifeCycle, InternalFileType FileType,
                                            bool KeyData, bool PasswordData, ACL AcccessRules) => throw SmartCardException.NotImplemented("createBinaryFCP()");

        public virtual FCP createRecordFCP(short FileSize, ushort FileID, short RecordLength, byte RecordCount, byte ShortEF, FileDescriptor Descriptor,
                                            LifeCycleStatus LifeCycle, InternalFileType FileType, bool KeyData, bool PasswordData, ACL AcccessRules) => throw SmartCardException.NotImplemented("createRecordFCP()");

        public virtual FCP createDirectoryFCP(byte[] DirectoryName, ushort FileID, LifeCycleStatus LifeCycle, ACL AcccessRules) => throw SmartCardException.NotImplemented("createDirectoryFCP()");

        #endregion

        #region PINs

        public virtual PinStatus getPinStatus(byte bPWDID) => throw SmartCardException.NotImplemented("getPinStatus()");

        public abstract CardResponse Login(byte bPWDID, byte[] bPWD);

        public virtual CardResponse LoginPinPad(byte bPWDID, int iMinLen, int iMaxLen) => throw SmartCardException.NotImplemented("LoginPinPad()");

        public abstract CardResponse ChangePin(byte bPWDID, byte[] bPWDOld, byte[] bPWDNew);

        public virtual CardResponse ChangePinPinPad(byte bPWDID, int iMinLen, int iMaxLen) => throw SmartCardException.NotImplemented("ChangePinPinPad()");

        public abstract CardResponse resetPin(byte bPWDID, byte[] bPWDOld, byte[] bPWDNew);

        public virtual CardResponse resetPinPinPad(byte bPWDID, int iMinLen, int iMaxLen) => throw SmartCardException.NotImplemented("resetPinPinPad()");

        public virtual CardResponse initPinPinPad(byte bPWDID, byte[] bNullPin, int iMinLen, int iMaxLen) => throw SmartCardException.NotImplemented("initPinPinPad()");

        public virtual byte GetGlobalPin() => 0x00;

        #endregion

        #region keys and cryptography

        public abstract CardResponse getRandom(int iCount);

        public abstract CardResponse ExternalAuthenticate(byte bKeyID, byte[] bData);

        public abstract CardResponse AuthenticateCR(byte bKeyID, byte[] bKey);

        public abstract CardResponse MSESet(byte AlgoID, byte KeyID, byte KeyTag, byte P1, byte P2, bool bWithAlgoID);

        public abstract CardResponse SKCrypt(byte AlgoID, byte KeyID, byte[] bData, bool bWithAlgoID);

        public virtual CardResponse DoDES3(bool Encryption, byte AlgoID, byte KeyID, byte[] bData) => throw SmartCardException.NotImplemented("DoDES3()");

        public abstract CardResponse SignData(byte[] bData, bool bAsDecrypt);

        public virtual CardResponse GAKP(APDU aGAKP) => throw SmartCardException.NotImplemented("GAKP()");

        public virtual CardResponse activateKey(byte AlgoID, byte KeyID) => throw SmartCardException.NotImplemented("activateKey()");

        public virtual CardResponse ImportKeyData(byte KeyID, byte[] OID, byte[] PrimeModulus, byte[] FirstCoefficient, byte[] SecondCoefficient,
                                                   byte[] BasePointG, byte[] OrderN, byte[] PrivateKey, byte[] CofactorH, string RNR) => throw SmartCardException.NotImplemented("ImportKeyData()");

        public virtual CardResponse ImportPublicKeyData(byte[] OID, byte[] PrimeModulus, byte[] FirstCoefficient, byte[] SecondCoefficient,
                                                         byte[] BasePointG, byte[] OrderN, byte[] PublicKey, byte[] CofactorH, string RNR) => throw SmartCardException.NotImplemented("ImportPublicKeyData()");

        public CardResponse ImportKeyData(byte KeyID, byte[] OID, byte[] PrivateKey, ECParams Curve, string RNR) =>
            ImportKeyData(KeyID, OID, Curve.PrimeModulus, Curve.FirstCoefficient, Curve.SecondCoefficient, Curve.BasePointG, Curve.OrderN, PrivateKey, Curve.CofactorH, RNR);

        public CardResponse ImportPublicKeyData(byte[] OID, byte[] PublicKey, ECParams Curve, string RNR) =>
            ImportPublicKeyData(OID, Curve.PrimeModulus, Curve.FirstCoefficient, Curve.SecondCoefficient, Curve.BasePointG, Curve.OrderN, PublicKey, Curve.CofactorH, RNR);

        protected virtual KeyDRecord getKeyStatus(byte bKeyID, short bKeyDFile) => throw SmartCardException.NotImplemented("getKeyStatus()");

        /// <summary>
        /// The KeyD record of a key of the card (MF level), read within one transaction.
        /// </summary>
        public KeyDRecord getGlobalKeyStatus(byte bKeyID, short bKeyDFile)
        {
            BeginTransaction();
            try
            {
                return getKeyStatus(bKeyID, bKeyDFile);
            }
            finally
            {
                EndTransaction();
            }
        }

        #endregion
    }
}
