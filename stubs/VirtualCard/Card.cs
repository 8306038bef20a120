// Stand-in for the smart card (a device), used because no real card is available.
// The card's state and the command dispatch. Command handlers live in the Card.*.cs partial-class files,
// each marked with [Ins(..)]: Card.Files.cs (SELECT, binary, CREATE/DELETE/ACTIVATE), Card.Records.cs,
// Card.Info.cs (80 AA), Card.Pins.cs (VERIFY 20, CHANGE 24, RESET RETRY COUNTER 2C, 80 AA 09, GET CHALLENGE,
// EXTERNAL AUTHENTICATE; its OnReset clears the security state) and Card.Access.cs (CheckAccess: the access rules).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VirtualCard
{
    partial class Card
    {
        public string Name;
        public byte[] Atr;
        /// <summary>EEPROM size; free memory is what the files leave of it.</summary>
        public int Memory = 0x10000;
        /// <summary>Answers to 80 AA P1 that come from the chip and not from the file tree (06: version info).</summary>
        public Dictionary<byte, byte[]> Info = new Dictionary<byte, byte[]>();
        public CardFile MF;

        CardFile currentDF, currentEF;
        int currentRecord;

        readonly Dictionary<int, Func<Apdu, Response>> handlers = new Dictionary<int, Func<Apdu, Response>>();

        public Card()
        {
            foreach (var m in GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                foreach (InsAttribute i in m.GetCustomAttributes(typeof(InsAttribute), false))
                    handlers[Key(i.Proprietary, i.Ins, i.P1)] = (Func<Apdu, Response>)Delegate.CreateDelegate(typeof(Func<Apdu, Response>), this, m);
        }

        static int Key(bool proprietary, byte ins, int p1) => (proprietary ? 0x20000 : 0) | ins << 8 | (p1 < 0 ? 0x10000 : p1);

        /// <summary>Power on / reset: the MF is current again, the security state is gone.</summary>
        public void Reset()
        {
            currentDF = MF;
            currentEF = null;
            currentRecord = 0;
            OnReset();
        }

        /// <summary>Clears what VERIFY and co. have opened (Card.Pins.cs).</summary>
        partial void OnReset();

        /// <summary>Throws a CardException (6982) when the access rules of f deny the command (Card.Access.cs).</summary>
        partial void CheckAccess(CardFile f, Apdu a);

        public int FreeMemory => Memory - MF.Used;

        public byte[] Process(byte[] command)
        {
            Response r;
            try
            {
                var a = Apdu.Parse(command);
                if ((a.Cla & 0x70) != 0 || a.Cla == 0xFF)
                    throw new CardException(0x6E00);
                if ((a.Cla & 0x0C) != 0)
                    throw new CardException(0x6882);   // secure messaging not supported
                if ((a.Cla & 0x03) != 0)
                    throw new CardException(0x6881);   // logical channels not supported
                bool proprietary = (a.Cla & 0x80) != 0;
                if (!handlers.TryGetValue(Key(proprietary, a.Ins, a.P1), out var h) && !handlers.TryGetValue(Key(proprietary, a.Ins, -1), out h))
                    throw new CardException(0x6D00);
                r = h(a);
            }
            catch (CardException e)
            {
                r = new Response(null, e.SW);
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is ArgumentException)
            {
                r = new Response(null, 0x6A80);        // malformed data field
            }
            return r.Data.Concat(new[] { (byte)(r.SW >> 8), (byte)r.SW }).ToArray();
        }

        /// <summary>Every command that works on a file passes here.</summary>
        void Use(CardFile f, Apdu a)
        {
            if (f.Lcs == 0x04 && a.Ins != 0x44 && a.Ins != 0xE4)
                throw new CardException(0x6985);       // deactivated: only ACTIVATE and DELETE work
            CheckAccess(f, a);
        }
    }
}
