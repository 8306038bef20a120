/*
 * Builds the contents of four PKCS#15 directory files and writes each one to a card of one exact
 * type. ApplikationAktualisieren drives the whole run. It encodes token info from the card number
 * and a fixed list of four PIN objects, then builds key and certificate lists from two XML files
 * found under a path prefix. Each result goes to UpdateFile, which inside one card transaction
 * selects the MF, then the application DF15, then empties, selects, writes and activates the
 * target file. Key and certificate rows are numbered from "0" in row order, and a key's pinid is
 * meant to name one of the auth IDs 01 to 04 that the PIN file defines.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using libPKCS15.classes;

namespace libPKCS15;

/// <summary>
/// Holds only static methods and no fields, so calls share nothing except the card object and
/// config path passed in.
/// </summary>
public class PKCS15ScriptPartsQUANEVIO4
{
    /// <summary>
    /// Writes the four PKCS#15 files in a fixed order: token info, PINs, keys, certificates. It
    /// stops at the first failure, and a key or certificate list that could not be built (null)
    /// counts as one before its file is touched. Files written before that point keep their new
    /// content, so the card can be left partly updated.
    /// </summary>
    public static bool ApplikationAktualisieren(libSmartCard.SmartCard myCard, string pathToConfig)
    {
        var bTokenData = CreateTokenInfo(myCard.getCardNumber());
        // The file ID travels as hex text to emptyFile and SelectFilebyID. The PIN, key and
        // certificate writes below use the same routine with other IDs.
        if (!UpdateFile(myCard, "5032", bTokenData))
        {
            return false;
        }

        var bPinFile = CreatePinInfo();
        if (!UpdateFile(myCard, "4404", bPinFile))
        {
            return false;
        }

        // pathToConfig is joined to the XML file name by plain string concatenation, so it must
        // end in a separator: "C:\cfg\" gives "C:\cfg\libPKCS15QUANEVIO4IDLM.xml", but "C:\cfg"
        // gives "C:\cfglibPKCS15QUANEVIO4IDLM.xml".
        var bKeyFile = CreateKeyInfo(pathToConfig, myCard);
        if (bKeyFile == null || !UpdateFile(myCard, "4401", bKeyFile))
        {
            return false;
        }

        // In CreateCertificateInfo, ReadXml runs before its try block. So an unreadable
        // certificate XML throws out of this method instead of producing false, after the first
        // three files have already been written.
        var bCertFile = CreateCertificateInfo(pathToConfig, myCard);
        if (bCertFile == null || !UpdateFile(myCard, "4402", bCertFile))
        {
            return false;
        }

        return true;
    }
    
    /// <summary>
    /// Acts only on cards reporting type "QUANEVIO 4 IDLM". Any other type, a failed step or an
    /// exception returns false. The transaction is always ended in the finally block, whichever way
    /// the method leaves.
    /// </summary>
    private static bool UpdateFile(libSmartCard.SmartCard myCard, string fileID, byte[] bFileData)
    {
        // The comparison is an exact, case-sensitive string equality, so any other spelling skips
        // the transaction entirely and falls to the final return false.
        if (myCard.getCardType() == "QUANEVIO 4 IDLM")
        {
            try
            {
                // BeginTransaction sits inside the try, so the finally block calls EndTransaction
                // even when BeginTransaction itself throws.
                myCard.BeginTransaction();
                var result = myCard.SelectMF();
                if (result.Success)
                {
                    // If selecting the application fails, there is no return inside this branch.
                    // Control leaves the try, finally ends the transaction, and the return false
                    // at the bottom is reached.
                    result = myCard.SelectApplicationbyFileID(new byte[] {0xdf, 0x15});
                    if (result.Success)
                    {
                        // emptyFile takes the ID itself, and the file is then selected again by
                        // the same ID. That is needed because writeBinaryFile and activateFile
                        // take no ID and act on whatever file is currently selected.
                        result = myCard.emptyFile(fileID);
                        if (result.Success)
                        {
                            result = myCard.SelectFilebyID(fileID);
                            if (result.Success)
                            {
                                result = myCard.writeBinaryFile(bFileData);
                                if (result.Success)
                                {
                                    result = myCard.activateFile();

                                    return true;
                                }

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs after every return above and after a swallowed exception. In the exception
                // case, execution then continues to the final return false.
                myCard.EndTransaction();
            }
        }

        // Reached for a card of another type, a failed application selection, or any exception
        // caught above.
        return false;
    }
    
    /// <summary>
    /// Encodes one sequence: version v1, the serial as an octet string, a fixed manufacturer UTF8
    /// string, the label, and token flags. For CardSerialNumber "1234", the label text is the fixed
    /// prefix followed by "1234". The result is what ApplikationAktualisieren writes to file 5032.
    /// </summary>
    public static byte[] CreateTokenInfo(string CardSerialNumber)
    {
        var Sequence = new libASN1std.asn1Sequence();
        var version = libASN1std.asn1Integer.v1();
        Sequence.Add(version);
        
        // The same card number string is passed through HexStringToByte here but used verbatim as
        // text in the label below, so one value has to serve both purposes.
        var serialNumber = new libASN1std.asn1Octetstring(libPCSC.HelperClass.HexStringToByte(CardSerialNumber));
        Sequence.Add(serialNumber);
        
        var manufacturerID = new libASN1std.asn1UTF8string(Encoding.UTF8.GetBytes("DEUTSCHE TELEKOM SECURITY GMBH"));
        Sequence.Add(manufacturerID);

        // The label goes under context tag 0x80 (primitive [0]) with UTF-8 bytes, rather than as a
        // universal UTF8String like the manufacturer field.
        var label = new libASN1std.asn1Unspecific(0x80);
        label.setData(Encoding.UTF8.GetBytes("QUANEVIO4 IDLM Card " + CardSerialNumber));
        Sequence.Add(label);

        // An eight-bit flag string with only bit 0 set. asn1BitString gets 4 as its second
        // argument here, while CreatePinInfo passes 7, 3 or 0 for its own flag strings.
        var bitString = new libPCSC.BitString(8);
        bitString.Set(0);
        var flags = bitString.GetBytes();
        var tokenflags = new libASN1std.asn1BitString(flags, 4);
        Sequence.Add(tokenflags);

        return Sequence.asArray;
    }

    /// <summary>
    /// Reads one certificate per "Cert" row of libPKCS15QUANEVIO4IDLMCerts.xml. If an exception occurs
    /// partway through, null is returned rather than the rows encoded so far, as CreateKeyInfo does.
    /// </summary>
    public static byte[] CreateCertificateInfo(string PathToConfig, libSmartCard.SmartCard myCard)
    {
        var ds = new DataSet();
        // The XML is read before the try, so a missing or malformed file throws to the caller
        // instead of producing null.
        ds.ReadXml(PathToConfig + "libPKCS15QUANEVIO4IDLMCerts.xml");

        // Counts rows and becomes each entry's Id text: the first Cert row gets "0", the second
        // "1", and so on.
        var i = 0;

        var SeqOfObj = new libASN1std.asn1Sequence();

        try
        {
            // If the XML has no Cert table, Tables returns null and the loop throws, which the
            // catch below turns into null. Rows are encoded in document order.
            foreach (DataRow dr in ds.Tables["Cert"].Rows)
            {
                var Sequence = new libASN1std.asn1Sequence();

                // Find out if there is a 05 Offset to use -----------------------------------
                var tmpArr = ((string)dr["certificate"]).Split("-".ToCharArray());
                PKCS15KeyInfo pki;
                // A "certificate" value containing a dash, such as "C000-02", selects the
                // constructor taking true. A value with no dash selects the card-only constructor.
                // The same split is repeated below to extract the parts.
                if (tmpArr.Length > 1)
                {
                    pki = new PKCS15KeyInfo(true, myCard);
                }
                else
                {
                    pki = new PKCS15KeyInfo(myCard);
                }

                pki.Application = "PKCS15";

                pki.Id = (i++).ToString();
                pki.Name = (string)dr["name"];
                pki.QUANEVIOId = (string)dr["id"];

                // Split in Certfile and Offset
                var HexArray1 = ((string)dr["certificate"]).Split("-".ToCharArray());
                // Only the first two dash-separated parts are used: "C000-02-07" gives file "C000"
                // and record "02", and "07" is dropped.
                pki.CertificateFile = HexArray1[0];
                if (HexArray1.Length > 1)
                {
                    pki.CertificateRecord = HexArray1[1];
                }
                else
                {
                    pki.CertificateRecord = "";
                }

                // The apppath column must be hex text. The bytes are turned back into hex text
                // when the path string is assembled below.
                pki.ApplicationPathBytes = libPCSC.HelperClass.HexStringToByte((string)dr["apppath"]);
                
                // The first element holds the label from the name column and a usage-flag bit
                // string built from an empty BitString.
                var asn1SeqCommonKeyAttributes = new libASN1std.asn1Sequence();
                var asn1UtfLabel = new libASN1std.asn1UTF8string(pki.Name);
                var bitStringUsageFlags = new libPCSC.BitString("");
                var asn1bitStringUsageFlags = new libASN1std.asn1BitString(bitStringUsageFlags.GetBytes());
                asn1SeqCommonKeyAttributes.Add(asn1UtfLabel);
                asn1SeqCommonKeyAttributes.Add(asn1bitStringUsageFlags);

                Sequence.Add(asn1SeqCommonKeyAttributes);

                var asn1SeqCommonCertificateAttributes = new libASN1std.asn1Sequence();
                // Here the Id string goes straight to asn1Octetstring, while CreateKeyInfo first
                // passes it through HexStringToByte. Any change to either side must keep both
                // producing the same ID bytes for a key and its certificate to match.
                var asn1SeqOctetString = new libASN1std.asn1Octetstring(pki.Id);
                asn1SeqCommonCertificateAttributes.Add(asn1SeqOctetString);
                Sequence.Add(asn1SeqCommonCertificateAttributes);

                // The path is nested as sequence, then sequence, then an element tagged 0x30 that
                // holds the path octet string and, optionally, an offset INTEGER.
                var seqSeqDERX509CertificateComplex = new libASN1std.asn1Sequence();
                var childSeqSeq = new libASN1std.asn1Sequence();

                // Check if we have an offset for the Cert
                if (pki.CertificateRecord != "")
                {
                    // The record text is converted from hex into the INTEGER content, so "02"
                    // becomes the single content byte 02.
                    var bOffset = libPCSC.TLVObject.generateTLVObject(0x02, libSmartCard.SBConvert.HexStringToByte(pki.CertificateRecord));

                    // if there is an offset, then encode the tag into it
                    var certKeyPath = new libASN1std.asn1Unspecific(0x30,
                        libSmartCard.SBConvert.Combine(
                        [
                            libPCSC.TLVObject.generateTLVObject(0x04,
                                libSmartCard.SBConvert.HexStringToByte("3F00" +
                                          libSmartCard.SBConvert.HexValuesToHexString(pki.ApplicationPathBytes) +
                                          pki.CertificateFile)),
                            bOffset
                        ]));
                    // The path text is "3F00", then the application path, then the file. With
                    // apppath rendered as "DF15" and file "C000", it is "3F00DF15C000".
                    childSeqSeq.Add(certKeyPath);
                }
                else
                {
                    // Without a record, only the path octet string goes inside the 0x30 element.
                    var certKeyPath = new libASN1std.asn1Unspecific(0x30,
                        libPCSC.TLVObject.generateTLVObject(0x04,
                            libSmartCard.SBConvert.HexStringToByte("3F00" +
                                      libSmartCard.SBConvert.HexValuesToHexString(pki.ApplicationPathBytes) +
                                      pki.CertificateFile)));
                    childSeqSeq.Add(certKeyPath);
                }

                seqSeqDERX509CertificateComplex.Add(childSeqSeq);
                Sequence.Add(seqSeqDERX509CertificateComplex);

                // Entries accumulate in one outer sequence in row order. With no rows, that outer
                // sequence stays empty.
                SeqOfObj.Add(Sequence);
            }
        }
        catch (Exception)
        {
            // Any failure inside the loop discards all entries built so far. This includes a
            // missing column, a DBNull value cast to string, or bad hex.
            return null;
        }

        return SeqOfObj.asArray;
    }

    /// <summary>
    /// Reads one key per "Key" row of libPKCS15QUANEVIO4IDLM.xml. Ids are counted from "0" in row
    /// order, the same way CreateCertificateInfo numbers its "Cert" rows. So the nth key and the
    /// nth certificate share an Id, and that only links the intended pair if both files list them
    /// in the same order. Any exception returns null rather than a partial result.
    /// </summary>
    public static byte[] CreateKeyInfo(string PathToConfig, libSmartCard.SmartCard myCard)
    {
        // Works in two passes: first every Key row becomes a PKCS15KeyInfo, then each of those is
        // encoded. A failure in either pass yields null.
        var arrKeyInfo = new List<PKCS15KeyInfo>();

        try
        {
            arrKeyInfo.Clear();

            var ds = new DataSet();
            ds.ReadXml(PathToConfig + "libPKCS15QUANEVIO4IDLM.xml");

            var i = 0;

            // A missing Key table makes Tables return null, so the loop throws and the method
            // returns null.
            foreach (DataRow dr in ds.Tables["Key"].Rows)
            {
                // Find out if there is a 05 Offset to use -----------------------------------
                var tmpArr = ((string)dr["private"]).Split("-".ToCharArray());
                PKCS15KeyInfo pki;
                // A dash in the "private" column decides which constructor is used, just as the
                // "certificate" column does in CreateCertificateInfo.
                if (tmpArr.Length > 1)
                {
                    pki = new PKCS15KeyInfo(true, myCard);
                }
                else
                {
                    pki = new PKCS15KeyInfo(myCard);
                }

                pki.Application = "PKCS15";

                pki.Id = (i++).ToString();
                pki.Name = (string)dr["name"];
                // The tcosid column is later converted from hex into the key-reference INTEGER.
                pki.QUANEVIOId = (string)dr["tcosid"];

                // Split in Publickey and Offset
                var HexArray1 = ((string)dr["public"]).Split("-".ToCharArray());
                pki.PublicKeyFile = HexArray1[0];
                // int.Parse throws on non-numeric text, so the method returns null. Values below
                // 1024 are stored as ECC sizes and others as RSA: "256" goes to KeysizeinBitsECC
                // and "2048" to KeysizeinBitsRSA.
                var keySize = int.Parse((string)dr["keysize"]);
                if (keySize < 1024)
                {
                    pki.KeysizeinBitsECC = keySize;
                }
                else
                {
                    pki.KeysizeinBitsRSA = keySize;
                }

                // Like the certificate column, only the part after the first dash is kept:
                // "4E01-03" gives file "4E01" and record "03".
                if (HexArray1.Length > 1)
                {
                    pki.PublicKeyRecord = HexArray1[1];
                }
                else
                {
                    pki.PublicKeyRecord = "";
                }

                // Split in Privatekey and Offset

                var HexArray2 = ((string)dr["private"]).Split("-".ToCharArray());
                pki.PrivateKeyFile = HexArray2[0];
                if (HexArray2.Length > 1)
                {
                    pki.PrivateKeyRecordOffset = HexArray2[1];
                }
                else
                {
                    pki.PrivateKeyRecordOffset = "";
                }

                // pinid is hex text that becomes the authId octet string. "01" to "04" correspond
                // to the auth IDs that CreatePinInfo writes.
                pki.PintoUse = (string)dr["pinid"];
                pki.ApplicationPathBytes = libPCSC.HelperClass.HexStringToByte((string)dr["apppath"]);

                arrKeyInfo.Add(pki);
            }

            // Extract the created Keyinfo-structure

            // C_PrivateKeyAttributes SEQUENCE
            var aPrvKeySeq = new List<byte[]>();

            // Encodes one private-key entry per config row, keeping row order. Each entry holds
            // the common key attributes, the common private key attributes, the [0] subject key id
            // block and the [1] path and size block.
            foreach (var pki in arrKeyInfo.ToArray())
            {
                // CommonKeyAttributes SEQUENCE
                var bCommonKeyAttributes = libPCSC.TLVObject.generateTLVObject(0x0C, libSmartCard.SBConvert.StringToHexValues(pki.Name)); //label

                // Both this flag value and the private usage flags below are fixed constants,
                // identical for every key, and are not read from the config.
                var bBitFlagsKeyUsage =
                    libPCSC.TLVObject.generateTLVObject(0x03, libSmartCard.SBConvert.HexStringToByte("0080"));

                // 1 octetstring:
                var bAuthId =
                    libPCSC.TLVObject.generateTLVObject(0x04, libSmartCard.SBConvert.HexStringToByte(pki.PintoUse));

                var bCommonKeyAttrSeq =
                    libPCSC.TLVObject.generateTLVObject(0x30,
                        libSmartCard.SBConvert.Combine([bCommonKeyAttributes, bBitFlagsKeyUsage, bAuthId]));

                // CommonPrivateKeyAttributes SEQUENCE
                var bId =
                    libPCSC.TLVObject.generateTLVObject(0x04, libSmartCard.SBConvert.HexStringToByte(pki.Id));

                var bPrvKeyUsageFlags =
                    libPCSC.TLVObject.generateTLVObject(0x03,
                        libSmartCard.SBConvert.HexStringToByte("0070"));

                // The key reference INTEGER comes from the tcosid hex text, and the Id octet
                // string comes from the row counter.
                var bKeyRef =
                    libPCSC.TLVObject.generateTLVObject(0x02, libSmartCard.SBConvert.HexStringToByte(pki.QUANEVIOId));

                var bCommonPrivateKeyAttrSeq =
                    libPCSC.TLVObject.generateTLVObject(0x30,
                        libSmartCard.SBConvert.Combine([bId, bPrvKeyUsageFlags, bKeyRef]));

                var bKeyIdType = libPCSC.TLVObject.generateTLVObject(0x02, (byte)0x04);
                // A null SubjectKeyHash becomes an empty array, so the octet string is still
                // emitted with length zero. It is wrapped together with the INTEGER 04 as A0, 30,
                // A0, 30.
                var bKeyHash = libPCSC.TLVObject.generateTLVObject(0x04, pki.SubjectKeyHash ?? []);
                var bAlblsubjecctkeyid = libPCSC.TLVObject.generateTLVObject(0xA0,
                    libPCSC.TLVObject.generateTLVObject(0x30,
                        libPCSC.TLVObject.generateTLVObject(0xA0,
                            libPCSC.TLVObject.generateTLVObject(0x30,
                                libSmartCard.SBConvert.Combine([bKeyIdType, bKeyHash])))));

                byte[] bPrvKeyPath;
                // The path is built from the public key file and record columns. A record adds an
                // offset INTEGER after the path octet string; otherwise only the path is wrapped.
                if (pki.PublicKeyRecord != "")
                {
                    var bOffset = libPCSC.TLVObject.generateTLVObject(0x02,
                        libSmartCard.SBConvert.HexStringToByte(pki.PublicKeyRecord));
                    bPrvKeyPath = libPCSC.TLVObject.generateTLVObject(0x30,
                        libSmartCard.SBConvert.Combine(
                        [
                            libPCSC.TLVObject.generateTLVObject(0x04,
                                libSmartCard.SBConvert.HexStringToByte("3F00" +
                                          libSmartCard.SBConvert.HexValuesToHexString(pki.ApplicationPathBytes) +
                                          pki.PublicKeyFile)),
                            bOffset
                        ]));
                }
                else
                {
                    bPrvKeyPath = libPCSC.TLVObject.generateTLVObject(0x30,
                        libPCSC.TLVObject.generateTLVObject(0x04,
                            libSmartCard.SBConvert.HexStringToByte("3F00" +
                                      libSmartCard.SBConvert.HexValuesToHexString(pki.ApplicationPathBytes) +
                                      pki.PublicKeyFile)));
                }

                // C_PrivateRSAKeyAttributes SEQUENCE
                var bSeqKeySize =
                    libPCSC.TLVObject.generateTLVObject(0x02,
                        libSmartCard.SBConvert.HexStringToByte(pki.isRSA
                            ? pki.KeysizeinBitsRSA.ToString("X4")
                            : pki.KeysizeinBitsECC.ToString("X4")));

                // 1 Pathinfo (not optional!)
                var bAblprikeypath = libPCSC.TLVObject.generateTLVObject(0xA1,
                    libPCSC.TLVObject.generateTLVObject(0x30,
                        libSmartCard.SBConvert.Combine([bPrvKeyPath, bSeqKeySize])));

                // The size INTEGER inside the [1] block is the X4 hex of the bit count, taken from
                // the RSA or ECC field according to isRSA: 2048 gives "0800" and 256 gives "0100".
                var privateKeyAttributeSeq =
                    libPCSC.TLVObject.generateTLVObject(0x30,
                        libSmartCard.SBConvert.Combine([bCommonKeyAttrSeq, bCommonPrivateKeyAttrSeq, bAlblsubjecctkeyid, bAblprikeypath]));

                aPrvKeySeq.Add(privateKeyAttributeSeq);
            }

            // The entries are joined back to back by Combine with no enclosing TLV, unlike
            // CreateCertificateInfo, which returns an outer sequence.
            return libSmartCard.SBConvert.Combine(aPrvKeySeq.ToArray());
        }
        catch (Exception)
        {
        }

        // Reached only after an exception in either pass.
        return null;
    }

    /// <summary>
    /// Encodes four fixed authentication objects from no input, with auth IDs 01, 02, 03 and 04 in
    /// that order. Objects one and three set flag bits 0 and 4 with minimum length 6. Objects two
    /// and four also set bits 6 and 7, pass 0 as the bit string argument, and use minimum length 8.
    /// All four share type 1, stored length 0, maximum 10 and path "3F00".
    /// </summary>
    public static byte[] CreatePinInfo()
    {
        // Each object is a single sequence holding its label, flags, an auth-attributes sequence
        // and a choice tagged 1. All four objects go into this outer sequence.
        var seqseqAuthenticationObject = new libASN1std.asn1Sequence();
        var seqCommonObjectAttributes = new libASN1std.asn1Sequence();
        var asn1Utf8StringLabel = new libASN1std.asn1UTF8string("PW1.CH");
        seqCommonObjectAttributes.Add(asn1Utf8StringLabel);
        var bitStringFlags = new libPCSC.BitString(8);
        bitStringFlags.Set(0);
        var asn1BitstringFlags = new libASN1std.asn1BitString(bitStringFlags.GetBytes(), 7);
        seqCommonObjectAttributes.Add(asn1BitstringFlags);
        var seqCommonAuthenticationObjectAttributes = new libASN1std.asn1Sequence();
        var asn1OctetStringAuthId = new libASN1std.asn1Octetstring(libPCSC.HelperClass.HexStringToByte("01"));
        seqCommonAuthenticationObjectAttributes.Add(asn1OctetStringAuthId);
        seqCommonObjectAttributes.Add(seqCommonAuthenticationObjectAttributes);
        // The choice tagged 0x01 wraps the PIN attributes: flags, type, minimum length, stored
        // length, maximum length, encoding and path.
        var choicePIN = new libASN1std.asn1Choice(0x01);
        var seqPIN = new libASN1std.asn1Sequence();
        var bitStringPWflags = new libPCSC.BitString(8);
        bitStringPWflags.Set(0);
        bitStringPWflags.Set(4);

        var asn1BitStringPWflags = new libASN1std.asn1BitString(bitStringPWflags.GetBytes(), 3);
        seqPIN.Add(asn1BitStringPWflags);
        var asn1enumeratedType = new libASN1std.asn1Enumerated(new byte[] { 1 });
        seqPIN.Add(asn1enumeratedType);
        var asn1integerMinLenght = new libASN1std.asn1Integer(6);
        seqPIN.Add(asn1integerMinLenght);

        var asn1integerStoredLenght = new libASN1std.asn1Integer(0);
        seqPIN.Add(asn1integerStoredLenght);

        var asn1integerMaxLength = new libASN1std.asn1Integer(10);
        seqPIN.Add(asn1integerMaxLength);

        var asn1encodingASCII = new libASN1std.asn1Enumerated(new byte[] { 0 });
        seqPIN.Add(asn1encodingASCII);

        var seqPinReference = new libASN1std.asn1Sequence();

        // The path is passed as a string to asn1Octetstring, whereas the auth IDs above go through
        // HexStringToByte.
        var asn1PinRef = new libASN1std.asn1Octetstring("3F00");

        seqPinReference.Add(asn1PinRef);
        seqPIN.Add(seqPinReference);

        choicePIN.Add(seqPIN);
        seqCommonObjectAttributes.Add(choicePIN);
        seqseqAuthenticationObject.Add(seqCommonObjectAttributes);

        // Differs from the first object only in its label, auth ID 02, extra flag bits 6 and 7
        // with argument 0, minimum length 8 and encoding value 1.
        var seqCommonObjectAttributes2 = new libASN1std.asn1Sequence();

        var asn1Utf8StringLabel2 = new libASN1std.asn1UTF8string("PW2.CH");
        seqCommonObjectAttributes2.Add(asn1Utf8StringLabel2);
        var bitStringFlags2 = new libPCSC.BitString(8);
        bitStringFlags2.Set(0);
        var asn1BitstringFlags2 = new libASN1std.asn1BitString(bitStringFlags2.GetBytes(), 7);
        seqCommonObjectAttributes2.Add(asn1BitstringFlags2);

        var seqCommonAuthenticationObjectAttributes2 = new libASN1std.asn1Sequence();
        var asn1OctetStringAuthId2 = new libASN1std.asn1Octetstring(libPCSC.HelperClass.HexStringToByte("02"));
        seqCommonAuthenticationObjectAttributes2.Add(asn1OctetStringAuthId2);

        seqCommonObjectAttributes2.Add(seqCommonAuthenticationObjectAttributes2);
        var choicePIN2 = new libASN1std.asn1Choice(0x01);
        var seqPIN2 = new libASN1std.asn1Sequence();
        var bitStringPWflags2 = new libPCSC.BitString(8);
        bitStringPWflags2.Set(0);
        bitStringPWflags2.Set(4);
        //  message Netkeyplus to ASN.1 for SmartCards p219
        bitStringPWflags2.Set(6);
        bitStringPWflags2.Set(7);
        var asn1BitStringPWflags2 = new libASN1std.asn1BitString(bitStringPWflags2.GetBytes(), 0);
        seqPIN2.Add(asn1BitStringPWflags2);
        var asn1enumeratedType2 = new libASN1std.asn1Enumerated(new byte[] { 1 });
        seqPIN2.Add(asn1enumeratedType2);
        var asn1integerMinLenght2 = new libASN1std.asn1Integer(8);
        seqPIN2.Add(asn1integerMinLenght2);

        var asn1integerStoredLenght2 = new libASN1std.asn1Integer(0);
        seqPIN2.Add(asn1integerStoredLenght2);

        var asn1integerMaxLength2 = new libASN1std.asn1Integer(10);
        seqPIN2.Add(asn1integerMaxLength2);

        var asn1encodingASCII2 = new libASN1std.asn1Enumerated(new byte[] { 1 });
        seqPIN2.Add(asn1encodingASCII2);
        var seqPinReference2 = new libASN1std.asn1Sequence();
        var asn1PinRef2 = new libASN1std.asn1Octetstring("3F00");
        seqPinReference2.Add(asn1PinRef2);
        seqPIN2.Add(seqPinReference2);
        choicePIN2.Add(seqPIN2);
        seqCommonObjectAttributes2.Add(choicePIN2);
        seqseqAuthenticationObject.Add(seqCommonObjectAttributes2);

        // Repeats the first object except for its label, auth ID 03 and encoding value 3.
        var seqCommonObjectAttributes5 = new libASN1std.asn1Sequence();
        var asn1Utf8StringLabel5 = new libASN1std.asn1UTF8string("Pin NetKeyPlus");
        seqCommonObjectAttributes5.Add(asn1Utf8StringLabel5);
        var bitStringFlags5 = new libPCSC.BitString(8);
        bitStringFlags5.Set(0);
        var asn1BitstringFlags5 = new libASN1std.asn1BitString(bitStringFlags5.GetBytes(), 7);
        seqCommonObjectAttributes5.Add(asn1BitstringFlags5);

        var seqCommonAuthenticationObjectAttributes5 = new libASN1std.asn1Sequence();
        var asn1OctetStringAuthId5 = new libASN1std.asn1Octetstring(libPCSC.HelperClass.HexStringToByte("03"));
        seqCommonAuthenticationObjectAttributes5.Add(asn1OctetStringAuthId5);
        seqCommonObjectAttributes5.Add(seqCommonAuthenticationObjectAttributes5);
        var choicePIN5 = new libASN1std.asn1Choice(1);
        var seqPIN5 = new libASN1std.asn1Sequence();
        var bitStringPWflags5 = new libPCSC.BitString(8);
        bitStringPWflags5.Set(0);
        bitStringPWflags5.Set(4);
        var asn1BitStringPWflags5 = new libASN1std.asn1BitString(bitStringPWflags5.GetBytes(), 3);
        seqPIN5.Add(asn1BitStringPWflags5);
        var asn1enumeratedType5 = new libASN1std.asn1Enumerated(new byte[] { 1 });
        seqPIN5.Add(asn1enumeratedType5);
        var asn1integerMinLenght5 = new libASN1std.asn1Integer(6);
        seqPIN5.Add(asn1integerMinLenght5);

        var asn1integerStoredLenght5 = new libASN1std.asn1Integer(0);
        seqPIN5.Add(asn1integerStoredLenght5);

        var asn1integerMaxLength5 = new libASN1std.asn1Integer(10);
        seqPIN5.Add(asn1integerMaxLength5);

        var asn1encodingASCII5 = new libASN1std.asn1Enumerated(new byte[] { 3 });
        seqPIN5.Add(asn1encodingASCII5);
        var seqPinReference5 = new libASN1std.asn1Sequence();
        var asn1PinRef5 = new libASN1std.asn1Octetstring("3F00");
        seqPinReference5.Add(asn1PinRef5);
        seqPIN5.Add(seqPinReference5);
        choicePIN5.Add(seqPIN5);
        seqCommonObjectAttributes5.Add(choicePIN5);
        seqseqAuthenticationObject.Add(seqCommonObjectAttributes5);

        // Repeats the second object except for its label and auth ID 04.
        var seqCommonObjectAttributes6 = new libASN1std.asn1Sequence();
        var asn1Utf8StringLabel6 = new libASN1std.asn1UTF8string("Puk NetKeyPlus");
        seqCommonObjectAttributes6.Add(asn1Utf8StringLabel6);
        var bitStringFlags6 = new libPCSC.BitString(8);
        bitStringFlags6.Set(0);
        var asn1BitstringFlags6 = new libASN1std.asn1BitString(bitStringFlags6.GetBytes(), 7);
        seqCommonObjectAttributes6.Add(asn1BitstringFlags6);

        var seqCommonAuthenticationObjectAttributes6 = new libASN1std.asn1Sequence();
        var asn1OctetStringAuthId6 = new libASN1std.asn1Octetstring(libPCSC.HelperClass.HexStringToByte("04"));
        seqCommonAuthenticationObjectAttributes6.Add(asn1OctetStringAuthId6);
        seqCommonObjectAttributes6.Add(seqCommonAuthenticationObjectAttributes6);

        var choicePIN6 = new libASN1std.asn1Choice(1);
        var seqPIN6 = new libASN1std.asn1Sequence();
        var bitStringPWflags6 = new libPCSC.BitString(8);
        bitStringPWflags6.Set(0);
        bitStringPWflags6.Set(4);
        //  message Netkeyplus to ASN.1 for SmartCards p219
        bitStringPWflags6.Set(6);
        bitStringPWflags6.Set(7);
        var asn1BitStringPWflags6 = new libASN1std.asn1BitString(bitStringPWflags6.GetBytes(), 0);
        seqPIN6.Add(asn1BitStringPWflags6);
        var asn1enumeratedType6 = new libASN1std.asn1Enumerated(new byte[] { 1 });
        seqPIN6.Add(asn1enumeratedType6);
        var asn1integerMinLenght6 = new libASN1std.asn1Integer(8);
        seqPIN6.Add(asn1integerMinLenght6);

        var asn1integerStoredLenght6 = new libASN1std.asn1Integer(0);
        seqPIN6.Add(asn1integerStoredLenght6);

        var asn1integerMaxLength6 = new libASN1std.asn1Integer(10);
        seqPIN6.Add(asn1integerMaxLength6);

        var asn1encodingASCII6 = new libASN1std.asn1Enumerated(new byte[] { 1 });
        seqPIN6.Add(asn1encodingASCII6);
        var seqPinReference6 = new libASN1std.asn1Sequence();
        var asn1PinRef6 = new libASN1std.asn1Octetstring("3F00");
        seqPinReference6.Add(asn1PinRef6);
        seqPIN6.Add(seqPinReference6);
        choicePIN6.Add(seqPIN6);
        seqCommonObjectAttributes6.Add(choicePIN6);
        seqseqAuthenticationObject.Add(seqCommonObjectAttributes6);

        // A key's pinid must be one of these four auth IDs to refer to an object in this file.
        return seqseqAuthenticationObject.asArray;
    }
}
