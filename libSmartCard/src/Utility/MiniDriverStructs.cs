/*
 * Models the card's container table. serializedCardCSPData parses and rebuilds a fixed 297-byte
 * system file holding a header, a 16-byte card ID and 46 six-byte CardContainerInfo entries.
 * MiniDriverContainerInfo wraps one such entry with its CMAP entry and index. From the secret ID's
 * high byte it derives an application ID string and a certificate file ID, and from its low byte a
 * record number. getContainerByCertFile finds the container whose derived values match a given
 * application ID, certificate file and record, and quanevioVFSAppIDs turns the same application ID
 * strings into a one-byte app ID.
 */
using System;
using libPCSC;
using System.Collections.Generic;
using System.Linq;

namespace libSmartCard.Utility
{
    /// <summary>
    /// Pairs one container entry with its CMAP entry and slot index. myInfo is a struct, so it
    /// holds a copy, and later edits to the source array element are not seen here.
    /// </summary>
    public class MiniDriverContainerInfo
    {
        public CardContainerInfo myInfo;
        public CMAPEntry myCMAP;
        public int iIndex;

        public string FileIDCertAsString
        {
            get
            {
                return this.getFileIDCertAsString(this.myInfo.wQuanevioSecretID);
            }
        }

        /// <summary>
        /// Formats the ID as four uppercase hex digits and branches on the high byte: 09 and 06
        /// always give C000. For 08, the low byte plus 127 selects the file; e.g. 0x0803 gives
        /// 3+127=130=0x82, so C500. Low bytes 4 to 6 (0x83 to 0x85) and any other high byte yield
        /// an empty string.
        /// </summary>
        private string getFileIDCertAsString(ushort wQuanevioSecretID)
        {
            if (wQuanevioSecretID.ToString("X4").StartsWith("09"))
            {
                return "C000";
            }
            else if (wQuanevioSecretID.ToString("X4").StartsWith("06"))
            {
                return "C000";
            }
            else if (wQuanevioSecretID.ToString("X4").StartsWith("08"))
            {
                byte bTmp;
                int iTmp = Convert.ToInt32("0x" + wQuanevioSecretID.ToString("X4").Substring(2, 2), 16);
                // Round-trips through a decimal string to narrow the 0 to 255 value to a byte.
                bTmp = byte.Parse(iTmp.ToString());
                // Compound assignment on a byte wraps in an unchecked context, e.g. a low byte of
                // 0x81 gives 129+127=256, which becomes 0.
                bTmp += 128 - 1;

                switch (bTmp.ToString("X2"))
                {
                    case "80": return "C000";
                    case "81": return "C200";
                    case "82": return "C500";
                    case "86": return "C501";
                    case "87": return "C201";
                    case "88": return "C001";
                    case "89": return "C202";
                }
            }
            return "";
        }

        /// <summary>
        /// Low byte of the secret ID as a decimal string, e.g. 0x0905 gives "5". This is the record
        /// number compared in getContainerByCertFile.
        /// </summary>
        public string RNR
        {
            get
            {
                try
                {
                    int iTmp = Convert.ToInt32("0x" + this.myInfo.wQuanevioSecretID.ToString("X4").Substring(2, 2), 16);
                    return iTmp.ToString();
                }
                catch (Exception)
                {
                    return "";
                }
            }
        }

        public string AID
        {
            get
            {
                return this.getAIDString(this.myInfo.wQuanevioSecretID);
            }
        }

        public int Id
        {
            get
            {
                return this.iIndex;
            }
        }

        /// <summary>
        /// Maps the high byte of the secret ID to one of the application ID strings that
        /// quanevioVFSAppIDs.getAppIDfromAID also recognises; any other high byte gives an empty
        /// string.
        /// </summary>
        private string getAIDString(ushort wQuanevioSecretID)
        {
            if (wQuanevioSecretID.ToString("X4").StartsWith("09"))
            {
                return "D2760000030C01";
            }
            else if (wQuanevioSecretID.ToString("X4").StartsWith("06"))
            {
                return "D2760000030D01";
            }
            else if (wQuanevioSecretID.ToString("X4").StartsWith("08"))
            {
                return "D2760000030102";
            }
            return "";
        }

