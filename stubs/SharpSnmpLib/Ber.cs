// Stand-in for the BER coding of Lextm.SharpSnmpLib (not served). Written from this project's
// callers only (004 SnmpConnector): the basic encoding rules as SNMP uses them (definite lengths,
// INTEGER, OCTET STRING, NULL, OBJECT IDENTIFIER, SEQUENCE and the SNMP application types).
namespace Lextm.SharpSnmpLib;

internal static class Ber
{
    public static byte[] Tlv(byte tag, ReadOnlySpan<byte> content)
    {
        var output = new List<byte>(content.Length + 6) { tag };
        if (content.Length < 0x80)
        {
            output.Add((byte)content.Length);
        }
        else
        {
            var length = new List<byte>();
            for (var value = content.Length; value > 0; value >>= 8)
                length.Insert(0, (byte)value);
            output.Add((byte)(0x80 | length.Count));
            output.AddRange(length);
        }

        output.AddRange(content.ToArray());
        return output.ToArray();
    }

    public static byte[] Sequence(byte tag, IEnumerable<byte[]> items) => Tlv(tag, items.SelectMany(i => i).ToArray());

    /// <summary>Reads one TLV at <paramref name="offset"/>, moving it past the element.</summary>
    public static (byte Tag, byte[] Content) Read(byte[] data, ref int offset)
    {
        var tag = data[offset++];
        int length = data[offset++];
        if (length >= 0x80)
        {
            var count = length & 0x7F;
            if (count == 0 || count > 3)
                throw new FormatException("Unsupported BER length.");
            length = 0;
            for (var i = 0; i < count; i++)
                length = (length << 8) | data[offset++];
        }

        if (offset + length > data.Length)
            throw new FormatException("BER element runs past the end of the data.");
        var content = data.AsSpan(offset, length).ToArray();
        offset += length;
        return (tag, content);
    }

    /// <summary>The elements of a constructed content.</summary>
    public static List<(byte Tag, byte[] Content)> Elements(byte[] content)
    {
        var elements = new List<(byte, byte[])>();
        for (var offset = 0; offset < content.Length;)
            elements.Add(Read(content, ref offset));
        return elements;
    }

    /// <summary>Two's complement, shortest form.</summary>
    public static byte[] Signed(long value)
    {
        var bytes = new List<byte>();
        do
        {
            bytes.Insert(0, (byte)value);
            value >>= 8;
        }
        while (!(value == 0 && (bytes[0] & 0x80) == 0 || value == -1 && (bytes[0] & 0x80) != 0));
        return bytes.ToArray();
    }

    public static long ToSigned(byte[] content)
    {
        if (content.Length == 0 || content.Length > 8)
            throw new FormatException("Invalid BER integer.");
        long value = (sbyte)content[0];
        for (var i = 1; i < content.Length; i++)
            value = (value << 8) | content[i];
        return value;
    }

    /// <summary>Unsigned values (counters, gauges, time ticks): shortest form with a leading zero where the top bit is set.</summary>
    public static byte[] Unsigned(ulong value)
    {
        var bytes = new List<byte>();
        do
        {
            bytes.Insert(0, (byte)value);
            value >>= 8;
        }
        while (value != 0);
        if ((bytes[0] & 0x80) != 0)
            bytes.Insert(0, 0);
        return bytes.ToArray();
    }

    public static ulong ToUnsigned(byte[] content)
    {
        ulong value = 0;
        foreach (var b in content)
            value = (value << 8) | b;
        return value;
    }
}
