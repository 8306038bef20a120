/*
 * Supplies the plugin's display texts as a table in which every resource key has a German and an
 * English text; the table is handed to the mL base class for lookup. PinHandling builds it in
 * English for its title, description, help document and inactive-state keys. ucCRKeyHandling
 * builds one in the parent plugin's language to label its buttons, its parameter view and its
 * messages. Adding a text means adding a row here and reading it through its key with the get call
 * the controls use.
 */
using libSmartCard.UI;

namespace libPinHandling
{
    /// <summary>
    /// Language table for this plugin. Only the constructor is defined here; all lookup behavior
    /// comes from mL.
    /// </summary>
    public class mlPinHandling : mL
    {
        /// <summary>
        /// The language argument goes straight to the base class. The table itself is the same
        /// whatever language is chosen, so the base class must pick the text column.
        /// </summary>
        public mlPinHandling(Languages l) : base(l)
        {
            // Each row holds the key, then the German text, then the English text, as the entries
            // show. Because sData is a rectangular string[,], every row needs exactly three
            // entries or the code does not compile. The first four rows hold the keys PinHandling
            // passes to its base constructor, and pHelpDoc names the same file in both languages.
            // Some texts contain \n line breaks for message boxes. The key ibfbz occurs in two
            // rows with identical texts, so either row gives the same result.
            sData = new string[,]
                    {
            {"PinHandling", "Pin Handling", "Pins and Keys"},
            {"pDescription", "Verwaltung von Zugangsdaten (Pins & Schlüssel).","Management of Pins and keys."},
            {"pHelpDoc","pinhandling.rtf","pinhandling.rtf"},
            {"pInactive", "Plugin ist nicht aktiv. Modul ist ggf. für ihre SmartCard nicht verfügbar oder es ist ein Fehler beim Laden aufgetreten","Plugin is deactivated. Maybe this plugin does not work with this smartcard or an error occured while initiating the plugin"},
            {"pDeactivated", "Dieses Plugin ist deaktiviert!", "This plugin is deactivated!"},
            {"pXMLErrHeader",  "Pin Handling Plugin Initialisierung", "Initializing PinHandling-Plugin"},
            {"pXMLErrBody", "Plugin konnte nicht geladen werden", "Plugin could not be loaded!"},
            {"ucGenError",  "Interner Fehler", "Internal error"},
            {"ucGenSuccess", "Erfolgreich", "Success"},
            {"ucPinEnter",  "Pin eingeben", "Enter pin"},
            {"ucPinChange", "Pin ändern", "Change pin"},
            {"ucPinReset", "FBZ zurücksetzen", "Reset retry counter"},
            {"ucPinInit", "Pin initialisieren", "Init pin"},
            {"ucPinFree", "Pin freischalten", "Unblock pin"},
            {"ucPukFile",  "Puk File lesen", "Read Puk file"},
            {"ucPukDelete", "Puk File löschen", "Delete Puk file"},
            {"ucKeyTitle", "Key Informationen", "Key information"},
            {"ucKeyEnter",  "Key eingeben", "Enter key"},
            {"ucKeyChange", "Key ändern", "Change key"},
            {"ppReset1",  "Bitte geben Sie zuerst die Freischaltpin ein: ", "Please enter the reset pin first: "},
            {"ppReset2",  "Geben Sie dann die neue Pin ein: ", "Then enter the new pin: "},
            {"ppReset3",  "Bestätigen Sie die neue Pin: ", "Confirm the new pin: "},
            {"ucPinSucess", "Login erfolgreich", "Login successful"},
            {"ucPinError", "Login fehlgeschlagen", "Login failed"},
            {"ucChangeError", "Änderung fehlgeschlagen", "Changing failed"},
            {"ucChangeSuccess", "Änderung erfolgreich", "Changing successful"},
            {"ucPinInitSuccess", "Initialisierung der Pin erfolgreich.", "Pin initialisation successful"},
            {"ucPinInitError", "Initialisierung der Pin fehlgeschlagen.","Pin initialisation failed"},
            {"ucPukDeleteSuccess",  "Das PuK File wurde erfolgreich gelöscht", "Puk file successfully deleted"},
            {"ucPukDeleteFail",  "Das PuK File konnte nicht gelöscht werden","Puk file could not be deleted"},
            {"ucPukDeleteWrongPin", "Sie haben eine falsche PIN eingegeben", "You entered a wrong Pin"},
            {"ucPukReadError",  "Fehler beim Lesen der PuK", "Reading the Puk failed"},
            {"ucResetSuccess", "Die Pin wurde erfolgreich freigeschaltet", "Unblocking the Pin was successful"},
            {"ucResetFail", "Das Freischalten der Pin ist fehlgeschlagen","Unblocking the Pin failed"},
            {"ucResetRetrySuccess", "Der FBZ wurde erfolgreich zurückgesetzt", "Resetting retry count was successful"},
            {"ucResetRetryFail",  "Das Zurücksetzen der Pin ist fehlgeschlagen", "Reset Pin failed"},
            {"ucPukCryptError",  "Fehler beim Entschlüsseln der PuK", "Decrypting the Puk failed"},
            {"ucPukSuccess",  "Die im PUK - File\nhinterlegte PUK lautet: ", "The Puk stored in\nthe Puk - file:"},
            {"ucPinRuleToShort",  "Die eingegebene Pin ist zu kurz" ,"Entered Pin is to short"},
            {"ucPinRuleToLong", "Die eingegebene Pin ist zu lang", "Entered Pin is to long"},
            {"ucPinRuleRuledout", "Die eigegebene Pin entspricht nicht den Anforderungen:","Entered Pin does not meet the following criteria:"},
            {"ucPinRuleNoRules", "Keine Regeln für die Verifizierung der Pin gefunden","No Pin verify rules found"},
            {"ucPinRuleUnknownError", "Unbekannter Fehler beim Verifizieren der Pin aufgetreten","An unknown error occured verifying the Pin"},
            {"ucPinRuleRuledoutId1", "3 gleiche Zahlen hintereinander", "3 equal digits in a row"},
            {"ucPinRuleRuledoutId2", "3 aufeinander folgende Zahlen","3 consecutive digits"},
            {"ucPinPad",  "Bitte geben Sie Ihre Pin auf dem PinPad ein. ESC zum Abbrechen.", "Please enter your Pin on the Pinpad. ESC to abort."},
            {"ucPinNew", "Bitte geben Sie nun Ihre neue Pin ein", "Please enter your new Pin on the Pinpad"},
            {"ucPinPadNewR", "Wiederholen Sie nun Ihre neue Pin", "Please reenter your new Pin"},
            {"ucPadInit1", "Bei der Initialisierung via PinPad können Sie nur eine sechsstellige Pin vergeben.\n","Pin-initialisation via PinPad only supports Pins with the length of six.\n"},
            {"ucPadInit2", "Wünschen Sie eine andere Länge, ändern Sie die Pin einfach nach dem Initialisieren.\n\n", "If you prefer another length, you have tu change it after initialisation.\n\n"},
            {"ucPadInit3", "1. Geben Sie bitte Ihre neue Pin ein\n","1. Please enter your new Pin\n"},
            {"ucPadInit4", "2. Bestätigen Sie diese nochmals.","2. Reenter your new Pin"},
            {"ucPinUsePad", "Für die Verwendung dieser Pin wird ein PinPad-Kartenleser empfohlen","It is recommended to use a Pinpad reader for this Pin."},
            {"ucNullPin","Die Pin befindet sich noch im Nullpin Status.","The Pin is still in Nullpin state"},
            {"ucNoNullPin", "Die Pin ist bereits initialisiert.","The Pin is already initialised"},
            {"ucChangeSuccessPuk", "Änderung erfolgreich.\nDurch Änderung der PuK ist der Inhalt des PuK-Files ungültig.\nSie sollten es löschen.","Changing successful.\n The content of the Puk file is now invalid.\n It is recommended to delete the Puk File"},
            {"ucPukDeleteInfo", "Das PuK-File enthält die PUK zum Auslieferungszeitpunkt.\nAus Sicherheitsgründen sollte Sie die PUK ändern und im Anschluss\ndas PuK-File löschen.\nDie Verwendung der PuK ist nur möglich, wenn Sie diese ausgelesen haben!", "The Puk file contains the Puk value at the initial state.\nBecause of security reasons you should change the Puk and\ndelete the Puk file."},
            {"ucPukDeleteInfoHeader", "Vorgang fortsetzen?", "Continue?"},
            {"ucEnterKey", "Bitte geben Sie den CR-Key ein", "Please enter your CR key"},
            {"ucEnterKeyNew", "Bitte geben Sie Ihren neuen CR-Key ein", "Please reenter your CR key"},
            {"ucAuthSuccess",  "Authentifikation erfolgreich", "Authentication successful"},
            {"ucAuthFail", "Authentifikation fehlgeschlagen", "Authentication failed"},
            {"ucKeyChangeSuccess","Schlüssel erfolgreich geändert","Key changed successfully"},
            {"ucChangeFail", "Schlüsseländerung fehlgeschlagen","Changing key failed"},
            {"ibTitle", "Pin Informationen","Pin information"},
            {"ibName","Name","Name"},
            {"ibAID", "Application ID","Application ID"},
            {"ibGlobal", "Globale Pin","global pin"},
            {"ibPinID", "Pin ID","Pin ID"},
            {"ibResetPin",  "Reset Pin","Reset Pin"},
            {"ibResetKey","Reset Key","Reset Key"},
            {"ibminlen",  "Länge min.","min. length"},
            {"ibmaxlen",  "Länge max.", "max. length"},
            {"ibfbz", "FBZ", "Retry counter"},
            {"ibpuk", "PUK File","PUK File"},
            {"ibnullpin", "NullPin Status","NullPin state"},
            {"ibtransportpin",  "Transport PIN Status", "Transport PIN state"},
            {"ibResetby", "Freischalten mit Hilfe der ","Reset pin by "},
            {"ibResetNewPIN", " und Setzen einer neuen Pin", " and change PIN"},
            {"ibfbz", "FBZ", "Retry counter"},
            {"ibkKeyID", "Schlüssel ID","Key ID"},
            {"ibkKeyDFile", "KeyD File","KeyD File"},
            {"ibkKeyFile", "Schlüssel File","Key File"},
            {"ibkKeyLen", "Schlüssellänge","Key length"},
            {"ibkGlobal", "Globaler Schlüssel","Global Key"},
            {"ibkTRUE",  "Ja","Yes"}
                    };
        }

    }
}
