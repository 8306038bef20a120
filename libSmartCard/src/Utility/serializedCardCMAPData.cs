/*
 * Holds the card's container map as fixed-size binary records, together with the parsed
 * per-container data used to locate keys and certificates on the card. serializedCardCMAPData
 * splits a raw map into at most 46 CMAPEntry records, lets callers free or fill slots, and
 * serializes the records up to the last valid one. CMAPEntry reads one record in place: an 80-byte
 * name, a flags byte whose bit 0 means valid and bit 1 default, and two little-endian key sizes.
 * ContainerInfo joins a key-location record with its map record, and its static methods wrap card
 * reads and writes in a transaction.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace libSmartCard.Utility
{
    public class serializedCardCMAPData
    {
        /// <summary>
        /// Returns the live array, so changes made through it alter what Serialize writes.
        /// </summary>
        public CMAPEntry[] Entries
        {
            get
            {
                return lCMAPData;
            }
        }
        /// <summary>
        /// Starts as 46 default slots whose CMAPData is null; such slots report Flags 0 and Empty
        /// true.
        /// </summary>
        CMAPEntry[] lCMAPData = new CMAPEntry[46];

        public serializedCardCMAPData(byte[] Data)
        {
            byte[] lData;
            // A length that is not a whole number of records is treated as starting with a 5-byte
            // header, which is dropped; readContainerInfo reads the card file from the same offset
            // 5. Example: 5 bytes plus 3 records leaves 3 records.
            if (Data.Length % CSP.CMAP_SIZES != 0)
            {
                lData = new byte[Data.Length - 5];
                Array.Copy(Data, 5, lData, 0, Data.Length - 5);
            }
            else
                lData = Data;
            int iOffset = 0;

            // Data shorter than one record leaves the 46 default slots from the field initializer.
            if (lData.Length < CSP.CMAP_SIZES)
                return;

            // Trailing bytes short of a full record are ignored, and records past the 46th are
            // dropped.
            int iMax = lData.Length / CSP.CMAP_SIZES;
            if(iMax > 46)
                iMax = 46;
            lCMAPData = new CMAPEntry[46];
            for (int i = 0; i < iMax; i++)
            {
                // The parameterless constructor allocates CMAPData, so the copy has a target;
                // slots at or beyond iMax stay default with null data.
                CMAPEntry entry = new CMAPEntry();
                Array.Copy(lData, iOffset, entry.CMAPData, 0, CSP.CMAP_SIZES);
                lCMAPData[i] = entry;
                iOffset += CSP.CMAP_SIZES;
            }
        }

        /// <summary>
        /// Keeps the caller's array itself, whatever its length, so both sides see later changes.
        /// </summary>
        public serializedCardCMAPData(CMAPEntry[] Data)
        {
            lCMAPData = Data;
        }

        public byte[] Serialize()
        {
            // The first pass sets iEntryCount to the 1-based position of the last Valid entry.
            // Example: valid entries at indexes 0 and 4 give 5, so five records are written; with
            // no valid entry the result is an empty array.
            int maxentry = 0;
            int iEntryCount = 0;
            foreach (CMAPEntry entry in lCMAPData)
            {
                maxentry++;
                if (entry.Valid)
                    iEntryCount = maxentry;
            }
            maxentry = 0;
            List<byte> newdata = new List<byte>(CSP.CMAP_SIZES * iEntryCount);
            foreach (CMAPEntry entry in lCMAPData)
            {
                maxentry++;
                if (maxentry > iEntryCount)
                    break;
                // Records up to the last valid one are written unchanged when any flag bit is set,
                // including a default-only flag. They are written as zeros when the flags byte is
                // 0, which also covers slots with null data. No header is prepended.
                if(entry.Flags != 0)
                    newdata.AddRange(entry.CMAPData);
                else
                    newdata.AddRange(new byte[CSP.CMAP_SIZES]);
            }
            return newdata.ToArray();
        }
        /// <summary>
        /// deletes the mapping entry with the same container name from the cmap data.
        /// </summary>
        /// <param name="entry"></param>
        /// <returns>true if an entry was deleted</returns>
        public bool DeleteEntry(CMAPEntry entry)
        {
            // A name is the full 80-byte name decoded as UTF-16, 40 characters including any
            // trailing nulls, so both names must match exactly; only the first match is cleared.
            int _index = -1;
            for (int i = 0; i < lCMAPData.Length; i++)
            {
                if (lCMAPData[i].ContainerName == entry.ContainerName)
                {
                    _index = i;
                    break;
                }
            }
            if (_index > -1)
            {
                // The replacement holds zeroed data, so its Flags are 0 and AddEntry can reuse the
                // slot, while Empty reports false for it.
                lCMAPData[_index] = new CMAPEntry();
                return true;
            }
            return false;
        }
        /// <summary>
        /// deletes the mapping entry at the given index from the cmap data.
        /// </summary>
        /// <param name="Index"></param>
        /// <returns>false if the index is out of range</returns>
        public bool DeleteEntry(int Index)
        {
            // At an index in range this always reports success, even when the slot was already
            // free.
            if (Index < 0 || lCMAPData.Length <= Index)
                return false;
            else
                lCMAPData[Index] = new CMAPEntry();
            return true;
        }

        /// <summary>
        /// adds an entry at the first free slot of the cmap data or returns false if there is none!
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        public bool AddEntry(CMAPEntry entry)
        {
            int _index = -1;
            for (int i = 0; i < lCMAPData.Length; i++)
            {
                // A slot counts as free when its flags byte is 0: default slots, slots cleared by
                // DeleteEntry, or records that have no flag set.
                if (lCMAPData[i].Flags == 0)
                {
                    _index = i;
                    break;
                }
            }
            if (_index > -1)
            {
                // The struct is copied into the slot, but its CMAPData array stays shared with the
                // caller's entry.
                lCMAPData[_index] = entry;
                return true;
            }
            return false;
        }
        /// <summary>
        /// clears all entries in the cmap file
        /// </summary>
        public bool Clear()
        {
            // Replaces every slot with a default entry that has null data, so a following
            // Serialize returns an empty array; always returns true.
            lCMAPData = new CMAPEntry[46];
            return true;
        }

    }

    /// <summary>
    /// Maps AT_EXCHANGE/AT_SIGNATURE_ keys to certificates in the MSCMS keyset.
    /// </summary>
    public struct CMAPEntry
    {
        /// <summary>
        /// Allocates a zero-filled record of CMAP_SIZES bytes; array elements and
        /// default(CMAPEntry) skip this constructor and keep CMAPData null.
        /// </summary>
        public CMAPEntry()
        {
            CMAPData = new byte[CSP.CMAP_SIZES];
        }
        /// <summary>
        /// the cmap file stored on card.
        /// </summary>
        public byte[] CMAPData;

        /// <summary>
        /// Decodes the 80 name bytes as UTF-16, which gives 40 characters including any trailing
        /// null characters; empty when there is no data.
        /// </summary>
        public string ContainerName
        {
            get
            {
                if (CMAPData != null)
                {
                    return Encoding.Unicode.GetString(GUID);
                }
                else
                    return "";

            }
        }
        /// <summary>
        /// Read at offset CSP.CMAP_FLAGS; 0 for an entry without data, which makes such an entry
        /// free and not valid.
        /// </summary>
        public byte Flags
        {
            get
            {
                if (CMAPData != null)
                    return CMAPData[CSP.CMAP_FLAGS];
                else
                    return 0;
            }
        }
        public byte[] GUID
        {
            get
            {
                if (CMAPData != null)
                {
                    // Returns a fresh 80-byte copy, so changing the result leaves the record
                    // untouched.
                    byte[] myBytes = new byte[80];
                    Array.Copy(CMAPData, myBytes, 80);
                    return myBytes;
                }
                else
                    return null;
            }
        }

        public byte RFUPadding
        {
            get
            {
                if (CMAPData != null)
                    return CMAPData[81];
                else
                    return 0;
            }
        }

        public int SigKeySizeBits
        {
            get
            {
                // Little-endian: bytes 82 and 83 holding 0x00 and 0x08 give 0x0800, which is 2048.
                return (CMAPData[82] + (CMAPData[83] << 8));
            }
        }

        public int KeyExKeySizeBits
        {
            get
            {
                // Same little-endian layout at bytes 84 and 85.
                return (CMAPData[84] + (CMAPData[85] << 8));
            }
        }

        public string GuidAsString
        {
            get
            {
                return ContainerName;
            }
        }
        /// <summary>
        /// Flags referring to the state of the container
        /// 0x01 valid
        /// 0x02 default
        /// </summary>
        public bool Valid
        {
            get
            {
                return ((Flags & 1) != 0);
            }
        }
        /// <summary>
        /// True only when CMAPData is null, as in unfilled array slots; an entry made by the
        /// parameterless constructor is not Empty even though its Flags are 0.
        /// </summary>
        public bool Empty
        {
            get
            {
                if (CMAPData != null)
                    return false;
                else
                    return true;
            }
        }
        public bool Default
        {
            get
            {
                return ((Flags & 2) != 0);
            }
        }

        public override string ToString()
        {
            // Shows the first 39 name characters padded to 40 with one underscore, followed by the
            // flags, the padding byte and both key sizes.
            return "Name: " + ContainerName.Substring(0, 39).PadRight(40, "_".ToCharArray()[0]) + " Flags: " + Flags.ToString() + " RFU: " + RFUPadding.ToString() + " SigKey: " + SigKeySizeBits.ToString() + " ExtKey: " + KeyExKeySizeBits.ToString();
        }
    }

    /// <summary>
    /// Location data for one key container: file and record IDs on the card, key attributes decoded
    /// from the type byte, and the name and flags from its map record. Instances are built from a
    /// TSEC map entry plus setCMapData, from file-system records plus a secret, or from explicit
    /// values.
    /// </summary>
    public class ContainerInfo
    {
        private byte[] aid;
        private byte[] guid;
        /// <summary>
        /// Position of the container in its source list; readContainerInfo also uses it as the
        /// array index.
        /// </summary>
        private int tSECIndex;
        private byte flags;
        private int sigKeySize;
        private int keyExchangeKeySize;

        /// <summary>
        /// Container number; 0xff marks an empty entry, and in TSEC parsing it decides which map
        /// record setCMapData receives.
        /// </summary>
        private byte id;
        private short fileIDCert;
        private short recordIDCert;
        private short fileIDKeyD;
        private short fileIDPublic;
        private short recordIDPublic;
        private short fileIDPrivate;
        private byte keyID;
        private byte algoID;
        private byte pinID;
        private byte keyUsage;
        private byte type;
        private bool isECC;
        /// <summary>
        /// the aid application ID used by the container.
        /// </summary>
        public byte[] AID
        {
            get
            {
                return aid;
            }
        }

        public string AIDAsString
        {
            get
            {
                return SBConvert.HexValuesToHexString(aid);
            }
        }
        /// <summary>
        /// the container guid
        /// </summary>
        public byte[] Guid
        {
            get
            {
                return guid;
            }
        }

        /// <summary>
        /// The name decoded as UTF-16 in upper case, or empty before a name is set.
        /// </summary>
        public string GuidAsString
        {
            get
            {
                if (guid == null)
                    return "";
                return Encoding.Unicode.GetString(guid).ToUpper();
            }
        }

        public int TSECIndex
        {
            get
            {
                return tSECIndex;
            }
            set
            {
                tSECIndex = value;
            }
        }

        public byte Flags
        {
            get
            {
                return flags;
            }
        }

        public int SigKeySize
        {
            get
            {
                return sigKeySize;
            }
        }

        public int KeyExchangeKeySize
        {
            get
            {
                return keyExchangeKeySize;
            }
        }
        /// <summary>
        /// The ID of the container.
        /// </summary>
        public byte Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }
        public bool Empty
        {
            get
            {
                return id == 0xff;
            }
        }

        public short FileIDCert
        {
            get
            {
                return fileIDCert;
            }
        }

        public short RecordIDCert
        {
            get
            {
                return recordIDCert;
            }
        }

        /// <summary>
        /// Big-endian: a FileIDCert of 0x4531 gives the bytes 0x45 and 0x31, which are turned into
        /// the hex text that getContainerByCertFile compares.
        /// </summary>
        public byte[] FileIDCertAsBytes
        {
            get
            {
                byte[] bTemp = new byte[2];
                bTemp[0] = (byte)(FileIDCert >> 8);
                bTemp[1] = (byte)(FileIDCert & 0x00FF);
                return bTemp;
            }
        }

        public string FileIDCertAsString
        {
            get
            {
                // The getter always builds a new array, so the conversion branch is always taken.
                if (FileIDCertAsBytes != null)
                    return SBConvert.HexValuesToHexString(FileIDCertAsBytes);
                else
                    return "";
            }
        }
        /// <summary>
        /// the fileID of the certifcate linking file.
        /// </summary>
        public short FileIDLink
        {
            get
            {
                // Example: a signature container with Id 3 links to file 0x1203, and an exchange
                // container with Id 3 links to 0x1103.
                if (SignatureKey)
                    return (short)(0x1200 + Id);
                else
                    return (short)(0x1100 + Id);
            }
        }

        public short FileIDKeyD
        {
            get
            {
                return fileIDKeyD;
            }
        }

        public short FileIDPublic
        {
            get
            {
                return fileIDPublic;
            }
        }

        public short RecordIDPublic
        {
            get
            {
                return recordIDPublic;
            }
        }

        public byte[] FileIDPublicAsBytes
        {
            get
            {
                byte[] bTemp = new byte[2];
                bTemp[0] = (byte)(FileIDPublic >> 8);
                bTemp[1] = (byte)(FileIDPublic & 0x00FF);
                return bTemp;
            }
        }

        public string FileIDPublicAsString
        {
            get
            {
                if (FileIDPublicAsBytes != null)
                    return SBConvert.HexValuesToHexString(FileIDPublicAsBytes);
                else
                    return "";
            }
        }

        public short FileIDPrivate
        {
            get
            {
                return fileIDPrivate;
            }
        }

        public byte KeyID
        {
            get
            {
                return keyID;
            }
        }

        public byte AlgoID
        {
            get
            {
                return algoID;
            }
        }

        public byte PinID
        {
            get
            {
                return pinID;
            }
        }

        public string PinIDAsString
        {
            get
            {
                return Encoding.Unicode.GetString(new byte[] { pinID });
            }
        }

        public byte KeyUsage
        {
            get
            {
                return keyUsage;
            }
        }

        public byte Type
        {
            get
            {
                return type;
            }
        }
        /// <summary>
        /// true if this container is an signature key,false if this container is an exchange key
        /// </summary>
        public bool SignatureKey
        {
            get
            {
                // Bit 0 of the type byte; the fixed signature-card entries use type 0x03, which
                // sets it, and 0x06, which clears it.
                return ((type & 0x01) != 0);
            }
        }

        /// <summary>
        /// Derived only from bit 0 of the type byte, so the stored keyUsage byte plays no part in
        /// it.
        /// </summary>
        public string KeyUsageAsString
        {
            get
            {
                if (!isECC)
                {
                    if (SignatureKey)
                        return "AT_SIGNATURE";
                    else
                        return "AT_KEYEXCHANGE";
                }
                else
                {
                    if (SignatureKey)
                        return "AT_SIGNATURE";
                    else
                        return "AT_KEYEXCHANGE";
                }

            }
        }

        public string KeyType
        {
            get
            {
                if (ExternalKey)
                    return "External";
                else
                    return "TrustCenter";
            }
        }

        public bool ExternalKey
        {
            get
            {
                // Bit 3 (0x08) of the type byte; KeyType reports External when the bit is set and
                // TrustCenter otherwise.
                return ((type & 0x08) != 0);
            }
        }

        public int KeySize
        {
            get
            {
                // Without ECC, bits 4 and 5 of the type byte equal to 01 mean 1024 bits and
                // anything else means 2048: type 0x11 gives 1024, while 0x21 and 0x01 give 2048.
                // With ECC, only type 3 or 6 gives 256, and any other type gives 0.
                if (!IsECC)
                {
                    if ((type & 0x30) == 0x10)
                        return 1024;
                    else
                        return 2048;
                }
                else
                {
                    if (type == 3)
                        return 256;
                    else if (type == 6)
                        return 256;
                }
                return 0;
            }
        }

        public bool IsECC
        {
            get
            {
                return (isECC);
            }
        }

        public static short MakeWord(byte bHigh, byte bLow)
        {
            // Example: MakeWord(0x45, 0x31) gives 0x4531; values from 0x8000 upward come out
            // negative because the result is a short.
            return (short)(bLow | (bHigh << 8));
        }
        /// <summary>
        /// is container the default container from cmap file.
        /// </summary>
        public bool Default
        {
            get
            {
                return ((flags & 0x02) != 0);
            }
        }
        /// <summary>
        /// is container valid from cmap file.
        /// </summary>
        public bool Valid
        {
            get
            {
                return ((flags & 0x01) != 0);
            }
        }
        /// <summary>
        /// gets the container whose application and certificate file match
        /// </summary>
        /// <param name="AID"></param>
        /// <param name="FID"></param>
        /// <param name="Containers"></param>
        /// <returns></returns>

        public static ContainerInfo getContainerByCertFile(string AID, string FID, ContainerInfo[] Containers)
        {
            // A record of 0xFF means the certificate record number is not compared.
            return getContainerByCertFile(AID, FID, 0xFF, Containers);
        }




        public static ContainerInfo getContainerByCertFile(string AID, string FID, byte Record, ContainerInfo[] Containers)
        {
            // Compares AID and certificate file ID as hex text without regard to case and skips
            // null slots. With a specific record, RecordIDCert must also equal it. Returns the
            // first match, or null.
            foreach (ContainerInfo ci in Containers)
            {
                if (Record == 0xff)
                {
                    if (ci != null && ci.AIDAsString.ToUpper() == AID.ToUpper() && ci.FileIDCertAsString.ToUpper() == FID.ToUpper())
                        return ci;
                }
                else
                {
                    if (ci != null && ci.AIDAsString.ToUpper() == AID.ToUpper() && ci.FileIDCertAsString.ToUpper() == FID.ToUpper() && ci.RecordIDCert == Record)
                        return ci;
                }

            }
            return null;
        }
        /// <summary>
        /// Returns a 46-slot array with unused slots null, or null when a selection, read or length
        /// check fails or an exception is thrown. Signature cards get eight fixed entries; other
        /// cards are read either from the TSEC map plus the map file or from the file-system
        /// container records.
        /// </summary>
        public static ContainerInfo[] readContainerInfo(SmartCard myCard)
        {
            const byte signatureKeyType = 0x03;
            const byte exchangeKeyType = 0x06;
            const byte exchangeKeyUsage = 0x01;
            const byte signatureKeyUsage = 0x02;

            ContainerInfo[] cis = new ContainerInfo[46];
            string sHexCO = "";
            // Signature cards need no file reads except the card number, which names each
            // container as card number, DF and file ID. Flags 0x03 on the first entry make it
            // valid and default, and 0x01 on the others makes them only valid.
            if (myCard.IsSignatureCard2)
            {
                sHexCO = myCard.getCardNumber();
                cis[0] = new ContainerInfo(0, 0x00, 0x4531, 0x80, 0x1f, signatureKeyType, 0x03, signatureKeyUsage, libPCSC.HelperClass.LoWord(0xc000), 0x0000, 0x0000, libPCSC.HelperClass.HexStringToByte("D2760000030102"), 0x03, libPCSC.HelperClass.StringToWHexValues(sHexCO + "-DF02-C000"), true);
                cis[1] = new ContainerInfo(1, 0x01, 0x4531, 0x80, 0x1f, signatureKeyType, 0x03, signatureKeyUsage, libPCSC.HelperClass.LoWord(0x4331), 0x0000, 0x0000, libPCSC.HelperClass.HexStringToByte("D2760000030102"), 0x01, libPCSC.HelperClass.StringToWHexValues(sHexCO + "-DF02-4331"), true);
                cis[2] = new ContainerInfo(2, 0x02, 0x4571, 0x82, 0x1f, signatureKeyType, 0x03, signatureKeyUsage, libPCSC.HelperClass.LoWord(0xc500), 0x0000, 0x0000, libPCSC.HelperClass.HexStringToByte("D2760000030102"), 0x01, libPCSC.HelperClass.StringToWHexValues(sHexCO + "-DF02-C500"), true);
                cis[3] = new ContainerInfo(3, 0x03, 0x4571, 0x82, 0x1f, signatureKeyType, 0x03, signatureKeyUsage, libPCSC.HelperClass.LoWord(0x4371), 0x0000, 0x0000, libPCSC.HelperClass.HexStringToByte("D2760000030102"), 0x01, libPCSC.HelperClass.StringToWHexValues(sHexCO + "-DF02-4371"), true);
                cis[4] = new ContainerInfo(4, 0x04, 0x45b1, 0x81, 0x1f, exchangeKeyType, 0x03, exchangeKeyUsage, libPCSC.HelperClass.LoWord(0xc200), 0x0000, 0x0000, libPCSC.HelperClass.HexStringToByte("D2760000030102"), 0x01, libPCSC.HelperClass.StringToWHexValues(sHexCO + "-DF02-C200"), true);
                cis[5] = new ContainerInfo(5, 0x05, 0x45b1, 0x81, 0x1f, exchangeKeyType, 0x03, exchangeKeyUsage, libPCSC.HelperClass.LoWord(0x43b1), 0x0000, 0x0000, libPCSC.HelperClass.HexStringToByte("D2760000030102"), 0x01, libPCSC.HelperClass.StringToWHexValues(sHexCO + "-DF02-43B1"), true);
                cis[6] = new ContainerInfo(6, 0x06, 0x45b2, 0x85, 0x1f, exchangeKeyType, 0x03, exchangeKeyUsage, libPCSC.HelperClass.LoWord(0xc201), 0x0000, 0x0000, libPCSC.HelperClass.HexStringToByte("D2760000030102"), 0x01, libPCSC.HelperClass.StringToWHexValues(sHexCO + "-DF02-C201"), true);
                cis[7] = new ContainerInfo(7, 0x07, 0x0000, 0x84, 0x1f, signatureKeyType, 0x81, signatureKeyUsage, libPCSC.HelperClass.LoWord(0xc001), 0x0000, 0x0000, libPCSC.HelperClass.HexStringToByte("A000000167455349474E"), 0x01, libPCSC.HelperClass.StringToWHexValues(sHexCO + "-DF01-C001"), true);

                return cis;
            }
            else
            {
                // Major version 4 selects AIDCSP11 and any other version AIDCSP; the non-QUANEVIO
                // 4 branch below selects CSP.AIDCSP directly.
                string aid_csp = CSP.AIDCSP;
                if( myCard.getMajorVersion() == 3)
                    aid_csp = CSP.AIDCSP;
                else if( myCard.getMajorVersion() == 4)
                    aid_csp = CSP.AIDCSP11;
                if (myCard.IsQUANEVIO4Card)
                {
                    try
                    {
                        // The transaction holds the card across the whole sequence of selections
                        // and reads; the finally block ends it on every return, including early
                        // null returns and exceptions.
                        myCard.BeginTransaction();
                        if (!myCard.SelectMF().Success)
                            return null;
                        if (myCard.SelectApplicationbyAppID(aid_csp).Success)
                        {
                            if (myCard.SelectFilebyID(quanevioVFS.TSEC_System).Success)
                            {
                                MiniDriverContainerInfo[] myContainers = quanevioVFS.readContainerInfo(myCard);
                                int index = 0;
                                // Each container keeps its position in the list; one whose secret
                                // ID resolves to no secret leaves its slot null, so later slots do
                                // not shift.
                                foreach (MiniDriverContainerInfo info in myContainers)
                                {
                                    QUANEVIO_Secret ts = QUANEVIO_Secret.getSecret(info.myInfo.wQuanevioSecretID);
                                    if (ts != null)
                                    {
                                        cis[index] = new ContainerInfo(info, ts);
                                    }
                                    index++;
                                }
                                return cis;
                            }
                            else
                                return null;
                        }
                        else
                            return null;
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                    finally
                    {
                        myCard.EndTransaction();
                    }

                }
                else
                {
                    try
                    {
                        myCard.BeginTransaction();
                        if (myCard.SelectApplicationbyAppID(CSP.AIDCSP).Success)
                        {
                            if (myCard.SelectFilebyID(CSP.TSECMAPFILETCOS3).Success)
                            {
                                byte[] TSECMap = myCard.readBinaryFile().Response;
                                if (TSECMap == null)
                                    return null;
                                if (!myCard.SelectFilebyID(CSP.CMAPFILE).Success)
                                    return null;
                                byte[] CMAPMap = myCard.readBinaryFile().Response;
                                if (CMAPMap == null)
                                    return null;

                                // The TSEC map has a 2-byte header followed by whole entries of
                                // TSEC_SIZES bytes, and any remainder rejects the file. A map with
                                // more than 46 entries overruns cis inside the loop, and the catch
                                // turns that into null.
                                if (((TSECMap.Length - 2) % CSP.TSEC_SIZES) != 0)
                                    return null;
                                // 2 is offset of tsec file data
                                int TSECOFFSET = 2;
                                int iIndex = 0;
                                while (TSECOFFSET < TSECMap.Length)
                                {
                                    byte[] bTSEC = new byte[CSP.TSEC_SIZES];
                                    for (int b = 0; b < CSP.TSEC_SIZES; b++)
                                        bTSEC[b] = TSECMap[TSECOFFSET + b];
                                    cis[iIndex] = new ContainerInfo(bTSEC, iIndex);
                                    TSECOFFSET += CSP.TSEC_SIZES;
                                    iIndex++;
                                }

                                // Checked only after the TSEC entries are parsed; the map file has
                                // a 5-byte header followed by whole records.
                                if (((CMAPMap.Length - 5) % CSP.CMAP_SIZES) != 0)
                                    return null;

                                iIndex = 0;
                                int iCmapOffset = 5;

                                // Record i goes to every container whose Id equals i, which may be
                                // none or several. Example: a container with Id 2 takes the record
                                // at offset 5 + 2 * CMAP_SIZES, and containers whose Id has no
                                // record keep a null guid and zero flags.
                                while (iCmapOffset < CMAPMap.Length)
                                {
                                    foreach (ContainerInfo c in cis)
                                    {
                                        if (c != null && c.Id == iIndex)
                                            c.setCMapData(CMAPMap, iCmapOffset);
                                    }
                                    iCmapOffset += CSP.CMAP_SIZES;
                                    iIndex++;
                                }
                                return cis;
                            }
                            else if (myCard.SelectFilebyID(quanevioVFS.TSEC_System).Success)
                            {
                                // Cards without the TSEC map file fall back to the file-system
                                // container records, read as on QUANEVIO 4 cards but without
                                // selecting the MF first.
                                MiniDriverContainerInfo[] myContainers = quanevioVFS.readContainerInfo(myCard);
                                int index = 0;
                                foreach (MiniDriverContainerInfo info in myContainers)
                                {
                                    QUANEVIO_Secret ts = QUANEVIO_Secret.getSecret(info.myInfo.wQuanevioSecretID);
                                    if (ts != null)
                                    {
                                        cis[index] = new ContainerInfo(info, ts);
                                    }
                                    index++;
                                }
                                return cis;
                            }

                            else
                                return null;

                        }
                        else
                            return null;
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                    finally
                    {
                        myCard.EndTransaction();
                    }


                }
            }

        }

        /// <summary>
        /// Writes QUANEVIO specific container mapping file
        /// </summary>
        /// <param name="content">the byte array that should be written to the QUANEVIO_CSP specific TSECMAP file</param>
        /// <param name="myCard"></param>
        /// <returns></returns>
        public static bool WriteTSECMapFile(byte[] content, SmartCard myCard)
        {
            try
            {
                myCard.BeginTransaction();
                // The result of selecting the MF is not checked; only the three later steps decide
                // the return value, and the chain stops at the first one that fails.
                myCard.SelectMF();

                // The whole content is written from offset 0.
                if (myCard.SelectApplicationbyAppID(CSP.AIDCSP).Success
                    && myCard.SelectFilebyID(CSP.TSECMAPFILETCOS3).Success
                    && myCard.updateBinaryFile(content, 0).Success)
                    return true;
                else
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                myCard.EndTransaction();
            }
        }
        /// <summary>
        /// Reads QUANEVIO specific container mapping file
        /// </summary>
        /// <returns></returns>

        public static byte[] ReadTSECMapFile(SmartCard myCard)
        {
            // Uses the same version-based AID choice as readContainerInfo; returns the raw file
            // bytes, header included, or null on any failure or exception.
            string aid_csp = CSP.AIDCSP;
            if (myCard.getMajorVersion() == 3)
                aid_csp = CSP.AIDCSP;
            else if (myCard.getMajorVersion() == 4)
                aid_csp = CSP.AIDCSP11;
            if (myCard.IsQUANEVIO4Card)
            {
                try
                {
                    myCard.BeginTransaction();
                    if (!myCard.SelectMF().Success)
                        return null;
                    if (myCard.SelectApplicationbyAppID(aid_csp).Success)
                    {
                        if (myCard.SelectFilebyID(quanevioVFS.TSEC_System).Success)
                        {
                            return myCard.readBinaryFile().Response;
                        }
                        else
                            return null;
                    }
                    else
                        return null;
                }
                catch (Exception)
                {
                    return null;
                }
                finally
                {
                    myCard.EndTransaction();
                }
            }
            else
            {
                try
                {
                    myCard.BeginTransaction();
                    if (myCard.SelectApplicationbyAppID(CSP.AIDCSP).Success && myCard.SelectFilebyID(CSP.TSECMAPFILETCOS3).Success)
                    {
                        return myCard.readBinaryFile().Response;
                    }
                    else
                        return null;
                }
                catch (Exception)
                {
                    return null;
                }
                finally
                {
                    myCard.EndTransaction();

                }
            }
        }

        public static byte[] ReadCMAPFile(SmartCard myCard)
        {
            string aid_csp = CSP.AIDCSP;
            if (myCard.getMajorVersion() == 3)
                aid_csp = CSP.AIDCSP;
            else if (myCard.getMajorVersion() == 4)
                aid_csp = CSP.AIDCSP11;
            if (myCard.IsQUANEVIO4Card)
            {
                try
                {
                    myCard.BeginTransaction();
                    // The file-system layer reads the map itself; the transaction still wraps the
                    // call and is ended by finally.
                    return quanevioVFS.readCMAPFile(myCard);
                }
                catch (Exception)
                {
                    return null;
                }
                finally
                {
                    myCard.EndTransaction();

                }

            }
            else
            {
                try
                {
                    myCard.BeginTransaction();
                    if (myCard.SelectApplicationbyAppID(CSP.AIDCSP).Success)
                    {
                        // The TSEC map file must be selectable before the map file is read, so
                        // cards without it get null here.
                        if (myCard.SelectFilebyID(CSP.TSECMAPFILETCOS3).Success)
                        {
                            if (!myCard.SelectFilebyID(CSP.CMAPFILE).Success)
                                return null;
                            // Returns the raw bytes, including the 5-byte header that
                            // readContainerInfo skips.
                            return myCard.readBinaryFile().Response;
                        }
                        else
                            return null;
                    }
                    else
                        return null;
                }
                catch (Exception)
                {
                    return null;
                }
                finally
                {
                    myCard.EndTransaction();

                }


            }
        }
        /// <summary>
        /// Expects bData to hold a full record at iOffset. Copies the 80 name bytes and decodes
        /// both key sizes little-endian, so 0x00 and 0x08 at offsets 82 and 83 give 2048.
        /// </summary>
        public void setCMapData(byte[] bData, int iOffset)
        {
            guid = new byte[80];

            for (int i = 0; i < 80; i++)
                guid[i] = bData[i + iOffset];
            flags = bData[iOffset + CSP.CMAP_FLAGS];
            sigKeySize = MakeWord(bData[iOffset + 83], bData[iOffset + 82]);
            keyExchangeKeySize = MakeWord(bData[iOffset + 85], bData[iOffset + 84]);
        }
        /// <summary>
        /// Builds one map record. The name is copied to the start and zero-padded to 80 bytes, or
        /// rejected with null when it is longer. Enabled adds 1 and Default adds 2 to the flags
        /// byte, so both together give 3. Key sizes are stored low byte first, so 2048 becomes
        /// 0x00, 0x08.
        /// </summary>
        public static byte[] createContainerEntry(byte[] guid, short sigKeySize, short KeyexchangeKeySize, bool Enabled, bool Default)
        {
            byte[] result = new byte[CSP.CMAP_SIZES];
            if (guid.Length > 80)
                return null;
            guid.CopyTo(result, 0);
            if (Enabled)
                result[CSP.CMAP_FLAGS]++;
            if (Default)
                result[CSP.CMAP_FLAGS] += 0x02;
            result[82] = (byte)(sigKeySize & 0x00ff);
            result[83] = (byte)((sigKeySize >> 8) & 0x00ff);
            result[84] = (byte)(KeyexchangeKeySize & 0x00ff);
            result[85] = (byte)((KeyexchangeKeySize >> 8) & 0x00ff);
            return result;
        }

        /// <summary>
        /// Layout of a TSEC entry: byte 0 container number, 1-2 public key file, 3 key ID, 4
        /// algorithm, 5 type, 6 PIN, 7 usage, 8-9 certificate file, 10-11 private key file, 12-13
        /// key file, 15 AID length, with the AID from byte 16. File IDs are big-endian and byte 14
        /// is not read. Name and flags stay unset until setCMapData runs.
        /// </summary>
        public ContainerInfo(byte[] TSECMapEntry, int iIndex)
        {
            recordIDPublic = 0x0000;
            recordIDCert = 0x0000;
            tSECIndex = iIndex;
            id = TSECMapEntry[0];
            fileIDPublic = MakeWord(TSECMapEntry[1], TSECMapEntry[2]);
            keyID = TSECMapEntry[3];
            algoID = TSECMapEntry[4];
            type = TSECMapEntry[5];
            pinID = TSECMapEntry[6];
            keyUsage = TSECMapEntry[7];
            fileIDCert = MakeWord(TSECMapEntry[8], TSECMapEntry[9]);
            fileIDPrivate = MakeWord(TSECMapEntry[10], TSECMapEntry[11]);
            fileIDKeyD = MakeWord(TSECMapEntry[12], TSECMapEntry[13]);
            aid = new byte[TSECMapEntry[15]];
            for (int i = 0; i < aid.Length; i++)
                aid[i] = TSECMapEntry[16 + i];
        }
        
        /// <summary>
        /// Takes the first record of the certificate and public key files from the secret and uses
        /// the PIN ID as the container number. It copies the AID and the name so the new object
        /// holds its own arrays.
        /// </summary>
        public ContainerInfo(MiniDriverContainerInfo mcInfo, QUANEVIO_Secret ts)
        {
            tSECIndex = mcInfo.iIndex;
            id = mcInfo.myInfo.bPinID;
            fileIDPublic = (short)ts.dhPublicKey.FileID;
            keyID = ts.bKeyID;
            recordIDCert = ts.dhCertificate.Records[0];
            recordIDPublic = ts.dhPublicKey.Records[0];
            fileIDCert = (short)ts.dhCertificate.FileID;
            aid = new byte[ts.dhCertificate.AIDasBytes.Length];
            isECC = IsECC;
            ts.dhCertificate.AIDasBytes.CopyTo(aid, 0);
            guid = new byte[mcInfo.myCMAP.GUID.Length];
            mcInfo.myCMAP.GUID.CopyTo(guid, 0);
            flags = mcInfo.myCMAP.Flags;
        }
        /// <summary>
        /// Copies AID and Guid into new arrays, so later changes to the caller's arrays do not
        /// reach this object; both record IDs stay 0.
        /// </summary>
        public ContainerInfo(int iIndex, byte ID, short FileIDPublic, byte KeyID, byte AlgoID, byte Type, byte PinID, byte KeyUsage, short FileIDCert, short FileIDPrivate, short FileIDKeyD, byte[] AID, byte Flags, byte[] Guid, bool IsECC)
        {
            this.tSECIndex = iIndex;
            this.id = ID;
            this.fileIDPublic = FileIDPublic;
            this.keyID = KeyID;
            this.algoID = AlgoID;
            this.type = Type;
            this.pinID = PinID;
            this.keyUsage = KeyUsage;
            this.fileIDCert = FileIDCert;
            this.fileIDPrivate = FileIDPrivate;
            this.fileIDKeyD = FileIDKeyD;
            this.aid = new byte[AID.Length];
            this.isECC = IsECC;
            AID.CopyTo(this.aid, 0);
            this.guid = new byte[Guid.Length];
            Guid.CopyTo(this.guid, 0);
            this.flags = Flags;
        }
    }
}
