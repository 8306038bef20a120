/*
 * Wraps the results of smart card commands and turns status words into PIN, PUK and key states.
 * CardResponse holds the instruction byte, the 16-bit status word, the response bytes, optionally
 * the sent APDU, an error text and a function name. Its success flag is fixed by which constructor
 * was used: overloads without an error text mark success, and those with one mark failure. Each
 * PinStatus subclass decodes a status word, or for the PUK an error counter, once in its
 * constructor into found, null-PIN, locked and retry-count fields. CardVersion and KeyStatus are
 * simple holders for version bytes and a key retry counter.
 */
using System;
using libPCSC;

namespace libSmartCard
{
    public class CardResponse
    {
        /// <summary>
        /// Builds a new instance on every access rather than sharing one. The five-argument call
        /// can only bind to the error overload, so the result has Success false, an empty Info, a
        /// null Response and no APDU.
        /// </summary>
        public static CardResponse Empty
        {
            get
            {
                return new CardResponse(0, 0, null, "", "");
            }
        }

        private byte ins;
        private String ErrorDescription = "";
        private bool Succeeded;
        private short StatusWord;
        private byte[] ResponseData;
        private APDU APDUData;
        private String FunctionName = "";
        /// <summary>
        /// Success overload: Succeeded is set true and ErrorDescription keeps its empty default.
        /// APDUData stays null, so APDUHexString returns an empty string.
        /// </summary>
        public CardResponse(byte instruction, short sw, byte[] bData,String Function)
        {
            ins = instruction;
            StatusWord = sw;
            ResponseData = bData;

            Succeeded = true;
            FunctionName = Function;
        }

        /// <summary>
        /// The same with the status word written as a number such as 0x9000.
        /// </summary>
        public CardResponse(byte instruction, int sw, byte[] bData, String Function)
            : this(instruction, unchecked((short)sw), bData, Function)
        {
        }

        /// <summary>
        /// Failure overload: the same fields as the success form, but Succeeded is false and Error
        /// becomes Info.
        /// </summary>
        public CardResponse(byte instruction, short sw, byte[] bData, String Error, String Function)
        {
            ins = instruction;
            StatusWord = sw;
            ResponseData = bData;
            Succeeded = false;
            ErrorDescription = Error;
            FunctionName = Function;
        }

        /// <summary>
        /// Success overload that also keeps the command APDU, so APDUHexString can show the bytes
        /// that were sent.
        /// </summary>
        public CardResponse(APDU a, byte instruction, short sw, byte[] bData, String Function)
        {
            APDUData = a;
            ins = instruction;
            StatusWord = sw;
            ResponseData = bData;
            Succeeded = true;
            FunctionName = Function;
        }

        /// <summary>
        /// Failure overload with the APDU; Succeeded is false and Error is returned by Info.
        /// </summary>
        public CardResponse(APDU a, byte instruction, short sw, byte[] bData, String Error, String Function)
        {
            APDUData = a;
            ins = instruction;
            StatusWord = sw;
            ResponseData = bData;
            Succeeded = false;
            ErrorDescription = Error;
            FunctionName = Function;
        }

        public byte Instruction
        {
            get { return ins; }
        }
        public short SW
        {
            get { return StatusWord; }
        }
        public bool SW9000
        {
            // The status word is kept as a signed short, so 0x9000 is stored as -28672. The mask
            // widens it to int and drops the sign bits: -28672 & 0xffff = 36864 = 0x9000, so the
            // comparison works.
            get { return ((StatusWord) & 0xffff) == 0x9000;}
        }
        public byte[] Response
        {
            get { return ResponseData; }
        }

        public string ResponseHexString
        {
            get { return HelperClass.HexValuesToHexString(ResponseData); }
        }
        public string APDUHexString
        {
            // A response built without an APDU gives an empty string here instead of reading
            // COMMAND.
            get { return APDUData != null ? HelperClass.HexValuesToHexString(APDUData.COMMAND) : ""; }
        }

