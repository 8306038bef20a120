/*
 * Supplies the user texts of the PKCS#15 plugin in German and English by filling the sData table
 * inherited from mL.
 */
using System;
using libSmartCard.UI;


namespace libPKCS15 
{
	/// <summary>
	/// Adds no members of its own; all texts are set in the constructor.
	/// </summary>
	public class mlPKCS15 : mL
	{
		/// <summary>
		/// The chosen language goes to the base constructor. This constructor only replaces sData.
		/// </summary>
		public mlPKCS15(Languages l) : base(l)
		{
			// Each of the 26 rows holds a key, then the German text, then the English text. Keys
			// are distinct and some contain spaces, such as Private Keys, so lookups must match
			// them exactly. CertNode and Certificates carry the same texts under different keys,
			// and pHelpDoc names the same file in both languages.
			sData = new String[,] 
			{
                {"PKCS15", "PKCS15", "PKCS15"},
				{"pDescription","Zugriff auf die Smartcard per PKCS#15 Struktur",  "Access this smartcard via PKCS#15 structure"},
				{"pHelpDoc", "pkcs15.rtf","pkcs15.rtf"},
				{"pInactive", "Plugin ist nicht aktiv. Modul ist ggf. für ihre SmartCard nicht verfügbar oder es ist ein Fehler beim Laden aufgetreten", "Plugin is deactivated. Maybe this plugin does not work with this smartcard or an error occured while initiating the plugin"},
				{"pDeactivated", "Dieses Plugin ist deaktiviert!",  "This plugin is deactivated!"},
				{"CertNode", "Zertifikate",  "Certificates"},
                {"msgNULLPIN", "Bitte erst die Pin 1 (ID 0x00) initialisieren",  "Please init Pin 1 (ID 0x00) first"},
				{"Info", "Info",  "Info"},
                {"Private Keys", "Private Schlüssel",  "Private Keys"},
                {"Certificates", "Zertifikate",  "Certificates"},
                {"Pins", "Pins",  "Pins"},
                {"CreatePKCS15complete", "PKCS#15 Struktur vollständig angelegt", "Create PKCS#15 structure completed with no unexpected errors"},
                {"CreatePKCS15failed", "Fehler beim Anlegen der PKCS#15 Struktur", "Creating PKCS#15 structure failed"},
                {"DeletePKCS15complete", "PKCS#15 Struktur vollständig gelöscht", "Delete PKCS#15 structure completed with no unexpected errors"},
                {"DeletePKCS15failed", "Fehler beim Löschen der PKCS#15 Struktur", "Deleting PKCS#15 structure failed"},
                {"PKCS15NotFound", "PKCS#15 Struktur auf der Smartcard nicht gefunden", "PKCS#15 structure not found on smartcard"},
                {"PKCS15Loaded", "PKCS#15 Struktur von der Smartcard geladen", "PKCS#15 structure loaded from smartcard"},
                {"Success", "Erfolgreich geladen", "Loaded successfully"},
                {"RefreshPKCS15complete", "PKCS#15 Struktur aktualisiert", "Refresh PKCS#15 structure completed with no unexpected errors"},
                {"RefreshPKCS15failed", "Aktualisieren der PKCS#15 Struktur fehlgeschlagen", "Refresh PKCS#15 structure failed" },
                {"RestartPKCS15", "Plugin erneut aufrufen, um Änderungen anzuzeigen", "Reload plugin to refresh"},
                 { "CreateButton","PKCS#15 anlegen","Create PKCS#15"},
                { "RefreshButton","PKCS#15 auffrischen","Refresh PKCS#15"},
                {"DeleteButton" ,"PKCS#15 löschen","Delete PKCS#15"},
                {"Created", "PKCS#15 Appliklation erfolfreich angelegt","PKCS#15 application created"},
                {"Deleted", "PKCS#15 löschen","Deleting PKCS#15"}
			};
		}

	}
}
