// Stand-in for the smart card (a device), used because no real card is available.
// Command/response APDUs (ISO 7816-3/-4 short and extended cases), status words, hex and BER-TLV helpers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace VirtualCard
{
    sealed class Apdu
    {
        public byte Cla, Ins, P1, P2;
        public byte[] Data = new byte[0];
        /// <summary>-1: no Le field; 0: Le = 00 (256, or 65536 when extended).</summary>
        public int Le = -1;
        public bool Extended;

        /// <summary>Bytes the terminal takes back; a missing Le is read leniently as "as many as there are".</summary>
        public int Ne => Le > 0 ? Le : (Extended ? 65536 : 256);

        public static Apdu Parse(byte[] b)
        {
            if (b.Length < 4)
                throw new CardException(0x6700);
            var a = new Apdu { Cla = b[0], Ins = b[1], P1 = b[2], P2 = b[3] };
            int n = b.Length - 4;
            if (n == 0)
                return a;
            if (n == 1)
            {
                a.Le = b[4];
                return a;
            }
            if (b[4] == 0 && n >= 3)
            {
                a.Extended = true;
                int len = b[5] << 8 | b[6];
                if (n == 3)
                    a.Le = len;
                else if (n == 3 + len || n == 5 + len)
                {
                    a.Data = b.Skip(7).Take(len).ToArray();
                    if (n == 5 + len)
                        a.Le = b[7 + len] << 8 | b[8 + len];
                }
                else
                    throw new CardException(0x6700);
                return a;
            }
            int lc = b[4];
            if (n != 1 + lc && n != 2 + lc)
                throw new CardException(0x6700);
            a.Data = b.Skip(5).Take(lc).ToArray();
            if (n == 2 + lc)
                a.Le = b[5 + lc];
            return a;
        }
    }

    /// <summary>Ends a command with an error status word (6A82, 6982, ...).</summary>
    sealed class CardException : Exception
    {
        public readonly ushort SW;
        public CardException(ushort sw) : base(sw.ToString("X4")) { SW = sw; }
    }

    sealed class Response
    {
        public readonly byte[] Data;
        public readonly ushort SW;
        public Response(byte[] data, ushort sw = 0x9000) { Data = data ?? new byte[0]; SW = sw; }
        public static readonly Response Ok = new Response(null);
    }

    /// <summary>
    /// Marks a command handler of <see cref="Card"/>: <c>Response Name(Apdu a)</c> in any partial-class file.
    /// A handler with P1 set wins over the one for the whole INS (e.g. 44 with P1 21 for keys).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    sealed class InsAttribute : Attribute
    {
        public readonly byte Ins;
        public int P1 = -1;
        /// <summary>CLA 8x (proprietary class) instead of CLA 0x.</summary>
        public bool Proprietary;
        public InsAttribute(byte ins) { Ins = ins; }
    }

    static class Hex
    {
        public static byte[] Parse(string s)
        {
            s = new string((s ?? "").Where(Uri.IsHexDigit).ToArray());
            var b = new byte[s.Length / 2];
            for (int i = 0; i < b.Length; i++)
                b[i] = Convert.ToByte(s.Substring(2 * i, 2), 16);
            return b;
        }

        public static string ToString(byte[] b) => BitConverter.ToString(b).Replace("-", " ");
    }

    /// <summary>BER-TLV as ISO 7816-4 uses it in FCP templates and EF.DIR records.</summary>
    static class Tlv
    {
        public static byte[] Make(int tag, params byte[] value)
        {
            var b = new List<byte>();
            if (tag > 0xFF)
                b.Add((byte)(tag >> 8));
            b.Add((byte)tag);
            int n = value.Length;
            if (n > 0xFF)
                b.AddRange(new byte[] { 0x82, (byte)(n >> 8), (byte)n });
            else if (n > 0x7F)
                b.AddRange(new byte[] { 0x81, (byte)n });
            else
                b.Add((byte)n);
            b.AddRange(value);
            return b.ToArray();
        }

        public static byte[] Make(int tag, IEnumerable<byte[]> parts) => Make(tag, parts.SelectMany(p => p).ToArray());

        /// <summary>Splits data into (tag, value, whole encoding); malformed data ends in 6A80.</summary>
        public static IEnumerable<(int Tag, byte[] Value, byte[] Raw)> Parse(byte[] d)
        {
            for (int i = 0; i < d.Length;)
            {
                int start = i;
                if (d[i] == 0x00 || d[i] == 0xFF) { i++; continue; }      // padding between objects
                int tag = d[i++];
                if ((tag & 0x1F) == 0x1F)
                    tag = tag << 8 | d[i++];
                int len = d[i++];
                if (len == 0x81)
                    len = d[i++];
                else if (len == 0x82)
                {
                    len = d[i] << 8 | d[i + 1];
                    i += 2;
                }
                else if (len > 0x80)
                    throw new CardException(0x6A80);
                if (i + len > d.Length)
                    throw new CardException(0x6A80);
                yield return (tag, d.Skip(i).Take(len).ToArray(), d.Skip(start).Take(i + len - start).ToArray());
                i += len;
            }
        }
    }
}
