/*
 * Manages the CSP application on a smart card. It maps the card's hex file IDs to file names for
 * listing and deleting, and builds file blobs with a five-byte header. It tracks key containers
 * through two linked files: the CMAP file (a five-byte header, then 86-byte entries) and a TSEC
 * map (a two-byte header, then 32-byte records whose first byte holds a CMAP slot). Every
 * card-touching method except deleteLinkFile opens a transaction and closes it in finally. Each
 * selects the AIDCSP application first, and card errors and exceptions come back as false, -1 or
 * null instead of being thrown.
 */
using libPCSC;
using libSmartCard.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace libSmartCard.Utility
{
    /// <summary>
    /// Entrypoint for access to Microsoft Account Portrait Card FIles.
    /// </summary>
    public class CSP
    {
        /// <summary>
        /// Shared generator used only by the fallback path in createContainerName.
        /// </summary>
        private static readonly Random random = new Random();

        /// <summary>
        /// Resets a Microsoft Account Portrait Card Art to it's initial state.
        /// </summary>
        /// <param name="myCard">Connection of a SmartCard, that must be a Microsoft Account Portrait Card.</param>
        /// <returns>true if succeeded, otherwise false.</returns>
        public static bool cleanUp(SmartCard myCard)
        {
            // Stays false unless SendCommands succeeds. Any exception, including one from the
            // cardapps rewrite that runs after SendCommands, sets it back to false in the catch.
            bool bRetval = false;
            // CardID ersetzen Challenge
            try
            {
                // The card number becomes the %%CardID%% value in the last command of the reset
                // script.
                string sCardID = myCard.getCardNumber();
                // An odd-length number gets a trailing "0" so that it forms whole hex bytes; for
                // example "12345" becomes "123450".
                if (sCardID.Length % 2 != 0) { sCardID += "0"; }
                // PadLeft brings the value to 32 hex characters (16 bytes), so "123450" gets 26
                // leading zeros. A number that is already longer than 32 characters is left
                // unchanged by PadLeft.
                sCardID = sCardID.PadLeft(32, '0');
                // Clone copies the static template array, so the Replace results land in the copy
                // and ResetCommands keeps its placeholders for the next call.
                string[] commands = (string[])ResetCommands.Clone();
                commands[commands.Length - 1] = commands[commands.Length - 1].Replace("%%CardID%%", sCardID);

                // Selbst erzeugten CSPData stehen hier als Platzhalter
                serializedCardCSPData scsp = new serializedCardCSPData(null, myCard);
                // The serialized data is built for this card and turned into a hex string of two
                // characters per byte.
                string sCSPData = HelperClass.HexValuesToHexString(scsp.Serialize());
                // Above 508 hex characters (254 bytes) the data is split. The first 508 characters
                // fill the %%sCSPData%% slot of element 3 and the rest fill %%sCSPData2%% in
                // element 4; for example, 600 characters give a 508-character part and a
                // 92-character part.
                if (sCSPData.Length > 508)
                {
                    string sCSPData1 = sCSPData.Substring(0, 508);
                    string sCSPData2 = sCSPData.Substring(508);
                    commands[3] = commands[3].Replace("%%sCSPData%%", sCSPData1);
                    commands[4] = commands[4].Replace("%%sCSPData2%%", sCSPData2);
                }

                // The transaction starts only after the command list is built; finally ends it on
                // every path.
                myCard.BeginTransaction();
                // The return value of CSPUniCard.ResetTSECMapFile is not checked, so only
                // SendCommands decides bRetval.
                CSPUniCard.ResetTSECMapFile(myCard);
                SmartAPDU api = new SmartAPDU(commands, myCard);
                bRetval = api.SendCommands(true);

                // CSP-Cardapps wieder zurücksetzen
                FileEntry feCardApps = quanevioVFS.createFile(myCard, "mscp", "cardapps", FileAccessRigths.EveryoneReadUserWriteAc, false, null, 13);
                byte[] bCardApps = { 0, 8, 4, 53, 0, 109, 115, 99, 112, 0, 0, 0, 0 };
                // FileSize is set to the length of bCardApps again before updateFile writes the
                // content.
                feCardApps.FileSize = 13; // =13
                quanevioVFS.updateFile(myCard, feCardApps, bCardApps);
            }
            catch (Exception)
            {
                bRetval = false;
            }
            finally
            {
                myCard.EndTransaction();
            }
            return bRetval;
        }
        /// <summary>
        /// Creates a linkfile at the given path with given LINK-AID and linked File-ID.
        /// </summary>
        /// <param name="myCard">Connection of a SmartCard.</param>
        /// <param name="LinkID">The absolute DED Path for the LINK file</param>
        /// <param name="AID">The AID where the File shall be linked.</param>
        /// <param name="FID">The File-ID of the linked File in this application.</param>
        /// <returns>true if succeeded, otherwise false.</returns>
        public static bool createLinkFile(SmartCard myCard, short LinkID, byte[] AID, short FID)
        {
            // The transaction starts inside the try. Each early return false still passes through
            // finally, which ends the transaction.
            try
            {

            myCard.BeginTransaction();
            // The application selected is always AIDCSP. The AID parameter is only written as data
            // into the link file.
            if (!myCard.SelectApplicationbyAppID(AIDCSP).Success) { return false; }

            // PIN-Protected-File
            int fcpLen = 7 + AID.Length;
            // The link data has the five-byte header shape that createCSPFile builds: two length
            // bytes, type, rights and a zero byte. The FID follows high byte first, then the AID
            // bytes. The length bytes are fixed at 0 and 9, which is 2 FID bytes plus a 7-byte
            // AID.
            byte[] fcpCmd = new byte[fcpLen];
            fcpCmd[0] = 0;
            fcpCmd[1] = 9;
            fcpCmd[2] = 1;
            fcpCmd[3] = 0x3d;
            fcpCmd[4] = 0;
            // Example: FID 0x1234 puts 0x12 at offset 5 and 0x34 at offset 6. With a 7-byte AID
            // the array is 14 bytes long.
            fcpCmd[5] = (byte)((FID >> 8) & 0xFF);
            fcpCmd[6] = (byte)(FID & 0xFF);
            // The AID is copied from offset 7 onward. A null AID already throws at the length
            // calculation above, and the catch returns false.
            for (int i = 7; i < fcpCmd.Length; i++)
            {
                fcpCmd[i] = AID[i - 7];
            }

            // A new file is created from the fixed FCP template below only when LinkID cannot be
            // selected. An existing file is reused and overwritten by the write at the end.
            if (!myCard.SelectFilebyID(LinkID).Success)
            {
                // Use QUANEVIO 3 Version 
                byte[] fcp = { 0x62, 0x29, 0x80, 0x02, 0x00, 0x0E, 0x82, 0x01, 0x01, 0x83, 0x02, 0x11, 0x00, 0x88, 0x00, 0x8A,
                        0x01, 0x05, 0xAB, 0x17, 0x84, 0x01, 0xB0, 0x84, 0x01, 0xB1, 0x84, 0x01, 0xD6, 0x84, 0x01, 0xD7, 0x84,
                        0x01, 0xE4, 0x84, 0x01, 0xA0, 0x84, 0x01, 0xA1, 0x90, 0x00

                }; // LINKID!
                // Bytes 11 and 12 of the template are replaced by LinkID, high byte first, so the
                // created file gets the requested ID. The rest of the template stays fixed.
                fcp[11] = (byte)((LinkID >> 8) & 0xFF);
                fcp[12] = (byte)(LinkID & 0xFF);

                FCP fcpA = new FCP_QUANEVIO3(fcp);
                if (!myCard.createFile(fcpA).Success)
                {
                    return false;
                }

                // The new file is selected again so that it is the target of the write that
                // follows.
                if (!myCard.SelectFilebyID(LinkID).Success)
                {
                    return false;
                }
            }

            // The write follows the selection of LinkID, whether that file already existed or was
            // just created.
            if (!myCard.writeBinaryFile(fcpCmd).Success) { return false; }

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
        /// Deletes a LINKC-file at the given path.
        /// </summary>
        /// <param name="myCard">Connection of a SmartCard.</param>
        /// <param name="LinkID">The File-ID of the LINK-File.</param>
        /// <returns>true if succeeded, otherwise false.</returns>
        public static bool deleteLinkFile(SmartCard myCard, short LinkID)
        {
            // Runs without its own transaction, unlike the other card methods here, so the
            // application select and the delete are two separate card calls.
            if (!myCard.SelectApplicationbyAppID(AIDCSP).Success) { return false; }
            return myCard.deleteFile(LinkID).Success;
        }
        /// <summary>
        /// Returns a String[]-Array of all CSP files that can be deleted.
        /// </summary>
        /// <param name="myCard">Connection of a SmartCard.</param>
        /// <returns>File-Names of all files that are deleteable.</returns>
        public static string[] ListDeleteableCSPFiles(SmartCard myCard)
        {
            List<string> list = new List<string>();
            // A null from ListCSPFiles, its failure result, becomes an empty list here, so this
            // method returns an empty array instead of null.
            list.AddRange(CSP.ListCSPFiles(myCard) ?? new string[0]);
            // The four names removed are the ones ListCSPFiles maps from 8003, 8001, 8002 and
            // 0002. List.Remove drops only the first match and ignores a name that is not present.
            list.Remove("cardid");
            list.Remove("cardcf");
            list.Remove("cardapps");
            list.Remove("cmapfile");
            return list.ToArray();
        }
        /// <summary>
        /// Creates an empty CSP-File as byte-Array with length='iSize', Type='Type' and Rights='Rights'.
        /// </summary>
        /// <param name="iSize"></param>
        /// <param name="Type"></param>
        /// <param name="Rights"></param>
        /// <returns></returns>
        public static byte[] createEmptyCSPFile(int iSize, byte Type, byte Rights)
        {
            // The payload is zero-filled. For example, iSize 3, Type 1 and Rights 0x3D give the 8
            // bytes 0, 3, 1, 0x3D, 0, 0, 0, 0 through createCSPFile. A negative iSize throws from
            // the array allocation.
            byte[] bData = new byte[iSize];
            return createCSPFile(bData, Type, Rights);
        }
        /// <summary>
        /// Creates an CSP-File as byte-Array with type='Type', Rights='Rights' and initial data from Data-Array.
        /// </summary>
        /// <param name="bData"></param>
        /// <param name="Type"></param>
        /// <param name="Rights"></param>
        /// <returns></returns>
        public static byte[] createCSPFile(byte[] bData, byte Type, byte Rights)
        {
            int iLen = 0;
            // A null bData is treated as an empty payload, which gives a five-byte header and
            // nothing after it.
            if (bData != null) { iLen = bData.Length; }
            // Bytes 0 and 1 hold the payload length, high byte then low. Byte 2 holds the type,
            // byte 3 the rights, byte 4 stays zero, and the payload starts at byte 5. For example,
            // payload AA BB with Type 1 and Rights 0x3D gives 00 02 01 3D 00 AA BB.
            byte[] bCSPFile = new byte[5 + iLen];
            bCSPFile[0] = HelperClass.HiByte(iLen);
            bCSPFile[1] = HelperClass.LoByte(iLen);
            bCSPFile[2] = Type;
            bCSPFile[3] = Rights;
            if (iLen > 0)
            {
                for (int i = 0; i < bData.Length; i++)
                {
                    bCSPFile[i + 5] = bData[i];
                }
            }
            return bCSPFile;
        }
        /// <summary>
        /// Returns a String[]-Array of all files within the Microsoft AID.
        /// </summary>
        /// <param name="myCard">Connection of a SmartCard.</param>
        /// <returns>File-Names of all CSP files.</returns>
        public static string[] ListCSPFiles(SmartCard myCard)
        {
            try
            {
                // The transaction covers the select and the listing. finally ends it on the early
                // return null as well.
                myCard.BeginTransaction();
                if (!myCard.SelectApplicationbyAppID(AIDCSP).Success) { return null; }
                // Each entry is a file ID as a hex string, such as "8001". The loop translates IDs
                // to names, and DeleteCSPFiles translates them back.
                string[] sAllFiles = myCard.ListFiles();
                List<string> sFiles = new List<string>();
                foreach (string s in sAllFiles)
                {
                    // IDs starting with 80 are listed only for 8001, 8002 and 8003. Any other 80xx
                    // ID is dropped from the result.
                    if (s.StartsWith("80"))
                    {
                        if (s == "8003")
                        {
                            sFiles.Add("cardid");
                        }
                        else if (s == "8001")
                        {
                            sFiles.Add("cardcf");
                        }
                        else if (s == "8002")
                        {
                            sFiles.Add("cardapps");
                        }
                    }
                    else if (s == "0001")
                    {
                        sFiles.Add("msoots");
                    }
                    else if (s == "0002")
                    {
                        sFiles.Add("cmapfile");
                    }
                    else if (s == "0003")
                    {
                        sFiles.Add("mscerts");
                    }
                    else if (s == "0004")
                    {
                        sFiles.Add("msigtf");
                    }
                    else if (s.StartsWith("11"))
                    {
                        // The two-digit prefix is swapped for a name prefix and the rest is kept:
                        // "1102" becomes "kxc02", and "1201" in the next branch becomes "ksc01".
                        sFiles.Add("kxc" + s.Substring(2));
                    }
                    else if (s.StartsWith("12"))
                    {
                        sFiles.Add("ksc" + s.Substring(2));
                    }
                    else if (s != "5345")
                    {
                        sFiles.Add(s);
                    }
                }
                return sFiles.ToArray();
            }
            catch (Exception)
            {
                // On any exception, null is returned rather than an empty array.
                // ListDeleteableCSPFiles takes null as an empty list.
                return null;
            }
            finally
            {
                myCard.EndTransaction();
            }
        }
        /// <summary>
        /// Deletes an array of CSP files from an Microsoft Account Portrait Card.
        /// </summary>
        /// <param name="myCard">Connection to the SmartCard.</param>
        /// <param name="sFiles">String-Array of CSP-Files that shall be deleted.</param>
        public static void DeleteCSPFiles(SmartCard myCard, string[] sFiles)
        {
            try
            {
                myCard.BeginTransaction();
                if (!myCard.SelectApplicationbyAppID(AIDCSP).Success) { return; }
                // The null check comes after the select, so a null array still opens the
                // transaction and selects the application before returning.
                if (sFiles == null) { return; }
                foreach (string s in sFiles)
                {
                    // Names are mapped back to file IDs, mirroring ListCSPFiles. "kxc02" becomes
                    // "1102", "ksc01" becomes "1201", and an unrecognised name is used as the ID
                    // unchanged.
                    string sFile = "";
                    if (s == "cardid")
                    {
                        sFile = "8003";
                    }
                    else if (s == "cardcf")
                    {
                        sFile = "8001";
                    }
                    else if (s == "cardapps")
                    {
                        sFile = "8002";
                    }
                    else if (s == "msoots")
                    {
                        sFile = "0001";
                    }
                    else if (s == "cmapfile")
                    {
                        sFile = "0002";
                    }
                    else if (s == "mscerts")
                    {
                        sFile = "0003";
                    }
                    else if (s == "msigtf")
                    {
                        sFile = "0004";
                    }
                    else if (s.StartsWith("kxc"))
                    {
                        sFile = "11" + s.Substring(3);
                    }
                    else if (s.StartsWith("ksc"))
                    {
                        sFile = "12" + s.Substring(3);
                    }
                    else { sFile = s; }

                    // Each delete result is ignored, so a failed delete does not stop the
                    // remaining ones. An exception ends the loop and is swallowed by the empty
                    // catch.
                    myCard.deleteFile(sFile);
                }
            }
            catch (Exception)
            { }
            finally
            {
                myCard.EndTransaction();
            }
        }
        /// <summary>
        /// Deletes all Keyfiles on 'myCard'.
        /// </summary>
        /// <param name="myCard">Connection of a SmartCard</param>
        public static void ClearTSECFilesFile(SmartCard myCard)
        {
            try
            {
                myCard.BeginTransaction();
                if (!myCard.SelectApplicationbyAppID(AIDCSP).Success) { return; }
                // File 80FD is a literal here, not one of the named constants. If either select
                // fails, nothing is written.
                if (!myCard.SelectFilebyID("80FD").Success) { return; }
                // The 102-byte content is all zeros except byte 1, which is set to 1. The write
                // result is not checked, and the method reports nothing.
                byte[] bData = new byte[102];
                bData[1] = 1;
                myCard.writeBinaryFile(bData);
            }
            catch (Exception)
            { }
            finally
            {
                myCard.EndTransaction();
            }
        }
        /// <summary>
        /// Activates an container on given index.
        /// </summary>
        /// <param name="TSECIndex">Index of the container.</param>
        /// <param name="myCard">Connection of a SmartCard</param>
        /// <param name="size">Size of the key <= 2048</param>
        /// <param name="bIsSignatureKey">True if this is a signature key else false.</param>
        /// <returns>The index of the container if succeeded, otherwise -1.</returns>
        public static int activateContainer(int TSECIndex, SmartCard myCard, short size, bool bIsSignatureKey)
        {
            // The two branches differ in three ways. They use different TSEC map files
            // (TSECMAPFILETCOS4 or TSECMAPFILETCOS3), they fill bytes 5 to 7 of the record
            // differently, and only this branch raises the count in byte 0.
            if (myCard.IsQUANEVIO4Card)
            {
                try
                {
                    myCard.BeginTransaction();
                    // Only a size of exactly 2048 selects 0x20. Every other size, for example 1024
                    // or 1536, keeps 0x10.
                    byte bKeyLen = 0x10;
                    if (size == 2048)
                    {
                        bKeyLen = 0x20;
                    }

                    // bDefault becomes true when any existing container has flags equal to exactly
                    // 0x3. In that case the new entry is created as non-default; otherwise it is
                    // made the default.
                    bool bDefault = false;
                    ContainerInfo[] ci = ContainerInfo.readContainerInfo(myCard);
                    foreach (ContainerInfo c in ci)
                    {
                        if (c.Flags == 0x3)
                        {
                            bDefault = true;
                            break;
                        }
                    }

                    // The size goes into the second argument for a signature key and into the
                    // third otherwise, with 0 in the other slot. The last argument is true only
                    // when no default container was found.
                    byte[] id = ContainerInfo.createContainerEntry(createContainerName(), bIsSignatureKey ? size : (short)0, bIsSignatureKey ? (short)0 : size, true, !bDefault);

                    if (!myCard.SelectApplicationbyAppID(AIDCSP).Success) { return -1; }

                    // First read the CMAP-File and find and empty CMAP-Entry
                    if (!myCard.SelectFilebyID(CMAPFILE).Success) { return -1; }
                    CardResponse cr = myCard.readBinaryFile();
                    if (!cr.Success || cr.Response == null) { return -1; }
                    byte[] cmap = cr.Response;
                    if (cmap == null) { return -1; }
                    // getNextFreeID picks the first entry whose flags are zero. -1 means the CMAP
                    // has no free slot, and nothing has been written at this point.
                    int iCMapIndex = getNextFreeID(cmap);
                    if (iCMapIndex < 0) { return -1; }
                    // The CMAP layout has a 5-byte header, so slot i starts at 5 + i * 86.
                    id.CopyTo(cmap, 5 + iCMapIndex * CMAP_SIZES);
                    // The whole CMAP is written back before the TSEC map is read. If a later step
                    // returns -1, the new CMAP entry is already on the card.
                    if (!myCard.writeBinaryFile(cmap).Success) { return -1; }
                    // Second update the TSECMAP

                    if (!myCard.SelectFilebyID(TSECMAPFILETCOS4).Success) { return -1; }
                    cr = myCard.readBinaryFile();
                    if (!cr.Success || cr.Response == null) { return -1; }
                    byte[] tsecmap = cr.Response;
                    if (tsecmap == null) { return -1; }

                    // The map must be a two-byte header plus whole 32-byte records; otherwise
                    // nothing is changed in it.
                    if ((tsecmap.Length - 2) % TSEC_SIZES != 0) { return -1; }
                    // For TSECIndex 3 the record starts at 2 + 3 * 32 = 98. The length check above
                    // guarantees whole records, so any start inside the array also keeps index + 7
                    // inside it. A negative TSECIndex gives a negative offset, the array access
                    // throws, and the catch returns -1.
                    int index = 2 + (TSECIndex * CSP.TSEC_SIZES);
                    if (index >= tsecmap.Length) { return -1; }

                    // The record's first byte stores the CMAP slot number, which
                    // invalidateContainer later compares with its iIndex.
                    tsecmap[index] = (byte)iCMapIndex;
                    tsecmap[index + 7] = 2;
                    // Only bit 0x8 of the old byte 5 is kept, and the new value is 2 + key length
                    // value + that bit. For example, a 2048-bit key over an old 0x2A gives 2 +
                    // 0x20 + 0x08 = 0x2A, and a 1024-bit key over 0x00 gives 0x12.
                    byte bOld = (byte)(tsecmap[index + 5] & 0x8);
                    tsecmap[index + 5] = 2;
                    tsecmap[index + 5] += bKeyLen;
                    tsecmap[index + 5] += bOld;
                    byte bCount = tsecmap[0];
                    // The count in byte 0 is incremented here only, not in the QUANEVIO 3 branch. The
                    // byte cast wraps 255 to 0.
                    tsecmap[0] = (byte)(bCount + 1);

                    if (!myCard.writeBinaryFile(tsecmap).Success) { return -1; }
                    // The return value is the CMAP slot used, not TSECIndex.
                    return iCMapIndex;
                }
                catch (Exception)
                {
                    return -1;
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
                    byte bKeyLen = 0x10;
                    if (size == 2048)
                    {
                        bKeyLen = 0x20;
                    }

                    bool bDefault = false;
                    ContainerInfo[] ci = ContainerInfo.readContainerInfo(myCard);
                    foreach (ContainerInfo c in ci)
                    {
                        // In this branch, null entries in the container list are skipped.
                        if (c != null && c.Flags == 0x3)
                        {
                            bDefault = true;
                            break;
                        }
                    }

                    byte[] id = ContainerInfo.createContainerEntry(createContainerName(), bIsSignatureKey ? size : (short)0, bIsSignatureKey ? (short)0 : size, true, !bDefault);

                    if (!myCard.SelectApplicationbyAppID(AIDCSP).Success) { return -1; }

                    // First read the CMAP-File and find and empty CMAP-Entry
                    if (!myCard.SelectFilebyID(CMAPFILE).Success) { return -1; }
                    CardResponse cr = myCard.readBinaryFile();
                    if (!cr.Success || cr.Response == null) { return -1; }
                    byte[] cmap = cr.Response;
                    if (cmap == null) { return -1; }
                    // As in the other branch, the first zero-flag CMAP slot is chosen and written
                    // before the TSEC map is touched.
                    int iCMapIndex = getNextFreeID(cmap);
                    if (iCMapIndex < 0) { return -1; }
                    // The QUANEVIO 3 CMAP layout has a 5-byte header, so slot i starts at 5 + i * 86.
                    id.CopyTo(cmap, 5 + iCMapIndex * CMAP_SIZES);
                    if (!myCard.writeBinaryFile(cmap).Success) { return -1; }
                    // Second update the TSECMAP

                    if (!myCard.SelectFilebyID(TSECMAPFILETCOS3).Success) { return -1; }
                    cr = myCard.readBinaryFile();
                    if (!cr.Success || cr.Response == null) { return -1; }
                    byte[] tsecmap = cr.Response;
                    if (tsecmap == null) { return -1; }

                    // The record checks are the same as in the other branch: whole 32-byte records
                    // after a two-byte header, and a start offset inside the array.
                    if ((tsecmap.Length - 2) % TSEC_SIZES != 0) { return -1; }
                    int index = 2 + (TSECIndex * CSP.TSEC_SIZES);
                    if (index >= tsecmap.Length) { return -1; }

                    tsecmap[index] = (byte)iCMapIndex;
                    // Byte 7 is 1 for a signature key and 2 otherwise, and byte 6 is cleared. The
                    // other branch writes 2 into byte 7 for both kinds of key and leaves byte 6
                    // unchanged.
                    if (bIsSignatureKey)
                        tsecmap[index + 7] = 1;
                    else
                        tsecmap[index + 7] = 2;

                    tsecmap[index + 6] = 0;
                    byte bOld = (byte)(tsecmap[index + 5] & 0x8);
                    // Byte 5 becomes the key kind (1 or 2) plus the key length value plus the kept
                    // 0x8 bit. For example, a 1024-bit signature key over an old 0x09 gives 1 +
                    // 0x10 + 0x08 = 0x19.
                    if (bIsSignatureKey)
                        tsecmap[index + 5] = 1;
                    else
                        tsecmap[index + 5] = 2;

                    tsecmap[index + 5] = (byte)(tsecmap[index + 5] + bKeyLen);
                    tsecmap[index + 5] = (byte)(tsecmap[index + 5] + bOld);

                    if (!myCard.writeBinaryFile(tsecmap).Success) { return -1; }

                    return iCMapIndex;
                }
                catch (Exception)
                {
                    return -1;
                }
                finally
                {
                    myCard.EndTransaction();
                }
            }
        }
        /// <summary>
        /// Returns some random container-name
        /// </summary>
        /// <returns></returns>
        private static byte[] createContainerName()
        {
            try
            {
                // Guid.ToString() returns the hyphenated 36-character form, so the first 32
                // characters taken below include four hyphens.
                string sGUID = Guid.NewGuid().ToString();
                char[] charValues = sGUID.ToCharArray();
                byte[] retVal = new byte[80];
                // Each character goes to an even offset with a zero byte after it, a
                // two-bytes-per-character layout. The 32 characters fill bytes 0 to 63.
                for (int j = 0; j < 32; j++)
                {
                    retVal[j * 2] = (byte)charValues[j];
                }
                // Offsets 64 to 78 are already zero in a new array, so these writes only make the
                // trailing zero slots explicit. The full buffer is 80 bytes, which is 40 two-byte
                // characters.
                retVal[32 * 2] = 0x00;
                retVal[33 * 2] = 0x00;
                retVal[34 * 2] = 0x00;
                retVal[35 * 2] = 0x00;
                retVal[36 * 2] = 0x00;
                retVal[37 * 2] = 0x00;
                retVal[38 * 2] = 0x00;
                retVal[39 * 2] = 0x00;
                return retVal;
            }
            catch (Exception)
            {
                // In the fallback name, Random.Next(48, 57) excludes its upper bound, so each
                // character is an ASCII digit from '0' to '8'.
                byte[] retVal = new byte[80];
                for (int i = 0; i < 32; i++)
                {
                    retVal[i * 2] = (byte)random.Next(48, 57);
                }
                return retVal;
            }
        }
        /// <summary>
        /// Invalidates the container at given index.
        /// </summary>
        /// <param name="iIndex">The index of the container.</param>
        /// <param name="myCard">Connection of a SmartCard</param>
        /// <returns>true if succeeded otherwise false.</returns>
        public static bool invalidateContainer(int iIndex, SmartCard myCard)
        {
            // Passing false means only the first TSEC record that matches iIndex is cleared.
            return invalidateContainer(iIndex, myCard, false);
        }
        /// <summary>
        /// Invalidates the container at given index or delete all container if 'bDeleteAll' is set to true.
        /// </summary>
        /// <param name="iIndex">The index of the container.</param>
        /// <param name="myCard">Connection of a SmartCard</param>
        /// <param name="bDeleteAll">Delete all container if set to true.</param>
        /// <returns>true if succeeded otherwise false.</returns>
        public static bool invalidateContainer(int iIndex, SmartCard myCard, bool bDeleteAll)
        {
            // Both branches perform the same steps and differ only in the TSEC map file they
            // select.
            if (myCard.IsQUANEVIO4Card)
            {
                try
                {
                    myCard.BeginTransaction();
                    if (!myCard.SelectApplicationbyAppID(AIDCSP).Success) { return false; }

                    //First find the container entry:
                    if (!myCard.SelectFilebyID(TSECMAPFILETCOS4).Success) { return false; }
                    CardResponse cr = myCard.readBinaryFile();
                    if (!cr.Success || cr.Response == null) { return false; }
                    byte[] tsecmap = cr.Response;
                    // The TSEC map must consist of a two-byte header and whole 32-byte records,
                    // the layout that activateContainer writes into.
                    if ((tsecmap.Length - 2) % TSEC_SIZES != 0) { return false; }
                    for (int index = 2; index < tsecmap.Length; index = index + TSEC_SIZES)
                    {
                        // A record matches when its first byte, the CMAP slot stored by
                        // activateContainer, equals iIndex. A byte never equals a negative iIndex
                        // or one above 255. With bDeleteAll every record is cleared, and the loop
                        // does not stop early.
                        if (tsecmap[index] == iIndex || bDeleteAll)
                        {
                            // 0xFF in byte 0 and 0 in byte 7 mark the record as unused. The map is
                            // written back even when no record matched.
                            tsecmap[index] = 0xFF;
                            tsecmap[index + 7] = 0x0;
                            if (!bDeleteAll)
                                break;
                        }
                    }
                    if (!myCard.writeBinaryFile(tsecmap).Success)
                    {
                        return false;
                    }

                    // Invalidate the CMAP-Entry
                    if (!myCard.SelectFilebyID(CMAPFILE).Success) { return false; }
                    cr = myCard.readBinaryFile();
                    if (!cr.Success || cr.Response == null) { return false; }
                    byte[] cmap = cr.Response;
                    if (cmap == null) { return false; }
                    // After the five-byte header, the CMAP must hold whole 86-byte entries. Only
                    // the entry at iIndex is cleared, even when bDeleteAll is set.
                    if ((cmap.Length - 5) % CMAP_SIZES != 0) { return false; }
                    int iEntry = 0;
                    int iEntryOffset = 5;
                    // The walk counts entries from offset 5 in steps of 86; for iIndex 2 the flags
                    // byte cleared is at 5 + 2 * 86 + 80 = 257. An iIndex beyond the last entry
                    // clears nothing, but the file is still written.
                    do
                    {
                        if (iEntry == iIndex)
                        {
                            // Zero is the flags value that getNextFreeID treats as a free slot.
                            cmap[iEntryOffset + CMAP_FLAGS] = 0;
                            break;
                        }
                        iEntryOffset += CMAP_SIZES;
                        iEntry++;
                    }
                    while (iEntryOffset < cmap.Length);

                    // The TSEC map has already been written at this point, so a false result here
                    // can come with a changed TSEC map.
                    return myCard.writeBinaryFile(cmap).Success;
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
            else
            {
                try
                {
                    // Same steps as the branch above, run against TSECMAPFILETCOS3.
                    myCard.BeginTransaction();
                    if (!myCard.SelectApplicationbyAppID(AIDCSP).Success) { return false; }

                    //First find the container entry:
                    if (!myCard.SelectFilebyID(TSECMAPFILETCOS3).Success) { return false; }
                    CardResponse cr = myCard.readBinaryFile();
                    if (!cr.Success || cr.Response == null) { return false; }
                    byte[] tsecmap = cr.Response;
                    if ((tsecmap.Length - 2) % TSEC_SIZES != 0) { return false; }
                    for (int index = 2; index < tsecmap.Length; index = index + TSEC_SIZES)
                    {
                        if (tsecmap[index] == iIndex || bDeleteAll)
                        {
                            tsecmap[index] = 0xFF;
                            tsecmap[index + 7] = 0x0;
                            if (!bDeleteAll)
                                break;
                        }
                    }
                    if (!myCard.writeBinaryFile(tsecmap).Success)
                    {
                        return false;
                    }

                    // Invalidate the CMAP-Entry
                    if (!myCard.SelectFilebyID(CMAPFILE).Success) { return false; }
                    cr = myCard.readBinaryFile();
                    if (!cr.Success || cr.Response == null) { return false; }
                    byte[] cmap = cr.Response;
                    if (cmap == null) { return false; }
                    if ((cmap.Length - 5) % CMAP_SIZES != 0) { return false; }
                    int iEntry = 0;
                    int iEntryOffset = 5;
                    do
                    {
                        if (iEntry == iIndex)
                        {
                            cmap[iEntryOffset + CMAP_FLAGS] = 0;
                            break;
                        }
                        iEntryOffset += CMAP_SIZES;
                        iEntry++;
                    }
                    while (iEntryOffset < cmap.Length);

                    return myCard.writeBinaryFile(cmap).Success;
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
        }
        /// <summary>
        /// Resets the TSEC-Map-File to its initial state.
        /// </summary>
        /// <param name="myCard">Connection of a SmartCard</param>
        /// <returns>true if succeeded otherwise false.</returns>
        public static bool ResetTSECMapFile(SmartCard myCard)
        {
            if (myCard.IsQUANEVIO4Card)
            {
                try
                {
                    myCard.BeginTransaction();
                    // Only a card that reports the type "IDKey 1.0" is reset. Any other type
                    // returns false without touching any file.
                    if (myCard.getCardType() != "IDKey 1.0") { return false; }

                    if (!myCard.SelectApplicationbyAppID(AIDCSP).Success) { return false; }

                    // The map file is selected with the eFileInfo.bySFI option, and the response
                    // is parsed as FCP to learn the file's current size.
                    CardResponse cr = myCard.SelectFilebyID(TSECMAPFILETCOS4, eFileInfo.bySFI);
                    bool bCreate = true;
                    if (cr.Success)
                    {
                        FCP fcpFileInfo = myCard.getFCPFromData(cr.Response);
                        if (fcpFileInfo != null)
                        {
                            // The file is kept only when its size equals the byte length of
                            // IDKey_TSECMap_Initial. A different size, or a response that yields
                            // no FCP, leads to a delete and a re-create.
                            bCreate = fcpFileInfo.FileSize != HelperClass.HexStringToByte(IDKey_TSECMap_Initial).Length;
                        }
                        if (bCreate)
                        {
                            // deleteFile() is called without an ID, directly after the map file
                            // was selected.
                            myCard.deleteFile();
                        }
                    }
                    // A failed select also leaves bCreate true, so a missing file is created
                    // without a delete.
                    if (bCreate)
                    {
                        // The createFile result is not checked; the write below alone decides the
                        // return value.
                        myCard.createFile(new FCP_QUANEVIO3(HelperClass.HexStringToByte(IDKey_TSECMap_FCP)));
                    }

                    // Write the COntent of the file
                    if (myCard.writeBinaryFile(HelperClass.HexStringToByte(IDKey_TSECMap_Initial)).Success)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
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
            else
            {
                try
                {
                    myCard.BeginTransaction();
                    if (myCard.getCardType() != "IDKey 1.0") { return false; }

                    if (!myCard.SelectApplicationbyAppID(AIDCSP).Success) { return false; }

                    // Same steps as the other branch, against TSECMAPFILETCOS3. Both branches
                    // create the file from the same IDKey_TSECMap_FCP.
                    CardResponse cr = myCard.SelectFilebyID(TSECMAPFILETCOS3, eFileInfo.bySFI);
                    bool bCreate = true;
                    if (cr.Success)
                    {
                        FCP fcpFileInfo = myCard.getFCPFromData(cr.Response);
                        if (fcpFileInfo != null)
                        {
                            bCreate = fcpFileInfo.FileSize != HelperClass.HexStringToByte(IDKey_TSECMap_Initial).Length;
                        }
                        if (bCreate)
                        {
                            myCard.deleteFile();
                        }
                    }
                    if (bCreate)
                    {
                        myCard.createFile(new FCP_QUANEVIO3(HelperClass.HexStringToByte(IDKey_TSECMap_FCP)));
                    }

                    // Write the COntent of the file
                    if (myCard.writeBinaryFile(HelperClass.HexStringToByte(IDKey_TSECMap_Initial)).Success)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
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
        }
        /// <summary>
        /// Returns the index of the next free container.
        /// </summary>
        /// <param name="myCard">Connection of a SmartCard</param>
        /// <returns>free index if succeeded otherwise -1.</returns>
        public static int getNextFreeID(SmartCard myCard)
        {
            try
            {
                // Reads the whole CMAP inside a transaction and passes it to the byte-array
                // overload. Any failed step gives -1.
                myCard.BeginTransaction();
                if (!myCard.SelectApplicationbyAppID(AIDCSP).Success) { return -1; }

                // First read the CMAP-File and find and empty CMAP-Entry
                if (!myCard.SelectFilebyID(CMAPFILE).Success) { return -1; }
                var cr = myCard.readBinaryFile();
                if (cr == null || !cr.Success || cr.Response == null) { return -1; }
                byte[] cmap = cr.Response;
                if (cmap == null) { return -1; }
                return CSP.getNextFreeID(cmap);
            }
            catch (Exception)
            {
                return -1;
            }
            finally
            {
                myCard.EndTransaction();
            }
        }
        /// <summary>
        /// Returns the index of the next free container based on cMapContent.
        /// </summary>
        /// <param name="cMapContent">Content of the cMap-File</param>
        /// <returns>index if succeeded else -1</returns>
        public static int getNextFreeID(byte[] cMapContent)
        {
            try
            {
                if (cMapContent == null) { return -1; }
                // Parsing is done by serializedCardCMAPData. A parse exception is caught and
                // becomes -1.
                serializedCardCMAPData scmap = new serializedCardCMAPData(cMapContent);
                // Find an empty entry-> Flags = 0x00
                return getNextFreeID(scmap.Entries);
            }
            catch (Exception)
            {
                return -1;
            }
        }
        /// <summary>
        /// Returns the index of the next free entry in 'cMapEntries'.
        /// </summary>
        /// <param name="cMapEntries">Array of CMAPEntries.</param>
        /// <returns>index if succeeded else -1</returns>
        public static int getNextFreeID(CMAPEntry[] cMapEntries)
        {
            try
            {
                if (cMapEntries == null) { return -1; }
                // Returns the first entry whose flags are zero; for example, flags 0x03, 0x01,
                // 0x00, 0x00 give 2. A null element throws and yields -1, and an array with no
                // zero flags also yields -1.
                for (int i = 0; i < cMapEntries.Length; i++)
                {
                    if (cMapEntries[i].Flags == 0x00)
                    {
                        return i;
                    }
                }
                return -1;
            }
            catch (Exception)
            {
                return -1;
            }
        }
        /// <summary>
        /// Overwrites a container  to be 'default' if iIndex >= 0, otherwise the default container will get undefined.
        /// </summary>
        /// <param name="iIndex">Index of the Container.</param>
        /// <param name="myCard">Connection of a SmartCard</param>
        /// <returns></returns>
        public static bool setDefaultContainer(int iIndex, SmartCard myCard)
        {
            try
            {
                myCard.BeginTransaction();
                if (!myCard.SelectApplicationbyAppID(AIDCSP).Success) { return false; }

                // First read the CMAP-File and find and empty CMAP-Entry
                if (!myCard.SelectFilebyID(CMAPFILE).Success) { return false; }
                var cr = myCard.readBinaryFile();
                if (cr == null || !cr.Success || cr.Response == null) { return false; }
                byte[] cmap = cr.Response;

                // All Containers are there!?
                if ((cmap.Length - 5) % CMAP_SIZES != 0) { return false; }
                // A CMAP with only its header passes the size check, but the do-while body still
                // runs once and reads past the end. The exception ends in the catch, and false is
                // returned.
                int iEntry = 0;
                int iEntryOffset = 5;
                do
                {
                    // Bit 0x2 is cleared on every entry and then set on entry iIndex alone.
                    // Subtracting clears it because the bit is known to be set, and the later
                    // addition cannot carry because the bit was just cleared. For example, with
                    // entry 0 at 0x03, entry 1 at 0x01 and iIndex 1, they end as 0x01 and 0x03.
                    if ((cmap[iEntryOffset + CMAP_FLAGS] & 0x2) != 0)
                    {
                        cmap[iEntryOffset + CMAP_FLAGS] -= 0x2;
                    }
                    // A negative iIndex, or one past the last entry, matches nothing, so no entry
                    // keeps the default bit.
                    if (iEntry == iIndex)
                    {
                        cmap[iEntryOffset + CMAP_FLAGS] += 0x2;
                    }
                    iEntryOffset += CMAP_SIZES;
                    iEntry++;
                }
                while (iEntryOffset < cmap.Length);

                return myCard.writeBinaryFile(cmap).Success;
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
        /// Updates the changeCounter-file on Microsoft Account Portrait Card.
        /// 
        /// This File is also affected by any change and functions well independently from this library!
        /// 
        /// This function is for testing only!
        /// </summary>
        /// <param name="myCard">Connection of a SmartCard</param>
        /// <returns>true if succeeded otherwise false.</returns>
        public static bool updateCacheFile(SmartCard myCard)
        {
            bool bRetval = false;
            try
            {
                // fcpLen is the five-byte header ahead of the file's data, the same header size
                // that createCSPFile builds.
                int fcpLen = 5;
                myCard.BeginTransaction();
                if (myCard.SelectApplicationbyAppID(AIDCSP).Success && myCard.SelectFilebyID(CARDCF).Success)
                {
                    CardResponse cr = myCard.readBinaryFile();
                    // At least 12 bytes are needed so that offsets 5 to 10, which hold the flag
                    // byte and both counters, exist.
                    if (cr.Success && cr.Response != null && cr.Response.Length > fcpLen + 6)
                    {
                        // Each counter is a 16-bit value stored low byte first: bytes 7 and 8 hold
                        // the first, and bytes 9 and 10 the second. A value of 0x0010 becomes
                        // 0x0011, and in the default unchecked context 0x7FFF wraps to 0x8000.
                        short iCounter1 = HelperClass.MakeWord(cr.Response[fcpLen + 3], cr.Response[fcpLen + 2]);
                        short iCounter2 = HelperClass.MakeWord(cr.Response[fcpLen + 5], cr.Response[fcpLen + 4]);
                        iCounter1++;
                        iCounter2++;
                        // Byte 5 is set to 1, and header bytes 0 to 4 are rewritten with fixed
                        // values before the whole buffer goes back to the card.
                        cr.Response[fcpLen] = 1;
                        cr.Response[fcpLen + 3] = HelperClass.HiByte(iCounter1);
                        cr.Response[fcpLen + 2] = HelperClass.LoByte(iCounter1);
                        cr.Response[fcpLen + 5] = HelperClass.HiByte(iCounter2);
                        cr.Response[fcpLen + 4] = HelperClass.LoByte(iCounter2);
                        cr.Response[1] = 6;
                        cr.Response[0] = 0;
                        cr.Response[2] = 4;
                        cr.Response[3] = 0x3D;
                        cr.Response[4] = 0;
                        // bRetval stays false when either select fails, when the file is too
                        // short, or when an exception is swallowed by the empty catch.
                        bRetval = myCard.writeBinaryFile(cr.Response).Success;
                    }
                }
            }
            catch (Exception) { }
            finally
            {
                myCard.EndTransaction();
            }
            return bRetval;
        }
        /// <summary>
        /// Offset of the flags byte inside one CMAP entry, added to each entry start by the loops
        /// above. These layout values are public fields that are not readonly, so changing one
        /// affects every method that uses it.
        /// </summary>
        public static int CMAP_FLAGS = 80;
        /// <summary>
        /// Size of one CMAP entry. Entries start at offset 5, after the header.
        /// </summary>
        public static int CMAP_SIZES = 86;
        /// <summary>
        /// Size of one TSEC map record. Records start at offset 2, after the header.
        /// </summary>
        public static int TSEC_SIZES = 32;
        /// <summary>
        /// Hex ID of the application that every card method here selects before it touches files.
        /// </summary>
        public static string AIDCSP = "4D534350";
        public static string AIDCSP11 = "D2760000030B01";
        /// <summary>
        /// activateContainer, invalidateContainer and ResetTSECMapFile use TSECMAPFILETCOS4 when
        /// IsQUANEVIO4Card is true and TSECMAPFILETCOS3 otherwise.
        /// </summary>
        public static string TSECMAPFILETCOS3 = "80FF";
        public static string TSECMAPFILETCOS4 = "8041";
        /// <summary>
        /// MSROOTS and CMAPFILE hold the same ID, which ListCSPFiles reports as "cmapfile".
        /// </summary>
        public static string MSROOTS = "0002";
        public static string CMAPFILE = "0002";
        public static string MSCERTS = "0003";
        public static string MSIGTF = "0004";
        /// <summary>
        /// CARDCF, CARDAPPS and CARDID hold the IDs that ListCSPFiles maps to cardcf, cardapps and
        /// cardid. updateCacheFile selects CARDCF.
        /// </summary>
        public static string CARDCF = "8001";
        public static string CARDAPPS = "8002";
        public static string CARDID = "8003";
        // DO NOT CHANGE - These might corrupt the translation between the containers on the IDKey-Devices.
        public static string IDKey_TSECMap_Initial = "0001FF4E03841D2200004331534453490007D2760000030C01000000000000000000FF4E04851D2200004332534453490007D2760000030C01000000000000000000FF4E05861D2200004333534453490007D2760000030C01000000000000000000FF4E06871D2200004334534453490007D2760000030C01000000000000000000FF4E07881D2200004335534453490007D2760000030C01000000000000000000FF4E08891D2200004336534453490007D2760000030C01000000000000000000FF4E01811D2A00004331534053490007D2760000030D01000000000000000000FF4E02821D2A00004332534153490007D2760000030D01000000000000000000FF4E03831D2A00004333534253490007D2760000030D01000000000000000000FF4E04841D2A00004334534353490007D2760000030D01000000000000000000FF4E05851D2A00004335534453490007D2760000030D01000000000000000000FF4E06861D2A00004336534553490007D2760000030D01000000000000000000FF4E07871D2A00004337534653490007D2760000030D01000000000000000000FF4E08881D2A00004338534753490007D2760000030D01000000000000000000FF4E09891D2A00004339534853490007D2760000030D01000000000000000000FF4E0A8A1D2A0000433A534A53490007D2760000030D01000000000000000000";
        /// <summary>
        /// Hex FCP that ResetTSECMapFile passes to createFile whenever the TSEC map is re-created,
        /// in either branch.
        /// </summary>
        public static string IDKey_TSECMap_FCP = "623C80020202820101830280FF8801108A0105AB298401B08401B18401A08401A190008401E48401D68401D7A010A406950108830100A406950180830101";
        /// <summary>
        /// Command script for cleanUp, sent through SmartAPDU. On a cloned copy, cleanUp fills
        /// %%sCSPData%% in element 3, %%sCSPData2%% in element 4 and %%CardID%% in the last
        /// element. The other elements are not modified.
        /// </summary>
        private static string[] ResetCommands = {
            "send: 00a40000",
            "Send: 00A4010C02DF09",
            "Send: 00A4020402804100",
            "send: 00d60000XX%%sCSPData%%",
            "send: 00d600FEXX%%sCSPData2%%",
            "Send: 00A4020402804200",
            "send: 00D600000000XX01050110000000000300010000000000000063617264696400000000000000000000000001060000000001000200000000000000636172646366000000000000000000000000010C0000000001000300000000000000636172646170707300000000000000000000010000000008010000000000000000006D7363700000000000000000000000000000010A0000000001000400000000000000636D617066696C65006D7363700000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000",
            "send: 00d600FFXX000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000",
            "send: 00d601FEXX000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000",
            "send: 00d602FDXX000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000",
            "send: 00d603FCXX000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000",
            "send: 00d604FBXX000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000",
            "send: 00d605FAXX000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000",
            "send: 00d606F9XX000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000",
            "Send: 00A4020402804300",
            "send: 00DC010406000000000000",
            "send: 00DC0304086D73637000000000",
            "send: 00DC0404080000000000000000",
            "send: 00DC05040100",
            "send: 00DC06040100",
            "send: 00DC07040100",
            "send: 00DC08040100",
            "send: 00DC09040100",
            "send: 00DC30040100",
            "Send: 00A4020402804300",
            "send: 00 DC 01 04 10 %%CardID%%"
        };
    }
}
