using libSmartCard;
using libSmartCard.UI;

namespace libInterface
{
    /// <summary>
    /// A plug-in whose card changes need a PIN: PinEnterIfNeeded asks for PIN PinID unless the
    /// card already holds it as verified.
    /// </summary>
    public abstract class PlugInPin : PlugInBase
    {
        protected PlugInPin(string name, string descriptionKey, string documentationKey, string inactiveKey, int ranking, string imageKey, mL language)
            : base(name, descriptionKey, documentationKey, inactiveKey, ranking, imageKey, language)
        {
        }

        public byte PinID { get; set; }

        /// <summary>
        /// True when the PIN is verified: already (VERIFY without data answers 9000) or by the
        /// user now; false when the entry fails or is cancelled.
        /// </summary>
        public bool PinEnterIfNeeded(bool DigitsOnly)
        {
            PinStatus status = myCard.getPinStatus(PinID);
            if (status != null && status.statusword == unchecked((short)0x9000))
                return true;
            return UIFunctions.doPinLogin(PinID, "Pin 1", myCard, 6, 24, v.UsePinPad, v.PathToConfig, DigitsOnly).Item1 == UIFunctions.LoginReturn.Erfolg;
        }
    }
}
