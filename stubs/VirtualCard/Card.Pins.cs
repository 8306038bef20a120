// Stand-in for the smart card (a device), used because no real card is available.
// Password and key commands: VERIFY (with data, and without data as status query, also as the HBA's 80 20),
// CHANGE REFERENCE DATA, RESET RETRY COUNTER, the HBA's password info 80 AA 09, GET CHALLENGE and EXTERNAL
// AUTHENTICATE with the 3DES keys of the file tree. Retry counters count down with every wrong value and
// block at 0; a PIN in NullPIN (6985) or transport (62C1) state must first be changed.
// A key is described by a record A0 { 83 01 key id, 51 02 FID of its key EF, 92 01 retry counter } of any
// record EF (the KeyD file); the key itself is record 1 of that key EF, so UPDATE RECORD there changes it.
using System;
using System.Linq;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace VirtualCard
{
    partial class Card
    {
        /// <summary>Security state since the last reset: verified PINs, authenticated keys, the last challenge.</summary>
        readonly HashSet<Pin> verified = new HashSet<Pin>();
        readonly HashSet<byte> authenticated = new HashSet<byte>();
        byte[] challenge;
        /// <summary>Retry counter of each key as first read from its KeyD record: the value a right answer restores.</summary>
        readonly Dictionary<byte, byte> keyTries = new Dictionary<byte, byte>();

        partial void OnReset()
        {
            verified.Clear();
            authenticated.Clear();
            challenge = null;
        }

        /// <summary>The password object with this reference, in the current DF or one above it.</summary>
        Pin FindPin(byte id)
        {
            for (var df = currentDF; df != null; df = df.Parent)
                foreach (var p in df.Pins)
                    if (p.Id == id)
                        return p;
            return null;
        }

        Pin Password(byte id) => FindPin(id) ?? throw new CardException(0x6A88);

        static ushort Counter(Pin p) => p.Retries == 0 ? (ushort)0x6983 : (ushort)(0x63C0 | p.Retries);

        /// <summary>A wrong value: one try less, blocked at 0.</summary>
        CardException Wrong(Pin p)
        {
            if (p.Retries > 0)
                p.Retries--;
            verified.Remove(p);
            return new CardException(Counter(p));
        }

        /// <summary>Length of one value in the data field: an 8-byte format-2 block, or as long as the stored value.</summary>
        static int Length(Pin p) => p.Format2 ? 8 : p.Value.Length;

        /// <summary>The value as stored: a format-2 block (2L, L digits, F filler) becomes its ASCII digits.</summary>
        static byte[] Decode(Pin p, byte[] d)
        {
            if (!p.Format2)
                return d;
            if (d.Length != 8 || d[0] >> 4 != 2 || (d[0] & 0x0F) < 4 || (d[0] & 0x0F) > 14)
                throw new CardException(0x6A80);
            var digits = new byte[d[0] & 0x0F];
            for (int i = 0; i < digits.Length; i++)
            {
                int n = (d[1 + i / 2] >> (i % 2 == 0 ? 4 : 0)) & 0x0F;
                if (n > 9)
                    throw new CardException(0x6A80);
                digits[i] = (byte)('0' + n);
            }
            return digits;
        }

        /// <summary>Checks the value at the start of d against p; returns the rest of d.</summary>
        byte[] Check(Pin p, byte[] d)
        {
            if (p.Retries == 0)
                throw new CardException(0x6983);
            int n = Length(p);
            if (d.Length < n)
                throw new CardException(0x6700);
            if (!Decode(p, d.Take(n).ToArray()).SequenceEqual(p.Value))
                throw Wrong(p);
            p.Retries = p.MaxRetries;
            return d.Skip(n).ToArray();
        }

        /// <summary>
        /// VERIFY. Without data it tells the state: NullPIN/transport, blocked (6983) or 63Cx with the tries left; it
        /// answers 63Cx also for a verified PIN, as the card classes read 9000 as "no such PIN".
        /// </summary>
        [Ins(0x20)]
        [Ins(0x20, Proprietary = true)]
        Response Verify(Apdu a)
        {
            if (a.P1 != 0x00)
                throw new CardException(0x6A86);
            var p = Password(a.P2);
            if (a.Data.Length == 0)
                throw new CardException(p.State != 0 ? p.State : Counter(p));
            if (p.State != 0 && p.Retries > 0)
                throw new CardException(0x6985);
            if (Check(p, a.Data).Length != 0)
                throw Wrong(p);
            verified.Add(p);
            return Response.Ok;
        }

        /// <summary>CHANGE REFERENCE DATA P1 00: old value (the PIN, NullPIN or transport PIN), then the new one.</summary>
        [Ins(0x24)]
        Response ChangeReferenceData(Apdu a)
        {
            if (a.P1 != 0x00)
                throw new CardException(0x6A86);
            var p = Password(a.P2);
            var rest = Check(p, a.Data);
            if (rest.Length == 0)
                throw new CardException(0x6700);
            p.Value = Decode(p, rest);
            p.State = 0;
            verified.Add(p);
            return Response.Ok;
        }

        /// <summary>
        /// RESET RETRY COUNTER: P1 00 reset code (the PUK named by resetby) and new value, 01 reset code only,
        /// 02 new value only and 03 nothing, both after an EXTERNAL AUTHENTICATE.
        /// </summary>
        [Ins(0x2C)]
        Response ResetRetryCounter(Apdu a)
        {
            if (a.P1 > 0x03)
                throw new CardException(0x6A86);
            var p = Password(a.P2);
            var d = a.Data;
            if (a.P1 < 0x02)
            {
                if (p.ResetBy == 0)
                    throw new CardException(0x6985);
                d = Check(Password(p.ResetBy), d);
            }
            else if (authenticated.Count == 0)
                throw new CardException(0x6982);
            bool withNew = a.P1 == 0x00 || a.P1 == 0x02;
            if (withNew != (d.Length != 0))
                throw new CardException(0x6700);
            if (withNew)
            {
                p.Value = Decode(p, d);
                p.State = 0;
            }
            p.Retries = p.MaxRetries;
            return Response.Ok;
        }

        /// <summary>HBA password info 80 AA 09 with 83 01 reference: A0 { 83 01 reference, 92 01 tries left of its reset code }.</summary>
        [Ins(0xAA, P1 = 0x09, Proprietary = true)]
        Response PasswordInfo(Apdu a)
        {
            var r = Tlv.Parse(a.Data).FirstOrDefault(t => t.Tag == 0x83).Value;
            if (r == null || r.Length != 1)
                throw new CardException(0x6A80);
            var p = FindPin(r[0]) ?? Password((byte)(r[0] & 0x7F));
            if (p.ResetBy == 0)
                throw new CardException(0x6A88);
            var puk = Password(p.ResetBy);
            return new Response(Tlv.Make(0xA0, new[] { Tlv.Make(0x83, r[0]), Tlv.Make(0x92, (byte)puk.Retries) }));
        }

        [Ins(0x84)]
        Response GetChallenge(Apdu a)
        {
            challenge = new byte[a.Le > 0 ? a.Le : 8];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(challenge);
            return new Response(challenge);
        }

        /// <summary>EXTERNAL AUTHENTICATE with key P2: the data must be the last challenge 3DES (ECB) encrypted with the key.</summary>
        [Ins(0x82)]
        Response ExternalAuthenticate(Apdu a)
        {
            var (keyD, index, objects) = KeyRecord(a.P2);
            var fbz = objects.FirstOrDefault(o => o.Tag == 0x92).Value;
            var fid = objects.FirstOrDefault(o => o.Tag == 0x51).Value;
            if (fid == null || fid.Length != 2)
                throw new CardException(0x6A88);
            var keyEF = MF.Tree.FirstOrDefault(f => !f.IsDF && f.Fid == Fid(fid));
            if (keyEF == null || keyEF.Records.Count == 0)
                throw new CardException(0x6A88);
            if (fbz != null && !keyTries.ContainsKey(a.P2))
                keyTries[a.P2] = fbz[0];
            if (fbz != null && fbz[0] == 0)
                throw new CardException(0x6983);
            if (challenge == null)
                throw new CardException(0x6985);
            byte[] expected;
            using (var des = TripleDES.Create())
            {
                des.Mode = CipherMode.ECB;
                des.Padding = PaddingMode.None;
                expected = des.CreateEncryptor(keyEF.Records[0], null).TransformFinalBlock(challenge, 0, challenge.Length);
            }
            challenge = null;
            bool ok = expected.SequenceEqual(a.Data);
            if (fbz != null)
            {
                byte left = ok ? keyTries[a.P2] : (byte)(fbz[0] - 1);
                keyD.Records[index] = Tlv.Make(0xA0, objects.Select(o => o.Tag == 0x92 ? Tlv.Make(0x92, left) : o.Raw));
                if (!ok)
                    throw new CardException(left == 0 ? (ushort)0x6983 : (ushort)(0x63C0 | left));
            }
            if (!ok)
                throw new CardException(0x6300);
            authenticated.Add(a.P2);
            return Response.Ok;
        }

        /// <summary>The KeyD record of a key: record EF, record index and the objects inside A0.</summary>
        (CardFile, int, List<(int Tag, byte[] Value, byte[] Raw)>) KeyRecord(byte id)
        {
            foreach (var f in MF.Tree.Where(f => f.IsRecord))
                for (int i = 0; i < f.Records.Count; i++)
                {
                    var rec = f.Records[i];
                    if (rec.Length < 5 || rec[0] != 0xA0)
                        continue;
                    var objects = Tlv.Parse(Tlv.Parse(rec).First().Value).ToList();
                    var kid = objects.FirstOrDefault(o => o.Tag == 0x83).Value;
                    if (kid != null && kid.Length == 1 && kid[0] == id && objects.Any(o => o.Tag == 0x51))
                        return (f, i, objects);
                }
            throw new CardException(0x6A88);
        }
    }
}