        public bool Success
        {
            get { return Succeeded; }
        }

        public String Info
        {
            get { return ErrorDescription; }
        }

        public String Function
        {
            get { return FunctionName; }
        }
    }

    /// <summary>
    /// Informiert über existente PINs
    /// und deren Status.
    /// </summary>
    public abstract class PinStatus
    {
        /// <summary>
        /// Starts true and stays true unless a subclass constructor clears it for a status it
        /// treats as not found.
        /// </summary>
        protected bool found = true;
        protected bool nullPin;
        protected bool locked;
        protected int retryCount;

        protected short sw;

        public PinStatus(short Status)
        {
            this.sw = Status;
        }

        public bool Found
        {
            get { return found; }
        }

        public short statusword
        {
            get { return sw; }
        }

        public bool NullPin
        {
            get { return nullPin; }
        }

        public bool Locked
        {
            get { return locked; }
        }

        /// <summary>
        /// The only state with a public setter, so callers can change the retry count after
        /// decoding. Locked is not updated when they do.
        /// </summary>
        public int RetryCount
        {
            get { return retryCount; }
            set { retryCount = value; }
        }
    }

    /// <summary>
    /// Status eines T-Pins
    /// </summary>
    /// <param name="Status">Statuswort</param>
    public class PinStatus_QUANEVIO3 : PinStatus
    {
        /// <summary>
        /// Status is decoded once here and the fields stay fixed afterwards. Any word not listed
        /// below, 0x9000 included, ends up as not found.
        /// </summary>
        public PinStatus_QUANEVIO3(short Status)
            : base(Status)
        {
            nullPin = false;
            locked = false;
            found = true;
            retryCount = 0;

            // Integer division drops the low nibble, so any word from 0x63C0 to 0x63CF matches.
            // For 0x63C5, 0x63C5 / 0x10 = 0x63C and retryCount = 5, not locked. For 0x63C0 the
            // count is 0, which counts as locked.
            if (Status / 0x10 == 0x63C)
            {
                // 0x63CX - X retries left
                retryCount = Status - 0x63C0;
                locked = retryCount == 0;
                return;
            }

            switch (Status)
            {
                case 0x6983:
                    {
                        // 0x6983 - locked
                        retryCount = 0;
                        locked = true;
                        return;
                    }
                case 0x6985:
                    {
                        // 0x6985 - locked due to no PIN
                        retryCount = 0;
                        nullPin = true;
                        locked = true;
                        return;
                    }
                case 0x6A88:
                    {
                        // unsure, referenced pin not found / not loaded
                        found = false;
                        return;
                    }
                // Unknown words are reported the same way as 0x6A88: not found, with a retry count
                // of 0.
                default:
                    {
                        found = false;
                        return;
                    }
            }
        }
    }

    /// <summary>
    /// Status eines HBA-Pins
    /// </summary>
    /// <param name="Status">Statuswort</param>
    public class PinStatus_HBA : PinStatus
    {
        /// <summary>
        /// Takes an unsigned status so that case labels above 0x7FFF, such as 0x9000, fit the
        /// switch type. The base stores it cast to short.
        /// </summary>
        public PinStatus_HBA(UInt16 Status)
            : base((short)Status)
        {
            nullPin = false;
            locked = false;
            found = true;
            retryCount = 0;

            // Only the exact words 0x63C3 to 0x63C0 are listed. Other 0x63Cx values fall to
            // default and are reported as not found.
            switch (Status)
            {
                case 0x63C3:
                    {
                        // 0x63C3 - 3 retries left
                        retryCount = 3;
                        return;
                    }
                case 0x63C2:
                    {
                        // 0x63C2 2 retries left
                        retryCount = 2;
                        return;
                    }
                case 0x63C1:
                    {
                        // 0x63C1 1 retry left
                        retryCount = 1;
                        return;
                    }
                // Here 0x63C0 counts as locked, matching the QUANEVIO3 rule where a zero nibble means
                // no retries are left.
                case 0x63C0:
                case 0x6983:
                    {
                        // 0x63C0 or 0x6983 - locked
                        retryCount = 0;
                        locked = true;
                        return;
                    }
                // 0x62C1 produces the same result as 0x6985, so both count as a locked null PIN.
                case 0x62C1:
                    {
                        // 0x62C1 - locked due to no PIN
                        nullPin = true;
                        retryCount = 0;
                        locked = true;
                        return;
                    }
                case 0x6985:
                    {
                        // 0x6985 - locked due to no PIN
                        retryCount = 0;
                        nullPin = true;
                        locked = true;
                        return;
                    }
                case 0x6A88:
                    {
                        // unsure, referenced pin not found / not loaded
                        found = false;
                        return;
                    }
                // A plain success word is read as a PIN that is present and unlocked, with 3
                // retries set.
                case 0x9000:
                    {
                        retryCount = 3;
                        return;
                    }
                default:
                    {
                        found = false;
                        return;
                    }
            }

        }
    }

