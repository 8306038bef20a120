/*
 * Keeps a small file system inside the card application selected by AIDCSP. The file table
 * TSEC_Filetable starts with two header bytes, the second being the entry count. Fixed 34-byte
 * entries follow, holding size, flags, access rights, record number and 9-byte file and directory
 * names. File contents live in records of TSEC_Public or TSEC_Protected, chosen by the entry's
 * isSecured. Name-based calls find the entry through getEntry and ListFiles, then read or write
 * its record, and updateFile ends by rewriting the entry through UpdateOrInsertSingleFileMeta.
 * Methods that talk to the card wrap it in BeginTransaction and EndTransaction and turn exceptions
 * into null, false, 0 or -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using libPCSC;


using libSmartCard;
using libSmartCard.Types;

namespace libSmartCard.Utility
{
        public class quanevioVFS
        {
            /// <summary>
            /// True when any bit of iFlag is set in iData: Flags 9 tested with
            /// FLAG_VFS_FILE_DIRECTORY 8 gives 9 &amp; 8 = 8, so true.
            /// </summary>
            public static bool isFlagSet(int iData, int iFlag)
            {
                return (iData & iFlag) != 0;
            }

            /// <summary>
            /// Application identifier, as a hex string, selected before each table or record
            /// access.
            /// </summary>
            public static string AIDCSP = "4D534350";
            /// <summary>
            /// Directory name under which the CMAP file entry is stored.
            /// </summary>
            public static string NAME_MSCP = "mscp";


            /// <summary>
            /// Returns the entries with an empty directory name, because ListFiles compares Dirname
            /// against the empty string.
            /// </summary>
            public static List<FileEntry> ListMFiles(SmartCard myCard)
            {
                return ListFiles(myCard, "");
            }

            /// <summary>
            /// This marker makes ListFiles skip the directory filter and return every parsed entry.
            /// </summary>
            public static List<FileEntry> ListAllFileEntries(SmartCard myCard)
            {
                return ListFiles(myCard, "-ALL_ENTRIES-");
            }

            /// <summary>
            /// Returns the count byte of the table header, 0 to 255. It returns -1 when a select
            /// fails, the read yields no data or anything throws.
            /// </summary>
            public static int FileCount(SmartCard myCard)
            {
                try
                {
                    myCard.BeginTransaction();

                    // The application must be selected before the file table inside it, and both
                    // selects must succeed.
                    if ((myCard.SelectApplicationbyAppID(AIDCSP).Success) &&
                        (myCard.SelectFilebyID(TSEC_Filetable).Success))
                    {


                        // Only the two header bytes are requested; index 1 holds the entry count.
                        Byte[] headerBlock = myCard.readBinaryFile(2).Response;

                        if (headerBlock != null)
                        {
                            return (int)headerBlock[1];
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                finally
                {
                    // Runs on every path, including the return of the count above.
                    myCard.EndTransaction();
                }

                return -1;
            }

            /// <summary>
            /// Null means the table could not be selected or read, or parsing threw. An empty list
            /// means no entry matched.
            /// </summary>
            public static List<FileEntry> ListFiles(SmartCard myCard, string sDirectory)
            {
                try
                {
                    myCard.BeginTransaction();

                    if ((myCard.SelectApplicationbyAppID(AIDCSP).Success) &&
                        (myCard.SelectFilebyID(TSEC_Filetable).Success))
                    {


                        // The whole table is read in one call and parsed in memory.
                        Byte[] bList = myCard.readBinaryFile().Response;

                        if (bList != null)
                        {
                            List<FileEntry> files = new List<FileEntry>();



                            // Parsing starts after the two header bytes.
                            int pos = 0x2;

                            int ifound = 0;
                            while (pos < bList.Length)
                            {
                                // Parsing stops after bList[1] entries even when more bytes
                                // follow, so the zero padding after the last entry is never
                                // parsed. The loop also ends when the data runs out.
                                if (ifound >= bList[1])
                                {
                                    break;
                                }
                                // The count is raised before the version check, so an entry whose
                                // version is not 1 still uses up one slot.
                                ifound++;


                                FileEntry fRet = new FileEntry();


                                fRet.Filename = "";
                                fRet.Dirname = "";

                                //EntryVersion
                                fRet.EntryVersion = bList[pos++];


                                // Only version 1 is decoded: a 4-byte size, five single bytes, a
                                // 2-byte secret ID, 4 reserved bytes, then 9-byte name and
                                // directory fields, 34 bytes with the version byte. For any other
                                // version only the version byte is consumed.
                                if (fRet.EntryVersion == 1)
                                {
                                    //FileSize
                                    fRet.FileSize = BitConverter.ToInt32(new byte[4] { bList[pos], bList[pos + 1], bList[pos + 2], bList[pos + 3] }, 0);
                                    // BitConverter reads the size in the machine's byte order, so
                                    // on little-endian machines bytes 10 00 00 00 give 16.
                                    pos += 4;

                                    //Flags
                                    fRet.Flags = bList[pos++];

                                    //Accessrules
                                    fRet.Accessrights = bList[pos++];

                                    //AppID
                                    fRet.AppID = bList[pos++];

                                    //RecordNr
                                    fRet.RecordNr = bList[pos++];

                                    //ContainerIndex
                                    fRet.ContainerIndex = bList[pos++];

                                    //SecretID
                                    SecretID scretid = new SecretID(bList[pos + 1], bList[pos]);
                                    // The two secret ID bytes go to SecretID in the reverse of
                                    // their stored order.
                                    fRet.SecretID = scretid.getSecretID();
                                    // The four reserved bytes after these two are combined as
                                    // b0*64 + b1*16 + b2*4 + b3, evaluated left to right, so 01 00
                                    // 00 02 gives 66.
                                    pos += 2;

                                    //reserved
                                    fRet.Reserved = (bList[pos++] << 6) + (bList[pos++] << 4) + (bList[pos++] << 2) + bList[pos++];


                                    //filename
                                    bool bDone = false;
                                    // Name bytes are copied as characters until the first zero.
                                    // bDone then stays true, so the rest of the nine bytes are
                                    // stepped over but not copied. A name "abc" padded with zeros
                                    // yields "abc", and pos always moves on by nine. A name
                                    // filling all nine bytes has no terminator.
                                    fRet.Filename += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Filename += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Filename += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Filename += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Filename += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Filename += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Filename += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Filename += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Filename += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;

                                    // Reset so that the next nine bytes, the directory name, are
                                    // read apart from where the file name ended.
                                    bDone = false;
                                    fRet.Dirname += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Dirname += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Dirname += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Dirname += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Dirname += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Dirname += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Dirname += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Dirname += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Dirname += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    // Keeps an entry when its directory equals sDirectory in a
                                    // case-sensitive comparison, or keeps every entry for the
                                    // "-ALL_ENTRIES-" marker. The middle test is already covered
                                    // by the first.
                                    if ((string.Compare(fRet.Dirname, sDirectory) == 0) ||
                                        ((sDirectory.Length == 0) && (fRet.Dirname.Length == 0)) ||
                                        (string.Compare(sDirectory, "-ALL_ENTRIES-") == 0))
                                    {
                                        files.Add(fRet);
                                    }
                                }
                            }

                            // Entries with a version other than 1 are never added.
                            return files;
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                finally
                {
                    myCard.EndTransaction();
                }

                return null;
            }

            /// <summary>
            /// Walks the table as ListFiles does but keeps only entries named FileName in a
            /// directory that passes the same directory test. The result is a list because several
            /// entries can share a name.
            /// </summary>
            public static List<FileEntry> GetSingleFile(SmartCard myCard, string sDirectory, string FileName)
            {
                try
                {
                    myCard.BeginTransaction();

                    if ((myCard.SelectApplicationbyAppID(AIDCSP).Success) &&
                        (myCard.SelectFilebyID(TSEC_Filetable).Success))
                    {


                        Byte[] bList = myCard.readBinaryFile().Response;

                        if (bList != null)
                        {
                            List<FileEntry> files = new List<FileEntry>();



                            int pos = 0x2;

                            int ifound = 0;
                            while (pos < bList.Length)
                            {
                                if (ifound >= bList[1])
                                {
                                    break;
                                }
                                ifound++;

                                FileEntry fRet = new FileEntry();


                                fRet.Filename = "";
                                fRet.Dirname = "";

                                //EntryVersion
                                fRet.EntryVersion = bList[pos++];


                                // Same version-1 layout and zero-terminated 9-byte names as in
                                // ListFiles.
                                if (fRet.EntryVersion == 1)
                                {
                                    //FileSize
                                    fRet.FileSize = BitConverter.ToInt32(new byte[4] { bList[pos], bList[pos + 1], bList[pos + 2], bList[pos + 3] }, 0);
                                    pos += 4;

                                    //Flags
                                    fRet.Flags = bList[pos++];

                                    //Accessrules
                                    fRet.Accessrights = bList[pos++];

                                    //AppID
                                    fRet.AppID = bList[pos++];

                                    //RecordNr
                                    fRet.RecordNr = bList[pos++];

                                    //ContainerIndex
                                    fRet.ContainerIndex = bList[pos++];

                                    //SecretID
                                    SecretID scretid = new SecretID(bList[pos + 1], bList[pos]);
                                    fRet.SecretID = scretid.getSecretID();
                                    pos += 2;

                                    //reserved
                                    fRet.Reserved = (bList[pos++] << 6) + (bList[pos++] << 4) + (bList[pos++] << 2) + bList[pos++];


                                    //filename
                                    bool bDone = false;
                                    fRet.Filename += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Filename += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Filename += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Filename += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Filename += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Filename += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Filename += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Filename += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Filename += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;

                                    bDone = false;
                                    fRet.Dirname += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Dirname += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Dirname += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Dirname += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Dirname += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Dirname += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Dirname += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Dirname += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Dirname += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    // The name is compared first; the directory test then works as
                                    // in ListFiles, so "-ALL_ENTRIES-" finds the name in any
                                    // directory.
                                    if ((string.Compare(fRet.Filename, FileName) == 0))
                                    {
                                        if ((string.Compare(fRet.Dirname, sDirectory) == 0) ||
                                            ((sDirectory.Length == 0) && (fRet.Dirname.Length == 0)) ||
                                            (string.Compare(sDirectory, "-ALL_ENTRIES-") == 0))
                                        {
                                            files.Add(fRet);
                                        }
                                    }
                                }
                            }

                            return files;
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                finally
                {
                    myCard.EndTransaction();
                }

                return null;
            }

            /// <summary>
            /// Rewrites fFile's table entry in place, or appends it when no entry has the same file
            /// and directory name. It returns true only when the entry bytes were written. The
            /// offsets assume fFile.getBytes() yields a 34-byte entry in the layout parsed here.
            /// </summary>
            public static bool UpdateOrInsertSingleFileMeta(SmartCard myCard, FileEntry fFile)
            {
                try
                {
                    myCard.BeginTransaction();

                    if ((myCard.SelectApplicationbyAppID(AIDCSP).Success) &&
                        (myCard.SelectFilebyID(TSEC_Filetable).Success))
                    {


                        Byte[] bList = myCard.readBinaryFile().Response;

                        // When the table read gives no data, nothing is written and the result is
                        // false.
                        if (bList != null)
                        {
                           



                            int pos = 0x2;

                            int ifound = 0;
                            // Parsed as in ListFiles only to learn the slot number of a matching
                            // entry.
                            while (pos < bList.Length)
                            {
                                if (ifound >= bList[1])
                                {
                                    break;
                                }
                                ifound++;

                                FileEntry fRet = new FileEntry();


                                fRet.Filename = "";
                                fRet.Dirname = "";

                                //EntryVersion
                                fRet.EntryVersion = bList[pos++];


                                if (fRet.EntryVersion == 1)
                                {
                                    //FileSize
                                    fRet.FileSize = BitConverter.ToInt32(new byte[4] { bList[pos], bList[pos + 1], bList[pos + 2], bList[pos + 3] }, 0);
                                    pos += 4;

                                    //Flags
                                    fRet.Flags = bList[pos++];

                                    //Accessrules
                                    fRet.Accessrights = bList[pos++];

                                    //AppID
                                    fRet.AppID = bList[pos++];

                                    //RecordNr
                                    fRet.RecordNr = bList[pos++];

                                    //ContainerIndex
                                    fRet.ContainerIndex = bList[pos++];

                                    //SecretID
                                    SecretID scretid = new SecretID(bList[pos + 1], bList[pos]);
                                    fRet.SecretID = scretid.getSecretID();
                                    pos += 2;

                                    //reserved
                                    fRet.Reserved = (bList[pos++] << 6) + (bList[pos++] << 4) + (bList[pos++] << 2) + bList[pos++];


                                    //filename
                                    bool bDone = false;
                                    fRet.Filename += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Filename += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Filename += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Filename += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Filename += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Filename += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Filename += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Filename += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Filename += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;

                                    bDone = false;
                                    fRet.Dirname += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Dirname += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Dirname += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Dirname += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Dirname += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Dirname += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Dirname += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Dirname += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    fRet.Dirname += (bDone || bList[pos] == 0) ? "" : ((char)bList[pos]).ToString();
                                    bDone = bDone || bList[pos] == 0;
                                    pos++;


                                    // Unlike createFile's duplicate check, a match needs both
                                    // names equal in a case-sensitive comparison.
                                    if ((string.Compare(fRet.Filename, fFile.Filename) == 0) &&
                                        (string.Compare(fRet.Dirname, fFile.Dirname) == 0))
                                    {
                                        byte[] newPart = fFile.getBytes();
                                        // ifound is the 1-based slot, so slot 3 is written at 2 +
                                        // 2 * 34 = 70. If this write fails, scanning goes on and
                                        // may end in the append below.
                                        if (myCard.updateBinaryFile(newPart, (2 + ((ifound - 1) * 34))).Success)
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }


                            // Appends after the last counted slot: with a count of 5 the new entry
                            // goes to 2 + 5 * 34 = 172.
                            if (myCard.updateBinaryFile(fFile.getBytes(), (2 + (ifound * 34))).Success)
                            {
                                // The header count at offset 1 is then raised by one. The method
                                // returns true once the entry is written, whatever this second
                                // write returns.
                                myCard.updateBinaryFile(new byte[1] { (byte)(bList[1] + 1) }, 1);
                                return true;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                finally
                {
                    myCard.EndTransaction();
                }

                return false;
            }

            /// <summary>
            /// Returns the "cmapfile" entry's content from the mscp directory, or null when the
            /// entry is missing or unreadable.
            /// </summary>
            public static byte[] readCMAPFile(SmartCard myCard)
            {
                return quanevioVFS.readFile(myCard, NAME_MSCP, "cmapfile");
            }

            /// <summary>
            /// Without an "mscp\cmapfile" entry the file is created in the next free record. It
            /// returns false when the entry can be neither found nor created.
            /// </summary>
            public static bool writeCMAPFile(SmartCard myCard, Byte[] bCMAPFile)
            {
                FileEntry File = quanevioVFS.getEntry(myCard, NAME_MSCP, "cmapfile", false);
                if (File == null)
                {
                    // createFile only builds the entry in memory with record 0. The entry reaches
                    // the table through the metadata rewrite at the end of updateFile.
                    File = quanevioVFS.createFile(myCard, NAME_MSCP, "cmapfile", FileAccessRigths.EveryoneReadUserWriteAc, false);
                    if (File == null)
                        return false;
                    // A new entry needs a record before data can go in, so it takes the first free
                    // record of the file its isSecured selects.
                    File.RecordNr = getNextFreeRecord(myCard, NAME_MSCP, File.isSecured);
                }
                File.FileSize = bCMAPFile.Length;

                return quanevioVFS.updateFile(myCard, File, bCMAPFile);
            }

            /// <summary>
            /// With isDir false it looks for a file within sDirName. With isDir true it scans all
            /// entries and accepts only those with the directory flag. It returns the first match,
            /// or null when nothing matches or the table is unreadable.
            /// </summary>
            public static FileEntry getEntry(SmartCard myCard, string sDirName, string sFileName, bool isDir = false)
            {
                if (!isDir)
                {
                    List<FileEntry> files = ListFiles(myCard, sDirName);

                    if (files != null)
                    {
                        foreach (FileEntry f in files)
                        {
                            if ((string.Compare(f.Filename, sFileName) == 0) && (string.Compare(f.Dirname, sDirName) == 0))
                            {
                                return f;
                            }
                        }
                    }
                }
                else
                {
                    List<FileEntry> entries = ListAllFileEntries(myCard);


                    if (entries != null)
                    {
                        foreach (FileEntry x in entries)
                        {
                            // Entries without the directory bit are passed over in directory
                            // lookups.
                            if (quanevioVFS.isFlagSet(x.Flags, FLAG_VFS_FILE_DIRECTORY))
                            {
                                if ((string.Compare(x.Filename, sFileName) == 0) && (string.Compare(x.Dirname, sDirName) == 0))
                                {
                                    return x;
                                }
                            }
                        }
                    }
                }

                return null;
            }

            /// <summary>
            /// Rewrites the whole table without f. It lists the entries and reads the count, each
            /// in its own transaction, and then writes a freshly built table in a third one.
            /// </summary>
            static private bool deleteEntry(SmartCard myCard, FileEntry f)
            {

                if (f != null)
                {
                    List<FileEntry> entries = quanevioVFS.ListAllFileEntries(myCard);
                    int filecount = quanevioVFS.FileCount(myCard);

                    // -1 means the header could not be read, so nothing is written.
                    if (filecount == -1)
                    {
                        return false;
                    }

                    // Zero-filled buffer with room for the header and 60 entries (2 + 60 * 34 =
                    // 2042). Whatever stays unused is written as zeros.
                    byte[] bTableData = new byte[2048];


                    bTableData[0] = 1;
                    // With a count of 3 and the second entry removed, the count becomes 2, and
                    // entries one and three land at offsets 2 and 36.
                    bTableData[1] = (byte)(filecount - 1);


                    int offset = 2;
                    foreach (FileEntry x in entries)
                    {

                        // Entries are compared by the joined "dir\name" string, so any entry with
                        // f's directory and file name is left out.
                        string fullname = x.Dirname + @"\" + x.Filename;
                        if (fullname != (f.Dirname + @"\" + f.Filename))
                        {
                            //Add this Entry back to the file
                            byte[] bFileEntryData = x.getBytes();

                            Array.Copy(bFileEntryData, 0, bTableData, offset, bFileEntryData.Length);

                            offset += bFileEntryData.Length;
                        }
                    }

                    try
                    {
                        myCard.BeginTransaction();

                        if (myCard.SelectApplicationbyAppID(AIDCSP).Success)
                        {
                            if (myCard.SelectFilebyID(TSEC_Filetable).Success)
                            {
                                CardResponse cResp = null;


                                // Writing from offset 0 replaces the table from its start with the
                                // full 2048-byte buffer.
                                cResp = myCard.writeBinaryFile(bTableData, 0);

                                if (cResp.Success)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                    finally
                    {
                        myCard.EndTransaction();
                    }
                }

                return false;
            }

            /// <summary>
            /// Removes a file and its entry by name. It returns false when the entry is missing,
            /// and also for a directory, because bRet then stays false and the entry is kept.
            /// </summary>
            public static bool deleteFile(SmartCard myCard, string sDirName, string sFileName)
            {
                bool bRet = false;

                // A missing entry makes File null, and there is nothing to delete.
                FileEntry File = quanevioVFS.getEntry(myCard, sDirName, sFileName, false);
                if (File == null)
                    return false;



                // Names starting with "ksc" or "kxc" keep their record content; only the table
                // entry is removed.
                if ((sFileName.StartsWith("ksc")) || (sFileName.StartsWith("kxc")))
                {
                    bRet = true; //erase the Metadata only
                }
                else
                {
                    if (File.isDirectory == false)
                    {
                        // The single zero byte is what getNextFreeRecord reads as a free record.
                        // The call also sets FileSize to 1 and rewrites the entry just before
                        // deleteEntry drops it.
                        bRet = quanevioVFS.updateFile(myCard, File, new Byte[1] { 0 });
                    }
                }


                // deleteEntry runs only when the step above succeeded, because && stops at false.
                return bRet && quanevioVFS.deleteEntry(myCard, File);
            }

            public static byte[] readFile(SmartCard myCard, string sDirName, string sFileName)
            {
                //Get Metadata to retrieve record number
                FileEntry f = quanevioVFS.getEntry(myCard, sDirName, sFileName, false);

                // A missing entry gives null here, so the result is null.
                return readFile(myCard, f);
            }

            /// <summary>
            /// Builds a new entry in memory without writing to the card. The caller must set
            /// RecordNr and save it, as writeCMAPFile does through updateFile.
            /// </summary>
            public static FileEntry createFile(SmartCard myCard, string sDirName, string sFileName, FileAccessRigths ac, bool bInvisible, MiniDriverContainerInfo cInfo = null, int size = 0)
            {
                // Only the case with both names empty is rejected; one empty name passes.
                if (sDirName == "" && sFileName == "")
                {
                    return null;
                }

                if (myCard == null || !myCard.Connected)
                {
                    return null;
                }

                try
                {
                    List<FileEntry> files = quanevioVFS.ListFiles(myCard, sDirName);

                    // The duplicate check ignores case, unlike getEntry's comparison. If ListFiles
                    // returns null, the loop throws and the catch leads to a null result.
                    foreach (FileEntry f in files)
                    {
                        if (f.Filename.ToLower() == sFileName.ToLower())
                        {
                            //There is a File with this name already
                            return null;
                        }
                    }

                    FileEntry file = new FileEntry();
                    file.Dirname = sDirName;
                    file.Filename = sFileName;
                    file.Accessrights = (byte)ac;
                    if (bInvisible)
                    {
                        // Flag value 1 marks the entry invisible. The directory bit 8 is never set
                        // here.
                        file.Flags = 1;
                    }
                    file.EntryVersion = 1;
                    // Record 0 is a placeholder until the caller assigns a real record.
                    file.RecordNr = 0;

                    // Without cInfo, size is ignored, and FileSize, AppID, ContainerIndex and
                    // SecretID keep their defaults.
                    if (cInfo != null)
                    {
                        file.AppID = quanevioVFSAppIDs.getAppIDfromAID(cInfo.AID);
                        file.ContainerIndex = (byte)cInfo.iIndex;
                        file.SecretID = (short)(cInfo.myInfo.wQuanevioSecretID);
                        file.FileSize = size;
                    }

                    return file;
                }
                catch (Exception ex)
                {
                }

                return null;
            }

            /// <summary>
            /// Returns the response length minus 2, or 0 on any failure. For application
            /// "D2760000030102", rnr_or_Cert is selected as a file and read whole. Otherwise file
            /// "C000" is selected and rnr_or_Cert is read as a record.
            /// </summary>
            static private short getFileSize(SmartCard myCard, string aid, string rnr_or_Cert)
            {
                try
                {
                    myCard.BeginTransaction();

                    if (myCard.SelectApplicationbyAppID(aid).Success)
                    {
                        if (aid == "D2760000030102")
                        {
                            if (myCard.SelectApplicationbyFileID(rnr_or_Cert).Success)
                            {
                                CardResponse cResp = myCard.readBinaryFile();

                                if (cResp.Success)
                                {
                                    return (short)(cResp.Response.Length - 2);
                                }
                            }
                        }
                        else
                        {
                            if (myCard.SelectApplicationbyFileID("C000").Success)
                            {
                                CardResponse cResp = myCard.readRecord(rnr_or_Cert);

                                if (cResp.Success)
                                {
                                    return (short)(cResp.Response.Length - 2);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                finally
                {
                    myCard.EndTransaction();
                }

                return 0;
            }

            /// <summary>
            /// Scans records 1 to 48 and returns the first whose read gives exactly one byte equal
            /// to 0, the marker deleteFile writes. A record answering with more than one byte is in
            /// use. 0 means no free record was found or a step failed.
            /// </summary>
            static private byte getNextFreeRecord(SmartCard myCard, string sDirName, bool isSecured)
            {
                try
                {
                    myCard.BeginTransaction();

                    if (myCard.SelectApplicationbyAppID(AIDCSP).Success)
                    {
                        // Same isSecured choice as readFile and updateFile, so the search runs in
                        // the file the entry will use.
                        if (myCard.SelectFilebyID(isSecured ? TSEC_Protected : TSEC_Public).Success)
                        {
                            for (byte i = 1; i <= 48; i++)
                            {
                                // A record answering with anything else, such as a single nonzero
                                // byte, counts as neither used nor free and is skipped.
                                CardResponse cResp = myCard.readRecord((int)i);

                                if (cResp.Success && cResp.Response.Length > 1)
                                {
                                    continue;
                                }
                                else
                                {
                                    if ((cResp.Response.Length == 1) && (cResp.Response[0] == 0))
                                    {
                                        return i;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                finally
                {
                    myCard.EndTransaction();
                }

                return 0;
            }

            /// <summary>
            /// Reads record f.RecordNr from the file picked by f.isSecured. The master file is
            /// selected before the application. Returns null for a null entry or any failed step.
            /// </summary>
            static public byte[] readFile(SmartCard myCard, FileEntry f)
            {
                if (f != null)
                {
                    try
                    {
                        myCard.BeginTransaction();
                        myCard.SelectMF();


                        if (myCard.SelectApplicationbyAppID(AIDCSP).Success)
                        {
                            if (myCard.SelectFilebyID(f.isSecured ? TSEC_Protected : TSEC_Public).Success)
                            {
                                CardResponse cResp = myCard.readRecord((int)f.RecordNr);

                                if (cResp.Success)
                                {
                                    // A record can be longer than the stored size: with FileSize
                                    // 40 and a 100-byte record, only the first 40 bytes come back.
                                    // Shorter records are returned as read.
                                    if (f.FileSize < cResp.Response.Length)
                                    {
                                        //truncate the file ot the known length

                                        byte[] temp = new byte[f.FileSize];
                                        Array.Copy(cResp.Response, temp, f.FileSize);
                                        return temp;
                                    }
                                    else
                                    {
                                        return cResp.Response;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                    finally
                    {
                        myCard.EndTransaction();
                    }
                }

                return null;
            }

            static public bool updateFile(SmartCard myCard, string sDirName, string sFileName, Byte[] bData)
            {
                //Get Metadata to retrieve record number
                FileEntry f = getEntry(myCard, sDirName, sFileName, false);

                // A missing entry arrives as null, so the result is false.
                return updateFile(myCard, f, bData);
            }

            /// <summary>
            /// Writes bData into the entry's record, sets FileSize to its length, then rewrites the
            /// table entry. With null bData only the entry is rewritten. True only when every step
            /// that runs succeeds.
            /// </summary>
            static public bool updateFile(SmartCard myCard, FileEntry f, Byte[] bData)
            {
                if (f != null)
                {
                    try
                    {
                        myCard.BeginTransaction();

                        if (myCard.SelectApplicationbyAppID(AIDCSP).Success)
                        {
                            if (myCard.SelectFilebyID(f.isSecured ? TSEC_Protected : TSEC_Public).Success)
                            {
                                if (bData != null)
                                {
                                    CardResponse cResp = null;

                                    cResp = myCard.updateRecord((int)f.RecordNr, bData);

                                    if (cResp.Success)
                                    {
                                        f.FileSize = bData.Length;
                                        // The table rewrite opens its own transaction and
                                        // reselects the file table while this transaction is still
                                        // open.
                                        return updateFileEntry(myCard, f);
                                    }
                                }
                                else
                                {
                                    return updateFileEntry(myCard, f);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                    finally
                    {
                        myCard.EndTransaction();
                    }
                }


                return false;
            }

            static private bool updateFileEntry(SmartCard myCard, FileEntry f)
            {

                return UpdateOrInsertSingleFileMeta(myCard, f);
            }

            /// <summary>
            /// serializedCardCMAPData turns the raw CMAP file into its entries.
            /// </summary>
            public static CMAPEntry[] readCMAPEntries(SmartCard myCard)
            {
                Byte[] CMAPFile = readCMAPFile(myCard);
                serializedCardCMAPData cmapdata = new serializedCardCMAPData(CMAPFile);
                return cmapdata.Entries;
            }

            /// <summary>
            /// The entries are serialized and stored through writeCMAPFile, which creates the file
            /// entry when it is missing.
            /// </summary>
            public static bool writeCMAPEntries(SmartCard myCard, CMAPEntry[] lEntries)
            {
                serializedCardCMAPData cmapdata = new serializedCardCMAPData(lEntries);
                return writeCMAPFile(myCard, cmapdata.Serialize());
            }

            /// <summary>
            /// Pairs the i-th container record parsed from TSEC_System with the i-th CMAP entry,
            /// stopping at the shorter of the two. Slots beyond that stay null in the fixed
            /// 46-element array. Returns null when any select or read fails.
            /// </summary>
            public static MiniDriverContainerInfo[] readContainerInfo(SmartCard myCard)
            {
                try
                {
                    // Read before this method's transaction begins; readCMAPFile runs its own
                    // transactions.
                    CMAPEntry[] cmapArray = readCMAPEntries(myCard);

                    MiniDriverContainerInfo[] cis = new MiniDriverContainerInfo[46]; //MINIDRIVER_MAX_CONTAINERS
                    CMAPEntry[] cmapCopy = cmapArray.ToArray();


                    myCard.BeginTransaction();
                    if (!myCard.SelectApplicationbyAppID(AIDCSP).Success)
                    {
                        // Early returns still pass through finally, so the transaction is ended.
                        return null;
                    }

                    if (!myCard.SelectFilebyID(TSEC_System).Success)
                    {
                        return null;
                    }

                    Byte[] csp = myCard.readBinaryFile().Response;

                    if (csp == null)
                    {
                        return null;
                    }
                    serializedCardCSPData cspdata = new serializedCardCSPData(csp, myCard);


                    int i = 0;
                    foreach (CardContainerInfo x in cspdata.cci)
                    {
                        if (i >= cmapCopy.Length)
                        {
                            break;
                        }
                        else
                        {
                            // The index i is passed along as the container's position.
                            cis[i] = new MiniDriverContainerInfo(x, cmapCopy[i], i);
                        }
                        i++;
                    }
                    return cis;
                }
                catch (Exception ex)
                {
                }
                finally
                {
                    myCard.EndTransaction();
                }

                return null;
            }


            /// <summary>
            /// Returns the smaller of the container record count in TSEC_System and
            /// cmapArray.Length, or -1 on failure. Five records with 3 CMAP entries give 3; two
            /// records give 2.
            /// </summary>
            public static int getNextFreeIndex(SmartCard myCard, CMAPEntry[] cmapArray)
            {

                try
                {
                    myCard.BeginTransaction();


                    if (!myCard.SelectApplicationbyAppID(AIDCSP).Success)
                    {
                        return -1;
                    }

                    if (!myCard.SelectFilebyID(TSEC_System).Success)
                    {
                        return -1;
                    }

                    Byte[] csp = myCard.readBinaryFile().Response;

                    if (csp == null)
                    {
                        return -1;
                    }
                    serializedCardCSPData cspdata = new serializedCardCSPData(csp, myCard);


                    int i = 0;
                    foreach (CardContainerInfo x in cspdata.cci)
                    {
                        if (i >= cmapArray.Length)
                        {
                            break;
                        }
                        i++;
                    }
                    return i;
                }
                catch (Exception ex)
                {
                }
                finally
                {
                    myCard.EndTransaction();
                }

                return -1;
            }


            
            /// <summary>
            /// File identifiers, as hex strings, selected within the AIDCSP application.
            /// </summary>
            public static string TSEC_Info = "8040";
            public static string TSEC_System = "8041";
            public static string TSEC_Filetable = "8042";
            public static string TSEC_Public = "8043";
            public static string TSEC_Protected = "8044";

            /// <summary>
            /// Bit in FileEntry.Flags that getEntry requires when isDir is true.
            /// </summary>
            public static int FLAG_VFS_FILE_DIRECTORY = 8;

}
}
