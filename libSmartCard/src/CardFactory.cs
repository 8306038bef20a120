using System;
using System.Collections.Generic;
using libPCSC;
using libSmartCard.SmartCards;
using libSmartCard.UI;

namespace libSmartCard
{
    /// <summary>
    /// Owns the PC/SC context and the reader events, lists the readers and creates the card object
    /// for a reader: the first card class whose isValidCard accepts the ATR, else the first whose
    /// isValidCardInfo accepts the card's version info.
    /// </summary>
    public class CardFactory
    {
        private delegate SmartCard CardConstructor(nuint Context, string Reader, Type wrapperType);

        private static readonly (Func<byte[], bool> isValidCard, Func<byte[], bool> isValidCardInfo, CardConstructor create)[] cardClasses =
        {
            (SmartCard_HBA_Base.isValidCard, SmartCard_HBA_Base.isValidCardInfo, (c, r, w) => new SmartCard_HBA_Base(c, r, w)),
            (SmartCard_QUANEVIO2.isValidCard, SmartCard_QUANEVIO2.isValidCardInfo, (c, r, w) => new SmartCard_QUANEVIO2(c, r, w)),
            (SmartCard_QUANEVIO3.isValidCard, SmartCard_QUANEVIO3.isValidCardInfo, (c, r, w) => new SmartCard_QUANEVIO3(c, r, w)),
            (SmartCard_QUANEVIO4.isValidCard, SmartCard_QUANEVIO4.isValidCardInfo, (c, r, w) => new SmartCard_QUANEVIO4(c, r, w)),
        };

        private readonly pcscWrapper myWrapper = new pcscWrapper();
        private readonly Type wrapperType = typeof(pcscWrapper);
        private readonly nuint hContext;

        /// <summary>
        /// Reader events: a card was inserted into or removed from a reader (only while monitoring).
        /// </summary>
        public event EventHandler<ReaderChangedArgs> ReaderChanged;

        /// <summary>
        /// Establishes the PC/SC context; bMonitor starts watching the readers for ReaderChanged.
        /// </summary>
        public CardFactory(bool bMonitor)
        {
            try
            {
                hContext = myWrapper.EstablishContext();
                myWrapper.ReaderChanged += (s, e) => ReaderChanged?.Invoke(this, e);
                if (bMonitor)
                    myWrapper.StartMonitoring();
            }
            catch (pcscException)
            {
                hContext = 0;
            }
        }

        /// <summary>
        /// For the microSD card (command line MICROSD). libPCSC has no transport of its own for it
        /// (it only tells whether a volume holds one), so this factory works like CardFactory(false).
        /// </summary>
        public CardFactory(pcscWrapper.microSdConfiguration cfg) : this(false)
        {
        }

        public bool validContext => hContext != 0 && myWrapper.IsValidContext(hContext);

        /// <summary>
        /// Every reader with its card: ATR, whether it is empty, and the card class it would get.
        /// </summary>
        public List<ReaderListItem> ListReaders()
        {
            List<ReaderListItem> items = new List<ReaderListItem>();
            try
            {
                foreach (pcscWrapper.ReaderStatus r in myWrapper.GetReaderStates(hContext))
                {
                    int c = r.CardPresent ? cardClass(r.Reader, r.ATR) : -1;
                    items.Add(new ReaderListItem
                    {
                        ReaderName = r.Reader,
                        IsEmpty = !r.CardPresent,
                        ATR = r.ATR,
                        ATRasString = BitConverter.ToString(r.ATR).Replace("-", " "),
                        IsAvailable = c >= 0,
                        IsHBA = c == 0,
                        IsQUANEVIO = c > 0
                    });
                }
            }
            catch (pcscException e)
            {
                throw SmartCardException.PCSCError("ListReaders()", e.Message);
            }
            return items;
        }

        /// <summary>
        /// True when the reader holds a card of a known card class.
        /// </summary>
        public bool ReaderValidCard(string sReader)
        {
            return ListReaders().Exists(r => r.ReaderName == sReader && r.IsAvailable);
        }

        /// <summary>
        /// Connects to the card in sReader as an object of its card class.
        /// </summary>
        public SmartCard getCard(string sReader)
        {
            byte[] atr;
            try
            {
                atr = Array.Find(myWrapper.GetReaderStates(hContext), r => r.Reader == sReader && r.CardPresent)?.ATR;
            }
            catch (pcscException e)
            {
                throw SmartCardException.PCSCError("getCard()", e.Message);
            }
            int c = atr == null ? -1 : cardClass(sReader, atr);
            if (c < 0)
                throw new SmartCardException("getCard()", "No supported card in " + sReader);
            return cardClasses[c].create(hContext, sReader, wrapperType);
        }

        /// <summary>
        /// Index of the card class in cardClasses (0 = HBA), -1 for an unknown card.
        /// </summary>
        private int cardClass(string sReader, byte[] bATR)
        {
            int i = Array.FindIndex(cardClasses, c => c.isValidCard(bATR));
            if (i >= 0)
                return i;
            byte[] info = SmartCard.getVersionCardInfo(sReader, wrapperType);
            return info == null ? -1 : Array.FindIndex(cardClasses, c => c.isValidCardInfo(info));
        }

        /// <summary>
        /// Chip of the card from the two chip bytes that may follow the version in the ATR's
        /// historical bytes; "" when the ATR has none.
        /// </summary>
        public static string getChipType(byte[] bATR)
        {
            byte[] h = SmartCard.getHistoricalBytes(bATR);
            string s = HelperClass.HexValuesToString(h);
            int i = s.StartsWith("QUANEVIO") ? 10 : s.StartsWith("HBA") ? 5 : -1;
            return i > 0 && h.Length >= i + 2 ? getChipType(h[i], h[i + 1]) : "";
        }

        /// <summary>
        /// Chip of the card from its chip identification bytes (version info bytes 0 and 1).
        /// </summary>
        public static string getChipType(byte b0, byte b1)
        {
            return "Chip " + HelperClass.HexValuesToHexString(new[] { b0, b1 });
        }
    }
}
