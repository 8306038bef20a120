/*
 * Provides the UI text as a key table in German and English for the base class mL, and a static
 * facade for it. The facade holds a single shared uiLang that starts in German. set switches that
 * instance's Language, and get forwards a key to its lookup, so a language change affects every
 * later get call.
 */
namespace libSmartCard.UI
{
    using System;

    /// <summary>
    /// Sprachressourcen der Oberfläche
    /// </summary>
    public class uiLang : mL
    {

        /// <summary>
        /// Initializes a new instance of the uiLang class.
        /// </summary>
        /// <param name="l">constructor sets the language</param>
        public uiLang(Languages l) : base(l)
        {
            // Each row holds a key, then the German text, then the English text. Several entries
            // are fragments with leading or trailing spaces that are joined with other text. For
            // example, "Bitte geben Sie " + name + " ein" matches "Please enter " + name + "", so
            // the English closing fragment is empty. "%%PIN%%" stays in both texts as a literal
            // token.
            this.sData = new string[,]{
                {"AppName", "Pritazo CardManager .NET", "Pritazo CardManager .NET"} ,
                {"gnCancel", "Abbrechen", "Cancel"} ,
                {"ReaderMenu", "Kartenleser", "Reader"} ,
                {"paceTitle", "PACE", "PACE"} ,
                {"paceInfo", "Bitte geben Sie Ihre CAN/Pin ein.", "Please enter the CAN/Pin."} ,
                {"peZiffern", "Ziffern", "digits"} ,
                {"peTitle", "Geben Sie Ihre Chipkarten PIN ein", "Enter your smartcard pin"} ,
                {"cbZiffern", "Werte auf Ziffern beschränken", "use only digits"} ,
                {"pcRepeat", "Wiederholen:", "Repeat:"} ,
                {"pcNoMatch", "Die Pins stimmen nicht überein !", "The pins don't match."} ,
                {"pwdTitle", "Passwort-Eingabe", "Pasword enter"} ,
                {"rmNotAvailable", "Kein Leser verfügbar !", "No Reader available"} ,
                {"uiPinInit", " initialisieren", " initialise"} ,
                {"uiNewPinEnter", "Neue ", "Enter new "} ,
                {"uiNewPinEnter2", " eingeben", ""} ,
                {"uiPinEnter", "Bitte geben Sie ", "Please enter "} ,
                {"uiPinEnter2", " ein", ""} ,
                {"uiEnter", " eingeben", " enter"} ,
                {"uiPinChange", "Pin ändern", "Change pin"} ,
                {"uiPinTransportChange", "Transport Pin ändern", "Change transport pin"} ,
                {"uiPinTransport", "Transport Pin ", "Transport pin "} ,
                {"uiPinTransportHBA","%%PIN%% aus Anschreiben","%%PIN%% from letter"} ,
                {"uiPinResetTitle", " zurücksetzen mit Hilfe der ", " reset with "} ,
                {"uiKeyEnterTitle", "Geben Sie den Schlüssel ein", "Enter your key"},
                {"uiMacIfdSuccess", "Laufwerk für die Benutzung mit dem QUANEVIO IfD Handler für PC/SClite konfiguriert. Bitte starten sie das System neu, damit die Änderungen wirksam werden.","Volumne configured for use with QUANEVIO IFD. Please reboot for changes to take effect."},
                {"uiMacIfddgvDrive","Laufwerk","Drive"},
                {"uiMacIfddgvComment","Bemerkung","Comment"},
                {"uiMacIfdts1","Laufwerke neu auslesen","Reload drives"},
                {"uiMacIfdts2","Schließen","Close"},
                {"uiMacIfdts3","Übernehmen","Apply"},
                {"uiMacIfdError","Laufwerk konnte nicht konfiguriert werden. Fehler: ","Volumne could not be configured. Error was: " },
                {"uiMacIfdNoIFD", "Kein IfD Paket gefunden. Bitte installieren sie den QUANEVIO IfD Handler 'ifd_tsecscv3.bundle' nach /usr/local/libexec/SmartCardServices/drivers/" ,"IfD not found. Please install the handler package 'ifd_tsecscv3.bundle' to //usr/local/libexec/SmartCardServices/drivers/" },
                {"ErrorReaderEmptyOrNoQUANEVIO","Leser leer oder die gesteckte Karte ist keine QUANEVIO Karte","Reader is empty or card is no QUANEVIO card"},
                {"ReaderEmpty"," Leser leer","reader is empty"}
            };
        }
    }

    /// <summary>
    /// statische Klasse für die Sprachressourcen der Oberfläche
    /// </summary>
    static public class UIlanguage
    {
        #region Membervariablen
        /// <summary>
        /// Created once per process when the class is first used. Every caller shares it, so the
        /// language is global.
        /// </summary>
        static uiLang myLang = new uiLang(Languages.German);
        #endregion

        /// <summary>
        /// set the language
        /// </summary>
        /// <param name="l">Language Enum</param>
        static public void set(Languages l)
        {
            // Changes the language of the shared instance in place; the string table built in the
            // constructor is kept.
            UIlanguage.myLang.Language = l;
        }

        /// <summary>
        /// Represents the get method of the UI language resources in a language of your choice.
        /// </summary>
        /// <param name="s">the descriptor for the UI language resource</param>
        /// <returns>string object in your chosen langauge</returns>
        static public string get(string s)
        {
            // The key is passed straight to mL.get, so the result for an unknown key depends on
            // mL.
            return myLang.get(s);
        }

    }
}
