// Stand-in for the smart card (a device), used because no real card is available.
// Proprietary card information (CLA 80, INS AA, the kind in P1 as libSmartCard.Types.CardInfo numbers it):
// 01 DF list, 02 EF list, 03 SFI list (all of the current DF), 04 memory size, 05 free memory, 06 version info.
using System.Linq;

namespace VirtualCard
{
    partial class Card
    {
        [Ins(0xAA, Proprietary = true)]
        Response CardInfo(Apdu a)
        {
            switch (a.P1)
            {
                case 0x01:
                    return new Response(currentDF.Children.Where(c => c.IsDF).SelectMany(c => new[] { (byte)(c.Fid >> 8), (byte)c.Fid }).ToArray());
                case 0x02:
                    return new Response(currentDF.Children.Where(c => !c.IsDF).SelectMany(c => new[] { (byte)(c.Fid >> 8), (byte)c.Fid }).ToArray());
                case 0x03:
                    return new Response(currentDF.Children.Where(c => !c.IsDF && c.Sfi != 0).Select(c => c.Sfi).ToArray());
                case 0x04:
                    return new Response(Int32(Memory));
                case 0x05:
                    return new Response(Int32(FreeMemory));
            }
            if (Info.TryGetValue(a.P1, out var info))
                return new Response(info);
            throw new CardException(0x6A86);
        }

        static byte[] Int32(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
    }
}
