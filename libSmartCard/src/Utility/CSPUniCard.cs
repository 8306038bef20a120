/*
 * Edits the CSP data kept on a smart card: the CMAP container map, the TSEC map file, the cardcf,
 * cardid and cardapps files, and the per-container link files in the mscp directory. Most
 * card-touching methods open a transaction, work through quanevioVFS or direct select/read/write
 * calls, and end the transaction in a finally block, so it is released on every exit, including
 * early returns and caught exceptions. Those with a try block turn failures into false, null or
 * silence rather than throwing. The XOR helpers build and check 8-byte command blocks whose last
 * byte is a checksum over a fixed 4-byte prefix and the first seven bytes.
 */
namespace libSmartCard.Utility
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using libPCSC;
    using System.Security.Cryptography;
    using System.IO;
    using System.Security.Cryptography.X509Certificates;
    using static libSmartCard.Utility.CSPUniCard;

    public class CSPUniCard : CSP
    {
        /// <summary>
        /// Offset, within a CMAP entry's raw data, of the byte that setDefaultContainer raises or
        /// lowers by 2.
        /// </summary>
        public static int CMAP_FLAGS = 0x50;
        public static int CMAP_SIZES = 0x56;
        public static int TSEC_SIZES = 0x20;
        /// <summary>
        /// File ID of the TSEC map, selected inside the CSP11 application before it is read or
        /// written.
        /// </summary>
        public static string TSECMAPFILE = "8041";
        public static string TSECCFG = "8045";
        /// <summary>
        /// One shared generator supplies the random bytes of both GAKP command blocks.
        /// </summary>
        private static readonly Random random = new Random();
        /// <summary>
        /// Keeps every plain file plus every entry whose directory name equals NAME_MSCP, whether
        /// or not that entry is itself a directory, and returns their file names. Any exception
        /// yields null, and the transaction is still ended.
        /// </summary>
        public static string[] ListCSPFiles(SmartCard myCard)
        {
            try
            {
                myCard.BeginTransaction();

                List<string> rslt = new List<string>();
                List<FileEntry> lFiles = quanevioVFS.ListAllFileEntries(myCard);
                foreach (FileEntry fe in lFiles)
                    if (fe.isDirectory == false || fe.Dirname == quanevioVFS.NAME_MSCP)
                        rslt.Add(fe.Filename);

                return rslt.ToArray();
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
    
        /// <summary>
        /// Accepts only an 8-byte command block whose last byte equals the XOR of "QUANEVIO" followed
        /// by bytes 0..6. Any other length fails before indexing, so a short array cannot throw
        /// here.
        /// </summary>
        public static bool checkXOR(byte[]bValue)
        {
            if (bValue.Length != 8)
                return false;

            // Byte 7 holds the expected checksum; only bytes 0 to 6 enter the XOR, exactly as in
            // genXOR.
            byte bXOR = bValue[7];

            // The 11-byte buffer is the four ASCII bytes of "QUANEVIO" followed by the seven data
            // bytes. It must match genXOR exactly, or freshly built blocks will fail the check.
            byte[] bOut = new byte[11];

            // The four prefix bytes are the ASCII letters T, C, O and S, which XOR together to
            // 0x0B, so the checksum equals 0x0B XOR bytes 0 to 6.
            bOut[0] = Encoding.ASCII.GetBytes("T")[0];
            bOut[1] = Encoding.ASCII.GetBytes("C")[0];
            bOut[2] = Encoding.ASCII.GetBytes("O")[0];
            bOut[3] = Encoding.ASCII.GetBytes("S")[0];
            bOut[4] = bValue[0];
            bOut[5] = bValue[1];
            bOut[6] = bValue[2];
            bOut[7] = bValue[3];
           bOut[8] = bValue[4];
           bOut[9] = bValue[5];
            bOut[10] = bValue[6];

            byte bRC = 0;

             foreach (byte bEntry in bOut)
                bRC ^= bEntry;

           if (bRC  == bXOR)
                return true;

            return false;

        }

        /// <summary>
        /// Computes the byte checkXOR expects from the first seven bytes and ignores any later
        /// ones, so a full 8-byte block can be passed before byte 7 is filled. Input shorter than
        /// seven bytes gives 0. Example: bytes 10 20 30 00 00 00 02 give 0x0B^0x10^0x20^0x30^0x02 =
        /// 0x09.
        /// </summary>
        public static byte genXOR(byte[] bConfig)
        {
            if (bConfig.Length < 7)
                return 0;

            byte[] bOut = new byte[11];

            bOut[0] = Encoding.ASCII.GetBytes("T")[0];
            bOut[1] = Encoding.ASCII.GetBytes("C")[0];
            bOut[2] = Encoding.ASCII.GetBytes("O")[0];
            bOut[3] = Encoding.ASCII.GetBytes("S")[0];
            bOut[4] = bConfig[0];
            bOut[5] = bConfig[1];
            bOut[6] = bConfig[2];
            bOut[7] = bConfig[3];
            bOut[8] = bConfig[4];
            bOut[9] = bConfig[5];
            bOut[10] = bConfig[6];

            byte bRC = 0;

            foreach (byte bEntry in bOut)
                bRC ^= bEntry;

            return bRC;

        }
       
      //   [0-2] Identisch zum AUTHENTICATE-Befehl des microcontrollers
      //[3-(5-n)] wird ignoriert
      //[(5-n) - 5] die Anzahl der Bytes des Passwortes
      //[6]    der Mode.
      //[7]    XOR-Pr üfsumme über die Befehlsdaten
      //     +“QUANEVIO“

        public static byte[] ActivateGAKP()
        {
            // Bytes 0 to 2 are random in 0 to 254, since Random.Next excludes its upper bound.
            // Bytes 3 to 5 are zero, byte 6 is mode 2 and byte 7 is the checksum, so checkXOR
            // accepts the block. The random bytes change the block and its checksum on each call.
            byte[] bValue = new byte[8]; 
            bValue[0] = (byte)random.Next(0xff);
            bValue[1] = (byte)random.Next(0xff);
            bValue[2] = (byte)random.Next(0xff);
            bValue[3] = 0;
            bValue[4] = 0;
            bValue[5] = 0;
            bValue[6] = 2;
            bValue[7] = genXOR(bValue);

            return bValue;
        }

        public static byte[] DeactivateGAKP()
        {
            // Same layout as ActivateGAKP, but with mode 1 in byte 6.
            byte[] bValue = new byte[8];
            bValue[0] = (byte)random.Next(0xff);
            bValue[1] = (byte)random.Next(0xff);
            bValue[2] = (byte)random.Next(0xff);
            bValue[3] = 0;
            bValue[4] = 0;
            bValue[5] = 0;
            bValue[6] = 1;
            bValue[7] = genXOR(bValue);

            return bValue;
        }

        /// <summary>
        /// Clears and resets the CMAP file
        /// </summary>
        /// <param name="myCard"></param>
        /// <returns></returns>
        public static bool ResetCMapFile(SmartCard myCard)
        {
            // Selects the CSP11 application, then the CMAP file in it, reads the whole file,
            // parses it, clears it and writes the serialized result back. Any failed step or
            // exception gives false. Returns from inside the try still run the finally that ends
            // the transaction.
            try
            {
                myCard.BeginTransaction();

                if (myCard.SelectApplicationbyAppID(CSP.AIDCSP11).Success == false)
                    return false;

                if (myCard.SelectFilebyID(CSP.CMAPFILE).Success == false)
                    return false;

                CardResponse cr = myCard.readBinaryFile();

                // A successful response without data counts as failure, so the parser is never
                // handed null.
                if (cr.Success == false || cr.Response == null)
                    return false;

                serializedCardCMAPData cd = new serializedCardCMAPData(cr.Response);

                cd.Clear();

                if (myCard.writeBinaryFile(cd.Serialize()).Success == false)
                    return false;

                return true;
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
        /// Clears and resets the CSP File
        /// </summary>
        /// <param name="myCard"></param>
        /// <returns></returns>
        public static bool ResetTSECMapFile(SmartCard myCard)
        {
            // Same sequence as ResetCMapFile, but on the TSEC map file, whose parser also receives
            // the card.
            try
            {
                myCard.BeginTransaction();

                if (myCard.SelectApplicationbyAppID(CSP.AIDCSP11).Success == false)
                    return false;

                if (myCard.SelectFilebyID(TSECMAPFILE).Success == false)
                    return false;

                CardResponse cr = myCard.readBinaryFile();

                if (cr.Success == false || cr.Response == null)
                    return false;

                serializedCardCSPData cd = new serializedCardCSPData(cr.Response, myCard);

                cd.Clear();

                if (myCard.writeBinaryFile(cd.Serialize()).Success == false)
                    return false;

                return true;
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
        /// Makes the given container idx the only default container
        /// </summary>
        /// <param name="iIndex"></param>
        /// <param name="myCard"></param>
        /// <returns></returns>
        public static bool setDefaultContainer(int iIndex, SmartCard myCard)
        {
            // The value 2 in an entry's flags marks the default container. The chosen entry gains
            // it, every other entry loses it, and then the whole CMAP is written back.
            try
            {
                myCard.BeginTransaction();

                byte[] bData = quanevioVFS.readCMAPFile(myCard);

                serializedCardCMAPData cmapData = new serializedCardCMAPData(bData);

                // An index at or past the entry count gives false before anything is written. A
                // negative index passes this check, matches no entry and so clears the bit on
                // every entry.
                if (cmapData.Entries.Length <= iIndex)
                    return false;

                for (int i = 0; i < cmapData.Entries.Length; i++)
                {
                    if (i == iIndex)
                    {
                        // The test reads the Flags property while the change goes to the byte at
                        // offset CMAP_FLAGS. Adding 2 only after the bit is found clear, and
                        // subtracting 2 only after it is found set, confines the change to that
                        // bit as long as both reflect the same byte: 0x01 becomes 0x03 here, and
                        // 0x03 on another entry becomes 0x01.
                        if ((cmapData.Entries[i].Flags & 2) == 0) // Not defaultcontainer ?
                            cmapData.Entries[i].CMAPData[CMAP_FLAGS] += 2;

                    }
                    else
                    {
                        if ((cmapData.Entries[i].Flags & 2) != 0) // defaultcontainer ?
                            cmapData.Entries[i].CMAPData[CMAP_FLAGS] -= 2;
                    }
                }

                return quanevioVFS.writeCMAPFile(myCard, cmapData.Serialize());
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
        /// Removes all information about the given container from both CSP (TSEC) and CMAP files
        /// </summary>
        /// <param name="cInfo"></param>
        /// <param name="myCard"></param>
        public static void invalidateContainer(MiniDriverContainerInfo cInfo, SmartCard myCard)
        {
            // Delegates with bDeleteAll false and drops the boolean result, so callers of this
            // overload cannot see a failure.
            invalidateContainer(cInfo.iIndex, myCard, false);
        }

        /// <summary>
        /// Removes entry iIndex from the TSEC map and writes that file back before touching the
        /// CMAP. Because of this order, a failure in the CMAP step leaves the TSEC map already
        /// changed while the CMAP still holds the entry.
        /// </summary>
        public static bool invalidateContainer(int iIndex, SmartCard myCard, bool bDeleteAll)
        {
            try
            {
                myCard.BeginTransaction();

                if (myCard.SelectApplicationbyAppID(CSP.AIDCSP11).Success == false)
                    return false;

                if (myCard.SelectFilebyID(TSECMAPFILE).Success == false)
                    return false;

                CardResponse cr = myCard.readBinaryFile();

                if (cr.Success == false || cr.Response == null)
                    return false;

                serializedCardCSPData cd = new serializedCardCSPData(cr.Response, myCard);

                if (cd.DeleteEntry(iIndex) == false)
                    return false;

                // Selection is rebuilt from the master file down to the TSEC map, so the write
                // goes to that file even if the current selection moved after the read.
                myCard.SelectMF();

                if (myCard.SelectApplicationbyAppID(CSP.AIDCSP11).Success == false)
                    return false;

                if (myCard.SelectFilebyID(TSECMAPFILE).Success == false)
                    return false;

                if (myCard.writeBinaryFile(cd.Serialize()).Success == false)
                    return false;

                // The CMAP is read and written through quanevioVFS rather than direct select
                // calls; a null read gives false.
                byte[] cmapraw = quanevioVFS.readCMAPFile(myCard);

                if (cmapraw == null)
                    return false;

                serializedCardCMAPData cmap_cd = new serializedCardCMAPData(cmapraw);

                if (cmap_cd.DeleteEntry(iIndex) == false)
                    return false;

                return quanevioVFS.writeCMAPFile(myCard, cmap_cd.Serialize());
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
        /// Treats bytes 2-3 and 4-5 of cardcf as two 16-bit counters with the high byte at the
        /// higher offset. It increments each, sets byte 0 to 1, keeps byte 1 and writes the file
        /// back. Example: 05 00 becomes 06 00, FF 00 becomes 00 01, and FF FF wraps to 00 00.
        /// </summary>
        public static bool updateCacheFile(SmartCard myCard)
        {
       //     Cache File cardcf

            try
            {
                myCard.BeginTransaction();

                byte[] bRaw = quanevioVFS.readFile(myCard, "", "cardcf");

                // A missing or shorter file is replaced by six zero bytes, so shorter content is
                // discarded and both counters restart at 1.
                if (bRaw == null || bRaw.Length < 6)
                    bRaw = new byte[6];

                if (bRaw != null)
                {
                    short sValue2 = HelperClass.MakeWord(bRaw[3], bRaw[2]);
                    short sValue1 = HelperClass.MakeWord(bRaw[5], bRaw[4]);

                    sValue1 += 1;
                    sValue2 += 1;

                    bRaw[0] = 1;

                    bRaw[3] = HelperClass.HiByte(sValue2);
                    bRaw[2] = HelperClass.LoByte(sValue2);

                    bRaw[5] = HelperClass.HiByte(sValue1);
                    bRaw[4] = HelperClass.LoByte(sValue1);

                    return quanevioVFS.updateFile(myCard, "", "cardcf", bRaw);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                myCard.EndTransaction();
            }

            // Reached only after an exception, because the normal path returns inside the try.
            return false;
        }

        /// <summary>
        /// Create the kxcXX or kscXX file
        /// </summary>
        /// <param name="myCard"></param>
        /// <param name="cInfo"></param>
        public static bool createLinkFile(SmartCard myCard, MiniDriverContainerInfo cInfo, int size)
        {
            // Opens no transaction of its own. The file is created in mscp with the container info
            // and size, then passed to updateFile with null data. A null result from creation
            // gives false.
            string linkFileName = createLinkFileName(cInfo);

            if (linkFileName == "")
                return false;

            FileEntry fe = quanevioVFS.createFile(myCard, "mscp", linkFileName, FileAccessRigths.EveryoneReadUserWriteAc, false, cInfo, size);

            if (fe == null)
                return false;

            return quanevioVFS.updateFile(myCard, fe, null);
        }

        /// <summary>
        /// Removes the link file fom the mscp directory
        /// </summary>
        /// <param name="myCard"></param>
        /// <param name="cInfo"></param>
        public static void deleteLinkFile(SmartCard myCard, MiniDriverContainerInfo cInfo)
        {
            // Any exception is swallowed, and nothing reports whether the file was removed.
            try
            {
                myCard.BeginTransaction();

                string linkFileName = createLinkFileName(cInfo);

                quanevioVFS.deleteFile(myCard, "mscp", linkFileName);
            }
            catch (Exception)
            {
            }
            finally
            {
                myCard.EndTransaction();
            }
        }

        /// <summary>
        /// Uses kxc when the container's key-exchange key size is above zero and ksc otherwise,
        /// followed by the index in at least two digits. Example: index 3 with a key-exchange key
        /// gives kxc03, index 12 without one gives ksc12, and index 100 gives three digits.
        /// </summary>
        private static string createLinkFileName(MiniDriverContainerInfo cInfo)
        {
            string linkFileName = "";
            if (cInfo.myCMAP.KeyExKeySizeBits > 0)
                linkFileName += "kxc";
            else
                linkFileName += "ksc";

            linkFileName += cInfo.iIndex.ToString("00");

            return linkFileName;
        }

        /// <summary>
        /// Reset the card id file "cardid"
        /// </summary>
        /// <param name="myCard"></param>
        /// <returns></returns>
        public static void ResetCardIDFile(SmartCard myCard)
        {
            // Gets or creates cardid and fills it with the card number as hex. An odd-length
            // number gets a trailing 0 so it splits into whole bytes, and then it is left-padded
            // with zeros to 32 hex digits, or 16 bytes. Example: 12345 becomes 123450, then 26
            // zeros plus 123450. Longer numbers stay unpadded. Errors are swallowed.
            try
            {
                myCard.BeginTransaction();

                //     Cache File cardid
                FileEntry f = quanevioVFS.getEntry(myCard, "", "cardid", false);

                if (f == null)
                    f = quanevioVFS.createFile(myCard, "", "cardid", FileAccessRigths.EveryoneReadUserWriteAc, false);

                if (f != null)
                {
                    string serno = myCard.getCardNumber();

                    if ((serno.Length % 2) != 0)
                        serno += "0";

                    serno = serno.PadLeft(32, '0');

                    byte[] bRaw = HelperClass.HexStringToByte(serno);

                    quanevioVFS.updateFile(myCard, f, bRaw);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                myCard.EndTransaction();
            }
        }

        internal static void ResetCardCF(SmartCard myCard)
        {
            try
            {
                myCard.BeginTransaction();

                //     Cache File cardcf
                FileEntry f = quanevioVFS.getEntry(myCard, "", "cardcf", false);

                if (f == null)
                    f = quanevioVFS.createFile(myCard, "", "cardcf", FileAccessRigths.EveryoneReadUserWriteAc, false);

                if (f != null)
                {
                    // Six zero bytes match the length updateCacheFile expects, so its next run
                    // sets byte 0 to 1 and both counters to 1.
                    byte[] bRaw = new byte[6];

                    quanevioVFS.updateFile(myCard, f, bRaw);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                myCard.EndTransaction();
            }
        }

        internal static void ResetCardApps(SmartCard myCard)
        {
            try
            {
                myCard.BeginTransaction();

                //     Cache File cardapps
                FileEntry f = quanevioVFS.getEntry(myCard, "", "cardapps", false);

                if (f == null)
                    f = quanevioVFS.createFile(myCard, "", "cardapps", FileAccessRigths.EveryoneReadUserWriteAc, false);

                if (f != null)
                {
                    // The cardapps file is reset to a single zero byte.
                    byte[] bRaw = new byte[1];
                    quanevioVFS.updateFile(myCard, f, bRaw);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                myCard.EndTransaction();
            }
        }

        internal static void ResetMSCPDir(SmartCard myCard)
        {
            try
            {
                myCard.BeginTransaction();

                FileEntry f = quanevioVFS.getEntry(myCard, "", "mscp", true);

                if (f == null)
                {
                    // A newly created entry is marked as a directory before updateFile writes it.
                    // An existing entry goes to updateFile with null data and its flags untouched.
                    f = quanevioVFS.createFile(myCard, "", "mscp", FileAccessRigths.EveryoneReadUserWriteAc, false);
                    if (f != null)
                        f.Flags = (byte)quanevioVFS.FLAG_VFS_FILE_DIRECTORY;
                }

                if (f != null)
                    quanevioVFS.updateFile(myCard, f, null);
            }
            catch (Exception)
            {
            }
            finally
            {
                myCard.EndTransaction();
            }
        }

        public static MiniDriverContainerInfo[] getContainerInfo (SmartCard myCard, serializedCardCSPData sCSP, CMAPEntry[] cmapList)
        {
            try
            {
                // Both paths return 46 slots. The i-th entry of sCSP.cci is paired with the i-th
                // CMAP entry and index i, stopping at the shorter list, and unused slots stay
                // null. Example: 3 containers and 5 CMAP entries fill slots 0 to 2. More than 46
                // pairs throw, and the catch then returns 46 nulls, dropping the slots already
                // filled.
                MiniDriverContainerInfo[] rslt = new MiniDriverContainerInfo[46];

                int count = 0;
                foreach (CardContainerInfo ccInfo in sCSP.cci)
                {
                    if (count >= cmapList.Length)
                        break;

                    rslt[count] = new MiniDriverContainerInfo(ccInfo, cmapList[count], count);
                    
                    count++;
                }

                return rslt;
            }
            catch (Exception)
            {
                return new MiniDriverContainerInfo[46];
            }
        }
    }
}
