/*
 * Holds the fixed APDU scripts that libPKCS15 uses on QUANEVIO 3 cards to create, rebuild or
 * remove the PKCS#15 application, its EF_DIR entry and the DF07/DF08 entries. Each PKCS15… method
 * returns one script as a single string whose entries are joined by '|'. Each public wrapper
 * splits one or two of these strings and returns the entries as an array, in the order the strings
 * are listed. An entry is either a "send:" line, holding a hex command and a second value after a
 * comma, or a '#' remark line. The caller wraps the arrays in SmartAPDU, and only the TokenInfo
 * entry is edited before that.
 */
using System;
using System.Collections.Generic;

namespace libPKCS15
{
    /// <summary>
    /// Holds no state: every member is static and each script is a string literal, so repeated
    /// calls return equal arrays.
    /// </summary>
    public class PKCS15ScriptPartsQUANEVIO3
    {
        public static String[] NullPinBrechen()
        {
            List<String> s = new List<string>();
            // Splits on the single character '|', so a script with n separators yields n + 1
            // entries, and remark lines stay in the array as entries of their own.
            s.AddRange(PKCS15NullPinBrechen().Split("|".ToCharArray()));
            return s.ToArray();
        }
        public static String[] Authentisieren()
        {
            List<String> s = new List<string>();
            s.AddRange(PKCS15Authentisieren().Split("|".ToCharArray()));
            return s.ToArray();
        }
        public static String[] ApplikationAnlegen()
        {
            List<String> s = new List<string>();
            s.AddRange(PKCS15ApplikationAnlegen().Split("|".ToCharArray()));
            return s.ToArray();
        }
        public static String[] ApplikationAktualisieren()
        {
            List<String> s = new List<string>();
            // Removal entries come first: the array starts with the two ApplikationLoeschen
            // entries and continues with every ApplikationAnlegen entry, so an existing
            // application is removed before it is created again.
            s.AddRange(PKCS15ApplikationLoeschen().Split("|".ToCharArray()));
            s.AddRange(PKCS15ApplikationAnlegen().Split("|".ToCharArray()));
            return s.ToArray();
        }
        public static String[] TranslateDF07DOLoeschen()
        {
            List<String> s = new List<string>();
            s.AddRange(PKCS15EF_TranslateDF07DOEintraegeLoeschen().Split("|".ToCharArray()));
            return s.ToArray();
        }
        public static String[] TranslateDF08DOLoeschen()
        {
            List<String> s = new List<string>();
            s.AddRange(PKCS15EF_TranslateDF08DOEintraegeLoeschen().Split("|".ToCharArray()));
            return s.ToArray();
        }
        /// <summary>
        /// createDF15QUANEVIO3 sends this only when no EF_DIR record contains the AID string it
        /// searches for; if sending fails, it overwrites a blank record instead.
        /// </summary>
        public static String[] EFDIR()
        {
            List<String> s = new List<string>();
            s.AddRange(PKCS15EF_DIREintrag().Split("|".ToCharArray()));
            return s.ToArray();
        }
        public static String[] TranslateDF()
        {
            List<String> s = new List<string>();
            // DF07 entries precede DF08 entries. createDF15QUANEVIO3 sends the combined array only
            // when DF07 and DF08 are both selectable and neither holds a selectable file 544F.
            s.AddRange(PKCS15EF_TranslateDODF07Eintraege().Split("|".ToCharArray()));
            s.AddRange(PKCS15EF_TranslateDODF08Eintraege().Split("|".ToCharArray()));
            return s.ToArray();
        }
        public static String[] ApplikationLoeschen()
        {
            List<String> s = new List<String>();
            // UnInstallApp sends this last, after deleting the 544F files and blanking the EF_DIR
            // record, and does not check its result.
            s.AddRange(PKCS15ApplikationLoeschen().Split("|".ToCharArray()));
            return s.ToArray();
        }
        #region Private Methodes

