using libPCSC;
using libSmartCard.SmartCards;

namespace libSmartCard.Utility
{
    /// <summary>
    /// Holds the card it works on.
    /// </summary>
    public class CertificateManager
    {
        SmartCard MyCard;

        public CertificateManager(SmartCard card)
        {
            MyCard = card;
        }
    }
}
