// Stand-in for the smart card (a device), used because no real card is available.
// Reads a card profile (stubs/cards/*.xml): ATR, chip information, PINs and the initial file tree.
//   <card name=".." atr="hex" memory="bytes">
//     <info p1="06">hex</info>                         answer of 80 AA 06 (version info)
//     <mf> <df fid=".." aid="hex"> .. </df>             DFs nest; <pin id="01" value="hex" retries="3" resetby="02"/> in any DF
//         (+ state="6985" NullPIN / "62C1" transport PIN, format="2" for format-2 PIN blocks)
//       <ef fid=".." sfi=".." size="..">hex</ef>        transparent EF (content padded with 00 to size)
//       <ef fid=".." structure="linear-variable|linear-fixed" reclen=".." maxrec="..">
//         <record>hex</record>  <app aid="hex" label="text" path="hex"/>   (an EF.DIR record 61 {4F, 50, 51})
//       </ef>
//   Any ef/df may also carry lcs="05", acl="hex" (value of AB) and prop="hex" (value of 85). Numbers in hex.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace VirtualCard
{
    static class Profile
    {
        public static Card Load(string path)
        {
            var x = XDocument.Load(path).Root;
            var card = new Card
            {
                Name = (string)x.Attribute("name"),
                Atr = Hex.Parse((string)x.Attribute("atr")),
                Memory = Num16(x, "memory", 0x10000),
            };
            foreach (var i in x.Elements("info"))
                card.Info[Num(i, "p1")] = Hex.Parse(i.Value);
            card.MF = File(x.Element("mf"), null);
            card.MF.Fid = 0x3F00;
            card.Reset();
            return card;
        }

        static byte Num(XElement e, string name, int dflt = 0) => (byte)Num16(e, name, dflt);

        static int Num16(XElement e, string name, int dflt = 0)
        {
            var a = e.Attribute(name);
            return a == null ? dflt : Convert.ToInt32(a.Value, 16);
        }

        static CardFile File(XElement e, CardFile parent)
        {
            var f = new CardFile { Parent = parent, Fid = (ushort)Num16(e, "fid", 0xFFFF), Sfi = Num(e, "sfi"), Lcs = Num(e, "lcs", 0x05) };
            if (e.Attribute("acl") != null)
                f.AccessRules = Hex.Parse((string)e.Attribute("acl"));
            if (e.Attribute("prop") != null)
                f.Extra.Add(Tlv.Make(0x85, Hex.Parse((string)e.Attribute("prop"))));

            if (e.Name != "ef")
            {
                f.Fdb = CardFile.DF;
                if (e.Attribute("aid") != null)
                    f.Aid = Hex.Parse((string)e.Attribute("aid"));
                foreach (var c in e.Elements().Where(c => c.Name == "df" || c.Name == "ef"))
                    f.Children.Add(File(c, f));
                foreach (var p in e.Elements("pin"))
                    f.Pins.Add(new Pin
                    {
                        Id = Num(p, "id"),
                        Value = Hex.Parse((string)p.Attribute("value")),
                        Retries = Num(p, "retries", 3),
                        MaxRetries = Num(p, "retries", 3),
                        ResetBy = Num(p, "resetby"),
                        State = (ushort)Num16(p, "state"),
                        Format2 = (string)p.Attribute("format") == "2",
                    });
                return f;
            }

            switch ((string)e.Attribute("structure") ?? "transparent")
            {
                case "transparent":
                    var content = Hex.Parse(e.Value);
                    f.Data = new byte[Math.Max(content.Length, Num16(e, "size"))];
                    content.CopyTo(f.Data, 0);
                    f.Size = f.Data.Length;
                    return f;
                case "linear-fixed": f.Fdb = 0x02; break;
                case "linear-variable": f.Fdb = 0x04; break;
                default: throw new FormatException("structure of EF " + f.Fid.ToString("X4"));
            }
            foreach (var r in e.Elements())
                f.Records.Add(r.Name == "app" ? DirRecord(r) : Hex.Parse(r.Value));
            f.MaxRecordSize = Num16(e, "reclen", f.Records.Select(r => r.Length).DefaultIfEmpty(0x80).Max());
            f.MaxRecords = Num16(e, "maxrec", 0xFE);
            f.Size = Num16(e, "size");
            return f;
        }

        /// <summary>EF.DIR application template: 61 { 4F AID, 50 label, 51 path }.</summary>
        static byte[] DirRecord(XElement app)
        {
            var parts = new List<byte[]> { Tlv.Make(0x4F, Hex.Parse((string)app.Attribute("aid"))) };
            if (app.Attribute("label") != null)
                parts.Add(Tlv.Make(0x50, Encoding.ASCII.GetBytes((string)app.Attribute("label"))));
            if (app.Attribute("path") != null)
                parts.Add(Tlv.Make(0x51, Hex.Parse((string)app.Attribute("path"))));
            return Tlv.Make(0x61, parts);
        }
    }
}
