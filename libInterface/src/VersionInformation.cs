using System.Collections.Generic;
using System.IO;
using libSmartCard;
using libSmartCard.UI;

namespace libInterface
{
    /// <summary>
    /// Which program the plug-ins run in; every value but CardManager hides some plug-in views.
    /// </summary>
    public enum VersionType
    {
        CardManager,
        BaseCSP,
        SmartCardPlugIn,
        Metro,
        VersionIE
    }

    /// <summary>
    /// What the host tells the plug-ins about the card and its settings; one per card.
    /// </summary>
    public class VersionInformation
    {
        public static readonly string Separator = Path.DirectorySeparatorChar.ToString();

        /// <summary>Folder of the plug-ins' config files, with a trailing separator.</summary>
        public string PathToConfig { get; set; }

        /// <summary>The card's applications (EF.DIR).</summary>
        public List<Applications> Applications { get; set; }

        public int QuanevioMajorVersion { get; set; }

        public int QuanevioMinorVersion { get; set; }

        public bool UsePinPad { get; set; }

        public bool ExtendedView { get; set; }

        public Languages Language { get; set; }

        public VersionType Versiontype { get; set; }

        public bool ContainsAID(string aid)
        {
            return Applications != null && Applications.Exists(a => a.AID == aid);
        }
    }
}
