/*
 * Supplies the bilingual text table for the card manager's user interface. The constructor hands
 * the chosen language to the base class mL and fills the inherited sData with rows of key, German
 * text and English text. The rows cover menu and settings entries, save dialogs, card information
 * labels, plug-in table headers, error messages, status notices and a loading prompt. No lookup
 * happens here: any code that resolves a key reads the table this constructor leaves in sData.
 */
using System;
using libSmartCard.UI;

namespace SydaTix
{
     /// <summary>
     /// Declares no members of its own; all behaviour beyond the table comes from mL.
     /// </summary>
     public class mlCardManager : mL
    {
         /// <summary>
         /// The language l reaches the base constructor first, and that constructor finishes before
         /// the body assigns sData, so the base constructor runs without this table in place.
         /// </summary>
         public mlCardManager(Languages l) : base(l)
         {
             // The array is rectangular with three columns, so the compiler rejects a row with a
             // missing or extra entry. Column 0 is the key, column 1 the German text and column 2
             // the English text. In rows such as iATR or hName both texts are identical. All keys
             // are distinct, and odd spellings such as bSupportProtololl and iFreeMen are the keys
             // themselves, so any caller must use that exact spelling. The trailing comma after
             // the last row is legal in a C# initializer.
             sData = new string[,]
             {
                { "menu_PinPad", "PinPad Unterstützung", "PinPad support" },
                { "menu_SupportProt", "Supportprotokoll erstellen", "Create support protocol" },
                { "menu_InstallProt", "Installationsprotokoll erstellen", "Create installation protocol" },
                { "menu_Plugins", "Plug-Ins", "Plug-Ins" },
                { "menu_Support", "Support Informationen", "Support information" },
                { "menu_AGB", "Nutzungsbedingungen", "Terms of use" },
                { "menu_MacIfd", "MacOS IFD konfigurieren", "Configure MacOS IFD" },
                { "menu_ansichtToolStripMenuItem", "Ansicht", "View" },
                { "mEinstellungen", "Einstellungen", "Configuration" },
                { "mExtendedLength", "Erweitere Länge nutzen", "Use extended length" },
                { "mOnlineCertCheck", "Online Zertifikatsprüfung", "Certificate check online" },
                { "bExtended", "Ansicht: Erweitert", "View: Extended" },
                { "bSupportProtololl", "Supportprotokoll", "Support protocol" },
                { "menu_formattoolStart", "Formattool (V1) starten", "start Formattool (V1)" },
                { "menu_sdKartenCheck", "Kartenstatus prüfen", "check cardstate" },
                { "mSaveFile", "Speichern unter", "Save file as" },
                { "mSaveInstall", "Installationsprotokoll speichern unter", "Save installation protocol as" },
                { "mSaveSupport", "Supportprotokoll speichern unter", "Save support protocol as" },
                { "mSupportSuccess", "Supportprotokoll wurde erfolgreich erzeugt", "Support protocol generation successful" },
                { "mSupportFail", "Bei der Erzeugung des Protokolls ist ein Fehler aufgetreten!", "Generation of support protocol failed." },
				
                { "iHeader", "Allgemeine Karteninformationen", "Card informations" },
                { "iCardNumber", "Kartennummer", "Card number" },
                { "iCardType", "Kartentyp", "Card type" },
                { "iChipType", "ChipTyp", "ChipType" },
                { "iATR", "ATR", "ATR" },
                { "iFreeMen", "Freier Speicher", "Free memory" },
                { "iMem", "Gesamtspeicher", "Card memory" },
                { "pHeader", "Plug-In Verwaltung", "Plug-In management" },
                { "hRanking", "Ranking", "Ranking" },
                { "hAktiv", "Aktiv", "Active" },
                { "hPro", "Professional", "Professional" },
                { "hName", "Name", "Name" },
                { "hVersion", "Version", "Version" },
                { "hBeschreibung", "Beschreibung", "Description" },
                { "hDoku", "Dokumentation", "Documentation" },
                { "ePlugInLoad", "Fehler beim Laden der Plug-Ins", "Error while loading plug-Ins" },
                { "eConnFailed", "Verbindung fehl geschlagen", "Connection failed" },
                { "eMainFormLoad", "Laden der Anwendung ist fehlgeschlagen. Vermutlich stimmt etwas mit den Kartenlesern nicht", "Loading application failed. Probably something with the readers went wrong" },
                { "nRemoved", "Selektierter Leser/Karte wurde entfernt", "Selected card/reader removed" },
                { "nCurrentReader", "Aktueller Leser", "Current Reader" },
                { "nReaderConnecting", "Verbinde mit Kartenleser", "Connecting to reader" },
                { "nSelectReader", "Kartenleser auswählen", "Select reader" },
                { "nCardManagerLoadOk", "CardManager geladen", "CardManager loaded" },
                { "nCardSuccess", "Smartcard erfolgreich ausgelesen", "Smartcard read successfully" },
                { "nLanguageChanged", "Sprache erfolgreich geändert", "Language changed successfully" },
                { "TESTVERSION", " - TESTVERSION - Nicht für Produktivbetrieb", " - TEST VERSION - not for production use" },
                { "LadenHeader", "Bitte warten", "Please wait" },
                { "LadenBody", "Lade Daten...", "Loading data..." },
             };
         }
    }
}