    /// <summary>
    /// Status des PUKs
    /// </summary>
    /// <param name="FBZ">Fehlbedienzähler</param>
    public class PukStatus_HBA : PinStatus
    {
        /// <summary>
        /// The argument is an error counter and not a status word, yet it is still passed to the
        /// base, which returns it as statusword.
        /// </summary>
        public PukStatus_HBA(short FBZ)
            : base(FBZ)
        {
            // Vereinfachung:
            // in retryCount wird der Fehlversuchsstatus
            // gespeichert - mögliche Werte -2 .. +n
            if (FBZ == -1)
            {
                nullPin = false;
                locked = false;
                found = false;
                retryCount = 0;
                return;
            }

            // Both -1 and -2 give the same result: not found, not locked, retry count 0.
            if (FBZ == -2)
            {
                nullPin = false;
                locked = false;
                found = false;
                retryCount = 0;
                return;
            }

            // Any other value counts as found and is copied straight into retryCount. A value of 0
            // marks the PUK locked. Values below -2 would give found with a negative count that is
            // not locked.
            nullPin = false;
            locked = false;
            found = true;
            retryCount = FBZ;
            if (FBZ == 0)
            {
                locked = true;
            }
        }
    }


    /// <summary>
    /// Version des Kartenbetriebssystems
    /// </summary>
    public struct CardVersion
    {
        private byte bMajorVersion;

        public byte MajorVersion
        {
            get { return bMajorVersion; }
            set { bMajorVersion = value; }
        }

        private byte bMinoVersion;

        public byte MinoVersion
        {
            get { return bMinoVersion; }
            set { bMinoVersion = value; }
        }

        private byte bFilesystemVersion;

        public byte FilesystemVersion
        {
            get { return bFilesystemVersion; }
            set { bFilesystemVersion = value; }
        }

        /// <summary>
        /// This constructor is private and not called here, so instances come from the struct's
        /// default value with the three properties set afterwards.
        /// </summary>
        private CardVersion(byte Major, byte Minor, byte Filesystem)
        {
            bMajorVersion = Major;
            bMinoVersion = Minor;
            bFilesystemVersion = Filesystem;
        }
    }

    /// <summary>
    /// Repräsentiert den Status eines chipsichts gesperrten Schlüssels
    /// </summary>
    public class KeyStatus
    {
        private int status;
        /// <summary>
        /// The single integer serves both as the retry count and as the lock state.
        /// </summary>
        public KeyStatus(int Status)
        {
            this.status = Status;
        }

        public bool StatusOK
        {
            // StatusOK and Locked are always opposites: a value of 1 or more is OK, while 0 or any
            // negative value is locked. Setting RetryCount therefore changes both.
            get { return status > 0; }
        }

        public bool Locked
        {
            get { return status <= 0; }
        }

        public int RetryCount
        {
            get { return status; }
            set { status = value; }
        }
    }


}