        /// <summary>
        /// Returns the first non-null container whose AID and certificate file equal the arguments,
        /// ignoring case. A record byte of 0xFF skips the record check; otherwise its decimal value
        /// must equal RNR, e.g. record 3 matches secret 0x0803, whose file is C500. Returns null
        /// when nothing matches.
        /// </summary>
        public static MiniDriverContainerInfo getContainerByCertFile(string aid, string certificateFile, byte certificateRecordByte, MiniDriverContainerInfo[] miniDriverContainerInfos)
        {
            if (certificateRecordByte != 0xff)
            {
                foreach (var info in miniDriverContainerInfos)
                {
                    if (info != null)
                    {
                        int iTmp = Convert.ToInt32(certificateRecordByte);
                        if (
                            aid.ToUpper() == info.AID.ToUpper() &&
                            iTmp.ToString() == info.RNR &&
                            certificateFile.ToUpper() == info.FileIDCertAsString.ToUpper()
                           )
                        {
                            return info;
                        }
                    }
                }
            }
            else
            {
                foreach (var info in miniDriverContainerInfos)
                {
                    if (info != null)
                    {
                        if (
                            aid.ToUpper() == info.AID.ToUpper() &&
                            certificateFile.ToUpper() == info.FileIDCertAsString.ToUpper()
                           )
                        {
                            return info;
                        }
                    }
                }
            }
            return null;
        }

        public MiniDriverContainerInfo(CardContainerInfo c, CMAPEntry entry, int Index)
        {
            myInfo = c;
            myCMAP = entry;
            iIndex = Index;
        }
    }

    /// <summary>
    /// Six-byte entry of the container table; getBytes emits the fields in the same order that the
    /// serializedCardCSPData constructor reads and Serialize writes them.
    /// </summary>
    public struct CardContainerInfo
    {
        public byte bVersion;
        public ushort wQuanevioSecretID;
        public byte bKeySpec;
        public byte bAssociated;
        public byte bPinID;
        public byte[] getBytes()
        {
            return new byte[]
            {
                bVersion,
                HelperClass.LoByte(wQuanevioSecretID),
                HelperClass.HiByte(wQuanevioSecretID),
                bKeySpec,
                bAssociated,
                bPinID
            };
        }

        private void Clear()
        {
            bVersion = 0;
            wQuanevioSecretID = 0;
            bPinID = 0;
            bAssociated = 0;
            bKeySpec = 0;
        }
        public override string ToString()
        {
            // X2 gives at least two hex digits and PadLeft(4) fills with spaces, e.g. 0x905 prints
            // as " 905".
            return "Version: " + bVersion.ToString() +
                " Secret: " + wQuanevioSecretID.ToString("X2").PadLeft(4) +
                " Pin: " + bPinID.ToString() +
                " Associate: " + bAssociated.ToString() +
                " KeySpec: " + bKeySpec.ToString();
        }
    }

    public class CMAPInfo
    {
        public CMAPInfo(byte[] bContent, int iOffset)
        {

        }
    }

    /// <summary>
    /// In-memory image of the 297-byte system file: version at 0, magic at 1 and 2, card type at 3,
    /// card ID length at 4, card ID at 5 to 20, then 46 container entries of 6 bytes from 21 to
    /// 296.
    /// </summary>
    public class serializedCardCSPData
    {
        public byte bVersion;
        public int wMagic;
        public byte bCardType;
        public byte bCardIDLength;

        public override string ToString()
        {
            return  "Version: " + bVersion.ToString() +
                    " Magic: " + wMagic.ToString("X2") + 
                    " CardType: " + bCardType.ToString() + 
                    " CardIDLen: " + bCardIDLength.ToString();
        }

        public byte[] pbCardID = new byte[16];
        /// <summary>
        /// Fixed at 46 slots, matching the 46 × 6 = 276 bytes after the 21-byte header.
        /// </summary>
        public CardContainerInfo[] cci = new CardContainerInfo[46];

        public serializedCardCSPData(byte[] pbSystem, SmartCard myCard)
        {
            // With no file content, starts from a blank 297-byte image with version 1, card type 1
            // and ID length 16; the magic stays zero here and is replaced below.
            if (pbSystem == null)
            {
                pbSystem = new byte[297];
                pbSystem[0] = 1;
                pbSystem[3] = 1;
                pbSystem[4] = 16;
            }
            bVersion = pbSystem[0];
            if (bVersion == 0) bVersion = 1; //initial version
            wMagic = ContainerInfo.MakeWord(pbSystem[2], pbSystem[1]);
            if (wMagic == 0) wMagic = 0x1573; // Initial cardmagic value
            bCardType = pbSystem[3];
            bCardIDLength = pbSystem[4];
            
            // The card ID always comes from the card, so bytes 5 to 20 of pbSystem are never read.
            string cardnumber = myCard.getCardNumber();
            
            // Pads to whole hex bytes, then left-pads to 32 digits, e.g. "12345" becomes "123450"
            // preceded by 26 zeros, giving 16 bytes.
            if (cardnumber.Length % 2 != 0)
                cardnumber = cardnumber + "0";
            cardnumber = cardnumber.PadLeft(16 * 2, '0');
            pbCardID = HelperClass.HexStringToByte(cardnumber);
            int offset = 21;
            for (int i = 0; i < 46; i++)
            {
                // Assigning through cci[i] writes the array element itself, because elements of a
                // struct array are variables rather than copies.
                cci[i].bVersion = pbSystem[offset++];
                // The prefix increment runs before the second argument is read, so with offset 22
                // this passes byte 23 first and byte 22 second, the same order used for the magic
                // at bytes 2 and 1; the next line then moves offset past byte 23.
                cci[i].wQuanevioSecretID = (ushort)ContainerInfo.MakeWord(pbSystem[++offset], pbSystem[offset - 1]);
                offset++;
                cci[i].bKeySpec = pbSystem[offset++];
                cci[i].bAssociated = pbSystem[offset++];
                cci[i].bPinID = pbSystem[offset++];
            }
        }

