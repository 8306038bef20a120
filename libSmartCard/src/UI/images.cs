using System.Drawing;

namespace libSmartCard.UI
{
    /// <summary>
    /// Icons of the reader menu. The artwork is not part of the sources, so each is a blank
    /// 16x16 placeholder.
    /// </summary>
    internal static class images
    {
        private static Image card_terminal, eeprom_chip, question2;

        internal static Image Card_terminal => card_terminal ??= new Bitmap(16, 16);

        internal static Image EEPROM_chip => eeprom_chip ??= new Bitmap(16, 16);

        internal static Image Question2 => question2 ??= new Bitmap(16, 16);
    }
}
