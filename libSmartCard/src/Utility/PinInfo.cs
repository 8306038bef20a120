/*
 * Describes one PIN with its ID and names, application, length limits, the PIN that can reset it
 * and a PUK file. Computed properties derive a PUK flag, a SigG flag, string forms of the length
 * limits and single-byte IDs parsed from hex strings, with 0xff when parsing yields nothing.
 */
namespace libSmartCard.Utility
{
    using System;
    using System.Linq;

    public class PinInfo
    {       
        string pinid;
        string name;
        string aid;
        string appname;
        /// <summary>
        /// The reset fields and pukFile start as empty strings rather than null, so isPuk stays
        /// false until a PUK file is set.
        /// </summary>
        string resetby = "";
        string resetbyCR = "";
        string resetbyName = "";
        string resetbyCRName = "";
        bool staticResetPUK;
        int minlen;
        int maxlen;
        string pukFile = "";
        bool globalPin;
        string nullpin;
        bool isBCDPin;

        public bool GlobalPin { get => globalPin; set => globalPin = value; }
        public bool isPuk { get { return this.pukFile != ""; } }
        /// <summary>
        /// Searches for SIGG in Name without regard to case, and in AppName only if Name has no
        /// match. Name must be set first, and AppName too whenever Name has no match, since both
        /// start null.
        /// </summary>
        public bool isSigG { get { return this.name.ToUpper().Contains("SIGG") || this.appname.ToUpper().Contains("SIGG"); } }
        public string MaxLenAsString { get { return Convert.ToString(this.maxlen); } }
        public int MaxLen { get { return this.maxlen; } set { this.maxlen = value; } }
        public string PukFile { get => pukFile; set => pukFile = value; }
        public string NullPin { get => nullpin; set => nullpin = value; }

        public string ResetbyName { get => resetbyName; set => resetbyName = value; }

        public string ResetbyCRName { get => resetbyCRName; set => resetbyCRName = value; }
        public bool StaticResetPUK { get => staticResetPUK; set => staticResetPUK = value; }
        /// <summary>
        /// Both byte properties use only the first converted byte and return 0xff when the
        /// conversion gives null or no bytes.
        /// </summary>
        public byte IDAsByte
        {
            get
            {
                Byte[] b = SBConvert.HexStringToByte(this.pinid);

                if (b != null && b.Length > 0)
                    return b[0];
                else
                    return 0xff;
            }
        }

        public byte ResetByAsByte
        {
            get
            {
                Byte[] b = SBConvert.HexStringToByte(this.resetby);

                if (b != null && b.Length > 0)
                    return b[0];
                else
                    return 0xff;
            }
        }

        public string ID { get => this.pinid; set => this.pinid = value; }
        public string Name { get => this.name; set => this.name = value; }
        public string AID { get => this.aid; set => this.aid = value; }
        public string AppName { get => this.appname; set => this.appname = value; }
        public string ResetBy { get => this.resetby; set => this.resetby = value; }
        public string ResetByCR { get => this.resetbyCR; set => this.resetbyCR = value; }
        public int MinLen { get => this.minlen; set => this.minlen = value; }
        public string MinLenAsString { get { return Convert.ToString(this.minlen); } }
        public bool IsBCDPin { get => isBCDPin; set => isBCDPin = value; }
    }
}
