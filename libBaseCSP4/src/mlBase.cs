/*
 * Holds the plugin's text table, picked by the language given to the constructor. Each row is a
 * key, then the German text, then the English text.
 */
using libSmartCard.UI;

namespace libBaseCSP4
{
    public class mlBase : mL
    {
        public mlBase(Languages l) : base(l)
        {
            // The keys must stay unique. "pInactive" is looked up by the plugin constructor, and a
            // row missing from here has no text under that key.
            sData = new string[,]
            {
                {"pInactive", "Plugin ist nicht aktiv. Modul ist ggf. für ihre SmartCard nicht verfügbar oder es ist ein Fehler beim Laden aufgetreten", "Plugin is deactivated. Maybe this plugin does not work with this smartcard or an error occured while initiating the plugin" },
                {"MapFileNode", "Belegungsübersicht", "Map File View" },
                {"ContainerInfo", "Container Informationen", "Container informations" },
                {"bSetDefault", "Default", "Default"},
                {"bDelete", "Container löschen", "Delete Container"},
                {"bCert", "Zertifikat", "Certificate"},
                {"bRenewCert", "Erneuern", "Renew"},
                {"bShowCert", "Anzeigen", "Show"},
                {"bDeleteCert", "Löschen", "Delete"},
                {"CSPRefresh", "CSP Daten zurückgesetzt", "CSP data reset success"},
                { "GenSuccess", "Erfolgreich", "Success" },
                { "ClearGlobalCache", "Cache erfolgreich gelöscht", "Success" }
            };
        }
    }
}