        private void shrink()
        {
        }

        /// <summary>
        /// Leaves cci empty, so Serialize zero-fills bytes 21 to 296 and AddEntry rejects every
        /// index until cci is reassigned.
        /// </summary>
        public bool Clear()
        {
            List<CardContainerInfo> tmp = new List<CardContainerInfo>();
            cci = tmp.ToArray();
            return true;
        }

        /// <summary>
        /// Zeros the entry in place; the slot stays, so Serialize still writes six zero bytes for
        /// it.
        /// </summary>
        public bool DeleteEntry(int Index)
        {
            cci[Index].wQuanevioSecretID = 0;
            cci[Index].bKeySpec = 0;
            cci[Index].bAssociated = 0;
            cci[Index].bVersion = 0;
            cci[Index].bPinID = 0;
            return true;
        }

        public bool AddEntry(CardContainerInfo entry, int iIndex)
        {
            // Out-of-range indexes are refused with false rather than thrown.
            if (iIndex > -1 && iIndex < cci.Length)
            {
                cci[iIndex] = entry;
                return true;
            }
            return false;
        }

        public byte[] Serialize()
        {
            List<byte> tmp = new List<byte>(297);
            tmp.Add(bVersion);
            // Magic goes high byte first, matching the argument order the constructor uses when
            // reading bytes 1 and 2.
            tmp.Add(HelperClass.HiByte(wMagic));
            tmp.Add(HelperClass.LoByte(wMagic));
            // Card type and ID length are written as the constants 1 and 16, not taken from
            // bCardType and bCardIDLength.
            tmp.Add(1);
            tmp.Add(16);
            tmp.AddRange(pbCardID);
            foreach (CardContainerInfo a in cci)
            {
                tmp.Add(a.bVersion);
                // Secret ID goes low byte before high byte, the reverse of the magic's order.
                tmp.Add(HelperClass.LoByte(a.wQuanevioSecretID));
                tmp.Add(HelperClass.HiByte(a.wQuanevioSecretID));
                tmp.Add(a.bKeySpec);
                tmp.Add(a.bAssociated);
                tmp.Add(a.bPinID);
            }
            // Copying into a fresh 297-byte array keeps the output at that size and zero-fills
            // whatever the entries did not cover.
            byte[] tmpx = new byte[297];

            Array.Copy(tmp.ToArray(), tmpx, tmp.Count);
            return tmpx;
        }
    }

    public static class quanevioVFSAppIDs
    {
        public enum AppIDs
        {
            APPID_INVALID = 255,
            APPID_DATA = 0,
            APPID_DATA_SECURED = 1,
            APPID_QUANEVIO4_NKS = 20,
            APPID_QUANEVIO4_SIGG = 21,
            APPID_QUANEVIO4_IDTC = 22,
            APPID_QUANEVIO4_IDEXT = 23,
            APPID_QUANEVIO4_VSNFD = 24,
            APPID_QUANEVIO4_NKPLUS = 25,
        }

        /// <summary>
        /// Compares ignoring case; any unknown string yields 255 (APPID_INVALID).
        /// </summary>
        public static byte getAppIDfromAID(string aid)
        {
            switch (aid.ToUpper())
            {
                case "D2760000030D01":
                    return (byte)AppIDs.APPID_QUANEVIO4_IDEXT;
                case "D2760000030C01":
                    return (byte)AppIDs.APPID_QUANEVIO4_IDTC;
                case "D2760000030102":
                    return (byte)AppIDs.APPID_QUANEVIO4_NKPLUS;
                default:
                    return (byte)AppIDs.APPID_INVALID;
            }
        }
    }
}
