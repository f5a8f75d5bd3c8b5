// Stand-in for the ISO-on-TCP transport of Sharp7 (not served). Written from this project's callers
// only (004 S7Connector, 008 RunSnap7Simulator): TPKT (RFC 1006) frames carrying COTP connection
// and data TPDUs, and the S7 header around the jobs the client sends (setup communication, read
// and write of data block bytes). Shared by S7Client and S7Server.
using System.Buffers.Binary;

namespace Sharp7;

internal static class IsoTcp
{
    public const byte CotpConnectionRequest = 0xE0;
    public const byte CotpConnectionConfirm = 0xD0;
    public const byte CotpData = 0xF0;

    public const byte S7Job = 0x01;
    public const byte S7AckData = 0x03;
    public const byte FunctionSetupCommunication = 0xF0;
    public const byte FunctionReadVariable = 0x04;
    public const byte FunctionWriteVariable = 0x05;

    public const byte AreaDataBlock = 0x84;
    public const byte ReturnSuccess = 0xFF;
    public const byte ReturnAddressOutOfRange = 0x05;
    public const byte ReturnObjectDoesNotExist = 0x0A;

    /// <summary>Reads one TPKT frame and returns its COTP part; null when the peer closed first.</summary>
    public static byte[]? ReadTpkt(Stream stream)
    {
        var header = new byte[4];
        if (stream.ReadAtLeast(header, 4, throwOnEndOfStream: false) < 4)
            return null;
        if (header[0] != 3)
            throw new IOException("Not an ISO-on-TCP frame.");
        var length = BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2));
        if (length < 7)
            throw new IOException("ISO-on-TCP frame too short.");
        var body = new byte[length - 4];
        stream.ReadExactly(body);
        return body;
    }

    public static void WriteTpkt(Stream stream, ReadOnlySpan<byte> cotp)
    {
        var frame = new byte[4 + cotp.Length];
        frame[0] = 3;
        BinaryPrimitives.WriteUInt16BigEndian(frame.AsSpan(2), (ushort)frame.Length);
        cotp.CopyTo(frame.AsSpan(4));
        stream.Write(frame);
    }

    /// <summary>Sends an S7 PDU in a COTP data TPDU (last unit of the message).</summary>
    public static void WriteS7(Stream stream, ReadOnlySpan<byte> s7) => WriteTpkt(stream, [0x02, CotpData, 0x80, .. s7]);

    /// <summary>The S7 PDU inside a COTP data TPDU, or null when the frame is of another kind.</summary>
    public static byte[]? S7Of(byte[] cotp) => cotp.Length > 3 && cotp[1] == CotpData ? cotp[3..] : null;

    /// <summary>An S7 PDU: header (job 10 bytes, ack-data 12 bytes with error class and code), parameters, data.</summary>
    public static byte[] S7Pdu(byte type, ushort reference, ReadOnlySpan<byte> parameters, ReadOnlySpan<byte> data, ushort error = 0)
    {
        var headerLength = type == S7AckData ? 12 : 10;
        var pdu = new byte[headerLength + parameters.Length + data.Length];
        pdu[0] = 0x32;
        pdu[1] = type;
        BinaryPrimitives.WriteUInt16BigEndian(pdu.AsSpan(4), reference);
        BinaryPrimitives.WriteUInt16BigEndian(pdu.AsSpan(6), (ushort)parameters.Length);
        BinaryPrimitives.WriteUInt16BigEndian(pdu.AsSpan(8), (ushort)data.Length);
        if (type == S7AckData)
            BinaryPrimitives.WriteUInt16BigEndian(pdu.AsSpan(10), error);
        parameters.CopyTo(pdu.AsSpan(headerLength));
        data.CopyTo(pdu.AsSpan(headerLength + parameters.Length));
        return pdu;
    }

    /// <summary>A request item addressing <paramref name="count"/> bytes of data block <paramref name="dbNumber"/> from byte <paramref name="start"/>.</summary>
    public static byte[] DataBlockItem(int dbNumber, int start, int count)
    {
        var item = new byte[12];
        item[0] = 0x12;
        item[1] = 0x0A;
        item[2] = 0x10;
        item[3] = 0x02; // transport size BYTE
        BinaryPrimitives.WriteUInt16BigEndian(item.AsSpan(4), (ushort)count);
        BinaryPrimitives.WriteUInt16BigEndian(item.AsSpan(6), (ushort)dbNumber);
        item[8] = AreaDataBlock;
        var bitAddress = start * 8;
        item[9] = (byte)(bitAddress >> 16);
        item[10] = (byte)(bitAddress >> 8);
        item[11] = (byte)bitAddress;
        return item;
    }
}
