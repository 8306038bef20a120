using System;
using System.Collections.Generic;
using System.Linq;

namespace libPCSC;

/// <summary>BER-TLV object: parses the first TLV of a buffer and builds TLV encodings.</summary>
public class TLVObject
{
    private readonly List<TLVObject> children = new List<TLVObject>();

    /// <summary>Full tag, multi-byte tags as one number (7F49).</summary>
    public int Tag { get; }

    /// <summary>The value bytes.</summary>
    public byte[] Value { get; }

    /// <summary>The complete encoding: tag, length and value.</summary>
    public byte[] TLV { get; }

    /// <summary>Length of the complete encoding.</summary>
    public int LenTLV => TLV.Length;

    /// <summary>Parses the TLV at offset 0; trailing bytes are ignored. Throws ArgumentException on a truncated TLV.</summary>
    public TLVObject(byte[] data) : this(data, 0)
    {
    }

    private TLVObject(byte[] data, int offset)
    {
        if (data == null || offset >= data.Length)
            throw new ArgumentException("no TLV data");
        int pos = offset;
        int tag = data[pos++];
        if ((tag & 0x1F) == 0x1F)
        {
            byte b;
            do
            {
                if (pos >= data.Length)
                    throw new ArgumentException("truncated TLV tag");
                b = data[pos++];
                tag = (tag << 8) | b;
            } while ((b & 0x80) != 0);
        }
        if (pos >= data.Length)
            throw new ArgumentException("truncated TLV length");
        int len = data[pos++];
        if (len > 0x80)
        {
            int n = len & 0x7F;
            if (n > 4 || pos + n > data.Length)
                throw new ArgumentException("invalid TLV length");
            len = 0;
            for (int i = 0; i < n; i++)
                len = (len << 8) | data[pos++];
        }
        else if (len == 0x80)
            throw new ArgumentException("indefinite TLV length");
        if (len < 0 || pos + len > data.Length)
            throw new ArgumentException("truncated TLV value");

        Tag = tag;
        Value = new byte[len];
        Array.Copy(data, pos, Value, 0, len);
        TLV = new byte[pos + len - offset];
        Array.Copy(data, offset, TLV, 0, TLV.Length);

        // Only a constructed tag has children: the TLVs inside its value.
        if ((data[offset] & 0x20) != 0)
        {
            int p = 0;
            while (p < Value.Length)
            {
                TLVObject child;
                try { child = new TLVObject(Value, p); }
                catch (ArgumentException) { break; }
                children.Add(child);
                p += child.LenTLV;
            }
        }
    }

    /// <summary>True when a direct child has this tag.</summary>
    public bool hasSubObject(int tag) => children.Any(c => c.Tag == tag);

    /// <summary>First direct child with this tag, or null.</summary>
    public TLVObject getSubObject(int tag) => children.FirstOrDefault(c => c.Tag == tag);

    /// <summary>All direct children (empty for a primitive tag).</summary>
    public TLVObject[] getSubObjects() => children.ToArray();

    /// <summary>All direct children with this tag.</summary>
    public TLVObject[] getSubObjects(int tag) => children.Where(c => c.Tag == tag).ToArray();

    /// <summary>One-byte tag, DER length, value (null = empty).</summary>
    public static byte[] generateTLVObject(byte tag, byte[] value) => build(new[] { tag }, value);

    /// <summary>Two-byte tag (big-endian) when above 0xFF, else one byte; DER length, value.</summary>
    public static byte[] generateTLVObject(short tag, byte[] value)
    {
        ushort t = unchecked((ushort)tag);
        return build(t > 0xFF ? new[] { (byte)(t >> 8), (byte)t } : new[] { (byte)t }, value);
    }

    /// <summary>One-byte tag with a one-byte value.</summary>
    public static byte[] generateTLVObject(byte tag, byte value) => build(new[] { tag }, new[] { value });

    /// <summary>DER length field: short form below 0x80, else 81 xx, 82 xx xx, 83 ..., 84 ....</summary>
    public static byte[] generateTLVLength(int length)
    {
        if (length < 0x80)
            return new[] { (byte)length };
        var bytes = new List<byte>();
        for (int l = length; l > 0; l >>= 8)
            bytes.Insert(0, (byte)l);
        bytes.Insert(0, (byte)(0x80 | bytes.Count));
        return bytes.ToArray();
    }

    private static byte[] build(byte[] tag, byte[] value)
    {
        value ??= new byte[0];
        return tag.Concat(generateTLVLength(value.Length)).Concat(value).ToArray();
    }
}
