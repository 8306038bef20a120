// Stand-in for the smart card (a device), used because no real card is available.
// ISO 7816-4 record commands: READ RECORD, UPDATE RECORD, APPEND RECORD, SEARCH RECORD.
using System.Collections.Generic;
using System.Linq;

namespace VirtualCard
{
    partial class Card
    {
        /// <summary>The record EF of a record command: SFI in P2 bits 8..4, or the current EF (SFI 0).</summary>
        CardFile RecordFile(Apdu a)
        {
            int sfi = a.P2 >> 3;
            CardFile f;
            if (sfi != 0)
            {
                f = currentDF.Children.FirstOrDefault(c => !c.IsDF && c.Sfi == sfi) ?? throw new CardException(0x6A82);
                if (f != currentEF)
                    currentRecord = 0;
                currentEF = f;
            }
            else
                f = currentEF ?? throw new CardException(0x6986);
            if (!f.IsRecord)
                throw new CardException(0x6981);
            Use(f, a);
            return f;
        }

        /// <summary>Record number (1-based) from P1 and P2 bits 3..1: 100 record P1 (P1 00 = current), 000 first, 001 last, 010 next, 011 previous.</summary>
        int RecordNumber(CardFile f, Apdu a)
        {
            int n;
            switch (a.P2 & 0x07)
            {
                case 4: n = a.P1 != 0 ? a.P1 : currentRecord; break;
                case 0: n = 1; break;
                case 1: n = f.Records.Count; break;
                case 2: n = currentRecord + 1; break;
                case 3: n = currentRecord - 1; break;
                default: throw new CardException(0x6A86);
            }
            if (n < 1 || n > f.Records.Count)
                throw new CardException(0x6A83);
            return currentRecord = n;
        }

        /// <summary>A fixed-length file takes records of exactly its record length, a variable one up to it.</summary>
        static void CheckRecordLength(CardFile f, byte[] data)
        {
            if (f.IsFixed ? data.Length != f.MaxRecordSize : data.Length == 0 || data.Length > f.MaxRecordSize)
                throw new CardException(0x6700);
        }

        [Ins(0xB2)]
        Response ReadRecord(Apdu a)
        {
            var f = RecordFile(a);
            return new Response(f.Records[RecordNumber(f, a) - 1]);
        }

        [Ins(0xDC)]
        Response UpdateRecord(Apdu a)
        {
            var f = RecordFile(a);
            int n = RecordNumber(f, a);
            CheckRecordLength(f, a.Data);
            f.Records[n - 1] = a.Data;
            return Response.Ok;
        }

        [Ins(0xE2)]
        Response AppendRecord(Apdu a)
        {
            if (a.P1 != 0 || (a.P2 & 0x07) != 0)
                throw new CardException(0x6A86);
            var f = RecordFile(a);
            CheckRecordLength(f, a.Data);
            if (f.MaxRecords > 0 && f.Records.Count >= f.MaxRecords)
                throw new CardException(0x6A84);
            f.Records.Add(a.Data);
            currentRecord = f.Records.Count;
            return Response.Ok;
        }

        /// <summary>SEARCH RECORD (simple search): the numbers of all records from P1 on (P2 mode 100, or 000 = from the first)
        /// that contain the data; none found is 6A83.</summary>
        [Ins(0xA2)]
        Response SearchRecord(Apdu a)
        {
            if ((a.P2 & 0x07) != 4 && (a.P2 & 0x07) != 0)
                throw new CardException(0x6A86);
            var f = RecordFile(a);
            int from = (a.P2 & 0x07) == 4 && a.P1 != 0 ? a.P1 : 1;
            var hits = new List<byte>();
            for (int n = from; n <= f.Records.Count; n++)
                if (Contains(f.Records[n - 1], a.Data))
                    hits.Add((byte)n);
            if (hits.Count == 0)
                throw new CardException(0x6A83);
            currentRecord = hits[0];
            return new Response(hits.ToArray());
        }

        static bool Contains(byte[] record, byte[] s)
        {
            for (int i = 0; i + s.Length <= record.Length; i++)
                if (record.Skip(i).Take(s.Length).SequenceEqual(s))
                    return true;
            return false;
        }
    }
}
