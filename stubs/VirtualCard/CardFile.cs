// Stand-in for the smart card (a device), used because no real card is available.
// One node of the ISO 7816-4 file tree (MF, DF, transparent or record EF) and its FCP.
using System;
using System.Collections.Generic;
using System.Linq;

namespace VirtualCard
{
    sealed class CardFile
    {
        public const byte DF = 0x38;

        public ushort Fid;
        /// <summary>DF name (tag 84), or null.</summary>
        public byte[] Aid;
        /// <summary>Short EF identifier 1..30, 0 = none.</summary>
        public byte Sfi;
        /// <summary>File descriptor byte: 38 DF, 01 transparent, 02/03 linear fixed, 04/05 linear variable, 06/07 cyclic.</summary>
        public byte Fdb = 0x01;
        /// <summary>Life cycle status (tag 8A): 01 creation, 03 initialisation, 05 activated, 04 deactivated.</summary>
        public byte Lcs = 0x05;
        /// <summary>Transparent EF: its size; record EF: the space given at creation (tag 80).</summary>
        public int Size;
        public int MaxRecordSize, MaxRecords;
        public byte[] Data = new byte[0];
        public List<byte[]> Records = new List<byte[]>();
        /// <summary>Value of the access rule template AB, kept as given and checked by Card.CheckAccess.</summary>
        public byte[] AccessRules;
        /// <summary>Further FCP objects kept as given and returned in the FCP (e.g. 85: internal file type and flags).</summary>
        public List<byte[]> Extra = new List<byte[]>();
        /// <summary>Password objects of this DF (declared by the profile; VERIFY and co. in Card.Pins.cs).</summary>
        public List<Pin> Pins = new List<Pin>();
        public CardFile Parent;
        public List<CardFile> Children = new List<CardFile>();

        public bool IsDF => Fdb == DF;
        public bool IsRecord => !IsDF && (Fdb & 0x07) > 1;
        public bool IsFixed => IsRecord && (Fdb & 0x07) != 4 && (Fdb & 0x07) != 5;

        /// <summary>Bytes the file takes from the card's memory.</summary>
        public int Used => IsDF ? Children.Sum(c => c.Used) : IsRecord ? Math.Max(Size, Records.Sum(r => r.Length)) : Data.Length;

        public IEnumerable<CardFile> Tree => new[] { this }.Concat(Children.SelectMany(c => c.Tree));

        /// <summary>FCP template 62 built from the file's attributes.</summary>
        public byte[] Fcp() => Tlv.Make(0x62, FcpObjects());

        /// <summary>FCI template 6F: the same objects.</summary>
        public byte[] Fci() => Tlv.Make(0x6F, FcpObjects());

        IEnumerable<byte[]> FcpObjects()
        {
            if (!IsDF)
                yield return Tlv.Make(0x80, (byte)(Used >> 8), (byte)Used);
            if (IsRecord)
                yield return Tlv.Make(0x82, Fdb, 0x41, (byte)(MaxRecordSize >> 8), (byte)MaxRecordSize, (byte)MaxRecords);
            else
                yield return Tlv.Make(0x82, Fdb);
            yield return Tlv.Make(0x83, (byte)(Fid >> 8), (byte)Fid);
            if (Aid != null)
                yield return Tlv.Make(0x84, Aid);
            foreach (var e in Extra)
                yield return e;
            if (!IsDF)
                yield return Sfi == 0 ? Tlv.Make(0x88) : Tlv.Make(0x88, (byte)(Sfi << 3));
            yield return Tlv.Make(0x8A, Lcs);
            if (AccessRules != null)
                yield return Tlv.Make(0xAB, AccessRules);
        }

        /// <summary>A new file from the FCP template of CREATE FILE (62 with 80/81, 82, 83, 84, 88, 8A, AB, ...).</summary>
        public static CardFile FromFcp(byte[] data)
        {
            var top = Tlv.Parse(data).FirstOrDefault();
            if (top.Tag != 0x62)
                throw new CardException(0x6A80);
            var f = new CardFile { Fid = 0xFFFF, Lcs = 0x01 };
            bool sfiGiven = false;
            foreach (var (tag, v, raw) in Tlv.Parse(top.Value))
            {
                switch (tag)
                {
                    case 0x80:
                    case 0x81: f.Size = v.Aggregate(0, (n, x) => n << 8 | x); break;
                    case 0x82:
                        f.Fdb = v[0];
                        if (v.Length >= 3)
                            f.MaxRecordSize = v.Length == 3 ? v[2] : v[2] << 8 | v[3];
                        if (v.Length >= 5)
                            f.MaxRecords = v.Length == 5 ? v[4] : v[4] << 8 | v[5];
                        break;
                    case 0x83: f.Fid = (ushort)(v[0] << 8 | v[1]); break;
                    case 0x84: f.Aid = v; break;
                    case 0x88: f.Sfi = (byte)(v.Length == 0 ? 0 : v[0] >> 3); sfiGiven = true; break;
                    case 0x8A: f.Lcs = v[0]; break;
                    case 0xAB: f.AccessRules = v; break;
                    default: f.Extra.Add(raw); break;
                }
            }
            if (f.Fid == 0xFFFF && !f.IsDF)
                throw new CardException(0x6A80);
            // ISO 7816-4: without tag 88 the SFI is bits 5..1 of the FID.
            if (!sfiGiven && !f.IsDF)
                f.Sfi = (byte)(f.Fid & 0x1F);
            if (f.IsRecord && f.Size == 0)
                f.Size = f.MaxRecordSize * f.MaxRecords;
            if (!f.IsRecord && !f.IsDF)
                f.Data = new byte[f.Size];
            return f;
        }
    }

    /// <summary>A password object (PIN/PUK) of a DF with its retry counter.</summary>
    sealed class Pin
    {
        public byte Id;
        public byte[] Value;
        public int Retries, MaxRetries;
        /// <summary>Id of the PIN that resets this one (PUK), 0 = none.</summary>
        public byte ResetBy;
        /// <summary>0: the PIN is set; 6985: NullPIN, 62C1: transport PIN (a change sets it).</summary>
        public ushort State;
        /// <summary>The terminal sends the value as ISO format-2 PIN block (the HBA); Value keeps the ASCII digits.</summary>
        public bool Format2;
    }
}
