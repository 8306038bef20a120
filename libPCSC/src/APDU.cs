using System;
using System.Collections.Generic;

namespace libPCSC;

/// <summary>ISO 7816-4 command APDU; COMMAND is the encoded form passed to pcscWrapper.Transmit.</summary>
public class APDU
{
    /// <summary>The encoded command: header, Lc and data when present, Le when expected.</summary>
    public byte[] COMMAND { get; }

    /// <summary>Case 1: header only.</summary>
    public APDU(byte CLA, byte INS, byte P1, byte P2) : this(CLA, INS, P1, P2, null, -1, false)
    {
    }

    /// <summary>Case 3: header and data, no Le.</summary>
    public APDU(byte CLA, byte INS, byte P1, byte P2, byte[] Data) : this(CLA, INS, P1, P2, Data, -1, false)
    {
    }

    /// <summary>Data may be null; bLe=true appends Le = 00 (as many bytes as the card has).</summary>
    public APDU(byte CLA, byte INS, byte P1, byte P2, byte[] Data, bool bLe) : this(CLA, INS, P1, P2, Data, bLe ? 0 : -1, false)
    {
    }

    /// <summary>As above; bExtended encodes Lc and Le in extended length (also used anyway when Data exceeds 255 bytes).</summary>
    public APDU(byte CLA, byte INS, byte P1, byte P2, byte[] Data, bool bLe, bool bExtended) : this(CLA, INS, P1, P2, Data, bLe ? 0 : -1, bExtended)
    {
    }

    /// <summary>Explicit Le; a value above 255 is sent as the short Le 00.</summary>
    public APDU(byte CLA, byte INS, byte P1, byte P2, byte[] Data, int Le) : this(CLA, INS, P1, P2, Data, Le, false)
    {
    }

    // Le < 0: no Le field; Le 0: maximum.
    private APDU(byte CLA, byte INS, byte P1, byte P2, byte[] Data, int Le, bool bExtended)
    {
        var cmd = new List<byte> { CLA, INS, P1, P2 };
        bool hasData = Data != null && Data.Length > 0;
        bool extended = bExtended || (hasData && Data.Length > 255);
        if (hasData)
        {
            if (extended)
                cmd.AddRange(new byte[] { 0x00, (byte)(Data.Length >> 8), (byte)Data.Length });
            else
                cmd.Add((byte)Data.Length);
            cmd.AddRange(Data);
        }
        if (Le >= 0)
        {
            if (extended)
            {
                if (!hasData)
                    cmd.Add(0x00);
                int le = Le > 0xFFFF ? 0 : Le;
                cmd.Add((byte)(le >> 8));
                cmd.Add((byte)le);
            }
            else
                cmd.Add((byte)(Le > 0xFF ? 0 : Le));
        }
        COMMAND = cmd.ToArray();
    }
}

/// <summary>Response APDU: data and status word as returned by pcscWrapper.Transmit.</summary>
public class RAPDU
{
    /// <summary>Data without SW1 SW2; empty, never null.</summary>
    public byte[] Response { get; }

    /// <summary>SW1 SW2 as a short (0x9000 is negative); 0 when the answer had no status.</summary>
    public short StatusWord { get; }

    /// <summary>True when SW is 90 00.</summary>
    public bool is9000 { get; }

    /// <summary>raw = data || SW1 || SW2; null or shorter than 2 bytes gives SW 0.</summary>
    public RAPDU(byte[] raw)
    {
        if (raw == null || raw.Length < 2)
        {
            Response = new byte[0];
            return;
        }
        Response = new byte[raw.Length - 2];
        Array.Copy(raw, Response, Response.Length);
        byte sw1 = raw[raw.Length - 2], sw2 = raw[raw.Length - 1];
        StatusWord = unchecked((short)((sw1 << 8) | sw2));
        is9000 = sw1 == 0x90 && sw2 == 0x00;
    }
}
