/*
 * Holds the plugin's text table. Each row is a key followed by its German and then its English
 * text, and the constructor hands the chosen language to the mL base.
 */
using libSmartCard.UI;

namespace libBaseCSP;

public class mlBase : mL
{
    public mlBase(Languages l) : base(l)
    {
        // Every row must have exactly three entries for the rectangular array; the "pInactive" key
        // is the one the plugin passes to its base constructor.
        sData = new string[,]
        {
            { "pInactive", "Plugin ist nicht aktiv. Modul ist ggf. für ihre SmartCard nicht verfügbar oder es ist ein Fehler beim Laden aufgetreten",
            "Plugin is deactivated. Maybe this plugin does not work with this smartcard or an error occured while initiating the plugin" },
            { "MapFileNode", "Belegungsübersicht", "Map File View" },
            { "ContainerInfo", "Container Informationen", "Container informations" },
            { "bSetDefault", "Default", "Default" },
            { "bDelete", "Container löschen", "Delete Container" },
            { "bCert", "Zertifikat", "Certificate" },
            { "bRenewCert", "Erneuern", "Renew" },
            { "bShowCert", "Anzeigen", "Show" },
            { "bDeleteCert", "Löschen", "Delete" },
        };
    }
}
