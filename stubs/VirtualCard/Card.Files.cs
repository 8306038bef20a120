// Stand-in for the smart card (a device), used because no real card is available.
// ISO 7816-4 file commands: SELECT, READ/UPDATE BINARY, CREATE/DELETE FILE, ACTIVATE/DEACTIVATE FILE.
using System;
using System.Linq;

namespace VirtualCard
{
    partial class Card
    {
        static ushort Fid(byte[] d, int i = 0) => (ushort)(d[i] << 8 | d[i + 1]);

        CardFile Child(CardFile df, ushort fid) => df.Children.FirstOrDefault(c => c.Fid == fid);

        /// <summary>SELECT: P1 00 FID (MF/DF/EF), 01 child DF, 02 EF, 03 parent DF, 04 DF name, 08 path from MF, 09 path from current DF;
        /// P2 00 FCI, 04 FCP, 0C nothing.</summary>
        [Ins(0xA4)]
        Response Select(Apdu a)
        {
            byte[] d = a.Data;
            CardFile f;
            switch (a.P1)
            {
                case 0x00:
                    if (d.Length == 0 || (d.Length == 2 && Fid(d) == 0x3F00))
                        f = MF;
                    else if (d.Length != 2)
                        throw new CardException(0x6A87);
                    else    // child of the current DF, the current DF, its parent, the parent's children
                    {
                        ushort fid = Fid(d);
                        var p = currentDF.Parent;
                        f = Child(currentDF, fid)
                            ?? (currentDF.Fid == fid ? currentDF : null)
                            ?? (p != null && p.Fid == fid ? p : null)
                            ?? (p != null ? Child(p, fid) : null);
                    }
                    break;
                case 0x01:
                case 0x02:
                    if (d.Length != 2)
                        throw new CardException(0x6A87);
                    f = Child(currentDF, Fid(d));
                    if (f != null && f.IsDF != (a.P1 == 0x01))
                        f = null;
                    break;
                case 0x03:
                    f = currentDF.Parent;
                    break;
                case 0x04:
                    if (d.Length == 0)
                        throw new CardException(0x6A87);
                    // a whole DF name first, then a DF name that begins with the given bytes
                    f = MF.Tree.FirstOrDefault(x => x.IsDF && x.Aid != null && x.Aid.SequenceEqual(d))
                        ?? MF.Tree.FirstOrDefault(x => x.IsDF && x.Aid != null && x.Aid.Take(d.Length).SequenceEqual(d));
                    break;
                case 0x08:
                case 0x09:
                    if (d.Length == 0 || d.Length % 2 != 0)
                        throw new CardException(0x6A87);
                    f = a.P1 == 0x08 ? MF : currentDF;
                    for (int i = a.P1 == 0x08 && Fid(d) == 0x3F00 ? 2 : 0; i < d.Length && f != null; i += 2)
                        f = f.IsDF ? Child(f, Fid(d, i)) : null;
                    break;
                default:
                    throw new CardException(0x6A86);
            }
            if (f == null)
                throw new CardException(0x6A82);
            if ((a.P2 & 0xF0) != 0 || ((a.P2 & 0x0C) == 0x08))
                throw new CardException(0x6A86);

            if (f.IsDF)
            {
                currentDF = f;
                currentEF = null;
            }
            else
            {
                currentDF = f.Parent;
                currentEF = f;
            }
            currentRecord = 0;

            byte[] rsp = (a.P2 & 0x0C) == 0x00 ? f.Fci() : (a.P2 & 0x0C) == 0x04 ? f.Fcp() : null;
            return new Response(rsp, (ushort)(f.Lcs == 0x04 ? 0x6283 : 0x9000));
        }

        /// <summary>The EF of READ/UPDATE BINARY: by SFI in P1 (bit 8 set, offset P2) or the current EF (offset P1P2).</summary>
        CardFile BinaryFile(Apdu a, out int offset)
        {
            CardFile f;
            if ((a.P1 & 0x80) != 0)
            {
                f = currentDF.Children.FirstOrDefault(c => !c.IsDF && c.Sfi == (a.P1 & 0x1F));
                if (f == null)
                    throw new CardException(0x6A82);
                currentEF = f;
                offset = a.P2;
            }
            else
            {
                f = currentEF ?? throw new CardException(0x6986);
                offset = (a.P1 & 0x7F) << 8 | a.P2;
            }
            if (f.IsRecord)
                throw new CardException(0x6981);
            Use(f, a);
            if (offset >= f.Data.Length)
                throw new CardException(0x6B00);
            return f;
        }

        [Ins(0xB0)]
        Response ReadBinary(Apdu a)
        {
            var f = BinaryFile(a, out int off);
            int n = Math.Min(a.Ne, f.Data.Length - off);
            // fewer bytes than a non-zero Le asked for: end of file reached (6282)
            return new Response(f.Data.Skip(off).Take(n).ToArray(), (ushort)(a.Le > 0 && n < a.Le ? 0x6282 : 0x9000));
        }

        [Ins(0xD6)]
        Response UpdateBinary(Apdu a)
        {
            var f = BinaryFile(a, out int off);
            if (off + a.Data.Length > f.Data.Length)
                throw new CardException(0x6A84);
            a.Data.CopyTo(f.Data, off);
            return Response.Ok;
        }

        /// <summary>CREATE FILE: the FCP template 62 (optionally followed by FCI/FMD, which are not kept) makes a file in the current DF; it becomes current.</summary>
        [Ins(0xE0)]
        Response CreateFile(Apdu a)
        {
            Use(currentDF, a);
            var f = CardFile.FromFcp(a.Data);
            if (f.Fid == 0x3F00 || (f.Fid != 0xFFFF && Child(currentDF, f.Fid) != null))
                throw new CardException(0x6A89);
            if (f.Aid != null && MF.Tree.Any(x => x.Aid != null && x.Aid.SequenceEqual(f.Aid)))
                throw new CardException(0x6A8A);
            if (f.Used > FreeMemory)
                throw new CardException(0x6A84);
            f.Parent = currentDF;
            currentDF.Children.Add(f);
            if (f.IsDF)
            {
                currentDF = f;
                currentEF = null;
            }
            else
                currentEF = f;
            currentRecord = 0;
            return Response.Ok;
        }

        /// <summary>The file of DELETE/ACTIVATE/DEACTIVATE: named by FID in the data (P1 00/01/02), else the current file.</summary>
        CardFile TargetFile(Apdu a)
        {
            if (a.P1 > 0x02)
                throw new CardException(0x6A86);
            if (a.Data.Length == 0)
                return currentEF ?? currentDF;
            if (a.Data.Length != 2)
                throw new CardException(0x6A87);
            return Child(currentDF, Fid(a.Data)) ?? throw new CardException(0x6A82);
        }

        [Ins(0xE4)]
        Response DeleteFile(Apdu a)
        {
            var f = TargetFile(a);
            if (f == MF)
                throw new CardException(0x6985);
            Use(f, a);
            f.Parent.Children.Remove(f);
            if (currentEF == f)
                currentEF = null;
            for (var x = currentDF; x != null; x = x.Parent)
                if (x == f)
                {
                    currentDF = f.Parent;
                    currentEF = null;
                }
            return Response.Ok;
        }

        [Ins(0x44)]
        Response ActivateFile(Apdu a)
        {
            var f = TargetFile(a);
            Use(f, a);
            f.Lcs = 0x05;
            return Response.Ok;
        }

        [Ins(0x04)]
        Response DeactivateFile(Apdu a)
        {
            var f = TargetFile(a);
            Use(f, a);
            f.Lcs = 0x04;
            return Response.Ok;
        }
    }
}