        public static String PKCS15NullPinBrechen()
        {
            return ("send: 002400000c000000000000313233343536, 9000");
        }
        public static String PKCS15Authentisieren()
        {
            return ("send: 00a4000000, 9000" +
            "|send: 0020000006313233343536, 9000");
        }
        /// <summary>
        /// The same two entries open ApplikationAktualisieren and make up ApplikationLoeschen.
        /// </summary>
        public static String PKCS15ApplikationLoeschen()
        {
            return
            ("send: 00a4080402df1500, 9000" +
             "|send: 00e40000, 9000");
        }
        /// <summary>
        /// The DF08 variant below is identical except for the DF identifier inside its first and
        /// third entries; the second and fourth entries match character for character.
        /// </summary>
        public static String PKCS15EF_TranslateDODF07Eintraege()
        {
            return
                  ("send: 00a4080402df0700, 9000" +
                  "|send: 00 e0 00 00 2D622B80020048820504410048018302544F8502030088008A0105AB118401DC8401E28401E48401B28401B39000, 9000" +
            "|send: 00a4080404df07544F00, 9000" +
            "|send: 00E2000010B80380010A89011DB80380011D89011D, 9000");
        }
        public static String PKCS15EF_TranslateDODF08Eintraege()
        {
            return
                ("send: 00a4080402df0800, 9000" +
                "|send: 00 e0 00 00 2D622B80020048820504410048018302544F8502030088008A0105AB118401DC8401E28401E48401B28401B39000, 9000" +
            "|send: 00a4080404df08544F00, 9000" +
            "|send: 00E2000010B80380010A89011DB80380011D89011D, 9000");
        }
        /// <summary>
        /// Like its DF08 counterpart, it has four entries and differs from it only in the DF
        /// identifier; its first entry equals the first entry of PKCS15Authentisieren.
        /// </summary>
        public static String PKCS15EF_TranslateDF07DOEintraegeLoeschen()
        {
            return
                ("send: 00a4000000, 9000" +
                   "|send: 00a4080402df0700, 9000|send: 00a4080404df07544F00, 9000|send: 00e40000, 9000");
        }
        public static String PKCS15EF_TranslateDF08DOEintraegeLoeschen()
        {
            return
                ("send: 00a4000000, 9000" +
                   "|send: 00a4080402df0800, 9000|send: 00a4080404df08544F00, 9000|send: 00e40000, 9000");
        }
        /// <summary>
        /// The record appended here holds the same entry that createDF15QUANEVIO3 searches for, and
        /// that UnInstallApp blanks, by AID.
        /// </summary>
        public static String PKCS15EF_DIREintrag()
        {
            return
                ("send: 00a4000c, 9000" +
                 "|send: 00a4090c022f00, 9000" +
                 "|send: 00 e2 00 00 23 61 214F 0C A000000063504B43532D313550 0B 54 43 4F 53 20 50 4B 43 53 31 3551 04 3F 00 DF 15, 9000");
        }
        /// <summary>
        /// Only the TokenInfo write carries the placeholders ((, §§, !!, $$, ?? and )).
        /// createDF15QUANEVIO3 edits the first entry that holds all six, replacing them with the
        /// card number, a label built from it and lengths derived from both. Adding all six markers
        /// to an earlier entry would therefore move the substitution there.
        /// </summary>
        public static String PKCS15ApplikationAnlegen()
        {
            // Each section opens with a '#' remark naming the object it creates, followed by a
            // create entry, a select entry and usually a write entry. The PrKDF section stops
            // after its select; createDF15QUANEVIO3 writes the per-key entries into file 4401 of
            // DF15 after this script has been sent.
            return ("# -------------------------------------------------------------------------------------" +
                "|# PKCS#15 App anlegen und strukturen generieren" +
                "|# Create PKCS15 Application (DF15)" +
                "|send: 00e000002A62288302DF158A0105820138AB0E8401A48401E08401A28401E49000840CA000000063504B43532D3135, 9000" +
                "|send: 00a4080402df1500, 9000" +
                "|#Create EF (SE)" +
                "|send: 00e0000027622580020010820504410010018302534585020C0088008A0105AB0B8401B28401B38401E29000, 9000" +
                "|send: 00a4080404df15534500, 9000" +
                "|send: 00E20000107B0E8001018A0105A406950108830100, 9000" +
                "|# Create EF (ODF)" +
                "|send: 00e0000026622480020100820101830250318A0105AB148401B08401B18401D68401D78401A08401E49000, 9000" +
                "|send: 00a4080404df15503100, 9000" +
                "|send: 00d6000018 A0063004 04024401 A4063004 04024402 A8063004 04024404, 9000" +
                "|# Create EF (TokenInfo)" +
                "|send: 00e0000026622480020100820101830250328A0105AB148401B08401B18401D68401D78401A08401E49000, 9000" +
                "|send: 00a4080404 df15 503200, 9000" +
                "|send: 00d60000(( 30 §§ 020100 04!!$$  0C 14 542D53797374656D732049444B65792043617264 0C ?? )) 0302 0780, 9000" +

                "|# Create EF (CDF)" +
                "|send: 00e0000026622480020500820101830244028A0105AB148401B08401B18401D68401D78401A08401E49000, 9000" +
                "|send: 00a4080404df15440200, 9000" +
                "|send: 00d60000FF3030301B0C1645787465726E616C20436572746966696361746520310301003003040181A10C300A300804063F00DF0843313030301B0C1645787465726E616C20436572746966696361746520320301003003040182A10C300A300804063F00DF0843323030301B0C1645787465726E616C20436572746966696361746520330301003003040183A10C300A300804063F00DF0843333030301B0C1645787465726E616C20436572746966696361746520340301003003040184A10C300A300804063F00DF0843343030301B0C1645787465726E616C20436572746966696361746520350301003003040185A10C300A300804063F00DF0843353030301B0C, 9000" +
                "|send: 00d600FFFF1645787465726E616C20436572746966696361746520360301003003040186A10C300A300804063F00DF0843363030301B0C1645787465726E616C20436572746966696361746520370301003003040187A10C300A300804063F00DF0843373030301B0C1645787465726E616C20436572746966696361746520380301003003040188A10C300A300804063F00DF0843383030301B0C1645787465726E616C20436572746966696361746520390301003003040189A10C300A300804063F00DF0843393030301B0C1645787465726E616C2043657274696669636174652041030100300304018AA10C300A300804063F00DF08433A3033301E0C1954727573, 9000" +
                "|send: 00d601FEFF7443656E74657220436572746966696361746520310301003003040171A10C300A300804063F00DF0743313033301E0C19547275737443656E74657220436572746966696361746520320301003003040172A10C300A300804063F00DF0743323033301E0C19547275737443656E74657220436572746966696361746520330301003003040173A10C300A300804063F00DF0743333033301E0C19547275737443656E74657220436572746966696361746520340301003003040174A10C300A300804063F00DF0743343033301E0C19547275737443656E74657220436572746966696361746520350301003003040175A10C300A300804063F00DF074335, 9000" +
                "|send: 00d602FD353033301E0C19547275737443656E74657220436572746966696361746520360301003003040176A10C300A300804063F00DF074336, 9000" +
                "|# Create EF (PrKDF)" +
                "|send: 00e0000026622480020500820101830244018A0105AB148401B08401B18401D68401D78401A08401E49000, 9000" +
                "|send: 00a4080404df15440100, 9000" +
                "|# Create EF (AODF)" +
                "|send: 00e0000026622480020100820101830244048A0105AB148401B08401B18401D68401D78401A08401E49000, 9000" +
                "|send: 00a4080404df15440400, 9000" +
                    "|send: 00d60000613030300C0C0350494E030206C00401023003040101A11B3019030200880A010102010602010002010AA00100300404023F00302D30090C0350554B030206C03003040102A11B3019030200890A010102010802010002010AA00101300404023F00, 9000");
        }
        #endregion
    }
}
