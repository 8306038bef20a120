/*
 * Plain data holder for one reader entry: its name, the card ATR as bytes and as text, and boolean
 * status flags.
 */
using System;

namespace libSmartCard.UI
{
    public class ReaderListItem {
        public string ReaderName { get; set; }
        public bool IsQUANEVIO { get; set; }
        public bool IsHBA { get; set; }
        public bool IsEmpty { get; set; }
        public Byte[] ATR { get; set; }
        public string ATRasString { get; set; }
        public bool IsAvailable { get; set; }
    }
}
