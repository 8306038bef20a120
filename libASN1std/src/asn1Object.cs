using System.Collections.Generic;
using System.Linq;

namespace libASN1std;

/// <summary>A DER element: one tag and its content, encoded as tag, DER length and content.</summary>
public abstract class asn1Object
{
    protected int tag;

    protected asn1Object(int tag)
    {
        this.tag = tag;
    }

    /// <summary>The content octets, without tag and length.</summary>
    protected abstract byte[] Content { get; }

    /// <summary>The complete DER encoding: tag, length and content.</summary>
    public byte[] asArray
    {
        get
        {
            var result = new List<byte>();
            // A two-byte tag (for example 7F49) is written high octet first.
            if (tag > 0xFF)
                result.Add((byte)(tag >> 8));
            result.Add((byte)tag);
            byte[] content = Content;
            result.AddRange(asn1Utilities.DerLengthEncode(content.Length));
            result.AddRange(content);
            return result.ToArray();
        }
    }

    /// <summary>Length of the complete encoding (asArray.Length).</summary>
    public int Length => asArray.Length;
}

/// <summary>A constructed element whose content is the encodings of the added elements, in order.</summary>
public abstract class asn1Constructed : asn1Object
{
    private readonly List<asn1Object> items = new List<asn1Object>();

    protected asn1Constructed(int tag, asn1Object[] items) : base(tag)
    {
        this.items.AddRange(items);
    }

    public void Add(asn1Object o)
    {
        items.Add(o);
    }

    protected override byte[] Content => items.SelectMany(i => i.asArray).ToArray();
}
