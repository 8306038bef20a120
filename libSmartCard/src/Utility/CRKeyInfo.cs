/*
 * Holds one key's descriptive data as strings, such as its ID, name, application ID, length and
 * the file IDs where it is stored, plus a global flag. Two read-only properties turn hex string
 * fields into numbers and fall back to fixed values when the conversion yields nothing.
 */
namespace libSmartCard.Utility
{
    using System;

    public class CRKeyInfo
    {
        string keyid;
        string name;
        string aid;
        string keylen;
        string keyDFile;
        string keyFile;
        bool globalKey;

        public string KeyDFile { get => keyDFile; set => keyDFile = value; }
        /// <summary>
        /// Returns 0 when the hex string converts to null. Otherwise the bytes go through
        /// BytesToInt, and the cast to short keeps only the low 16 bits of that result.
        /// </summary>
        public short KeyDFileAsShort
        {
            get
            {
                byte[]keyDF = SBConvert.HexStringToByte(keyDFile);

                if (keyDF == null)
                    return 0;
                else
                    return (short) SBConvert.BytesToInt(keyDF);
            }
        }
        public string KeyFile { get => keyFile; set => keyFile = value; }
        public bool GlobalKey { get => globalKey; set => globalKey = value; }
        public string Keylen { get => keylen; set => keylen = value; }
        public string ID { get => this.keyid; set => this.keyid = value; }

        /// <summary>
        /// Only the first converted byte is used; 0xff comes back when the conversion gives null or
        /// no bytes.
        /// </summary>
        public byte IDAsByte
        {
            get
            {
                Byte[] b = SBConvert.HexStringToByte(this.keyid);

                if (b != null && b.Length > 0)
                    return b[0];
                else
                    return 0xff;
            }
        }

        public string Name { get => this.name; set => this.name = value; }
        public string AID { get => this.aid; set => this.aid = value; }

    }
}
