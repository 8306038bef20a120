// Stand-in for the smart card (a device), used because no real card is available.
// Access rules of a file: the expanded format of its FCP template AB, as the QUANEVIO 3 scripts and the card
// classes write it: access mode DOs 84 (the command's INS), then the security condition they share, 90 always
// or 97 never. A "never" refuses the command with 6982. Conditions on a PIN or key (A4, and the A0/AF
// templates of them) are not checked here, nor commands the rules do not name.
using System.Collections.Generic;

namespace VirtualCard
{
    partial class Card
    {
        partial void CheckAccess(CardFile f, Apdu a)
        {
            if (f.AccessRules == null)
                return;
            var named = new List<byte>();
            foreach (var (tag, v, _) in Tlv.Parse(f.AccessRules))
            {
                if (tag == 0x84)
                {
                    named.Add(v.Length == 1 ? v[0] : v[1]);     // INS, or CLA INS .. of a command header
                    continue;
                }
                if (tag == 0x97 && named.Contains(a.Ins))
                    throw new CardException(0x6982);
                named.Clear();
            }
        }
    }
}
