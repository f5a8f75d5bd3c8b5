// Stand-in for FluentModbus (not served): the byte-order choice and the error type of the Modbus TCP
// client. Written from this project's callers only (004 ModbusClient, ModbusConnector).
using System.Buffers.Binary;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace FluentModbus;

/// <summary>Byte order in which the device keeps a value in its 16-bit registers.</summary>
public enum ModbusEndianness
{
    /// <summary>Least significant byte first.</summary>
    LittleEndian,
    /// <summary>Most significant byte first (the Modbus norm).</summary>
    BigEndian,
}

/// <summary>A Modbus exception response of the device.</summary>
public class ModbusException : Exception
{
    public ModbusException(byte exceptionCode, string message) : base(message)
    {
        ExceptionCode = exceptionCode;
    }

    /// <summary>The Modbus exception code (1 illegal function, 2 illegal data address, 3 illegal data value, ...).</summary>
    public byte ExceptionCode { get; }
}

/// <summary>Modbus TCP framing shared by client and server: MBAP header (transaction, protocol 0, length, unit) and PDU.</summary>
internal static class ModbusFrame
{
    public const byte ReadDiscreteInputs = 0x02;
    public const byte ReadHoldingRegisters = 0x03;
    public const byte ReadInputRegisters = 0x04;
    public const byte WriteSingleCoil = 0x05;
    public const byte WriteMultipleRegisters = 0x10;

    public static byte[] Build(ushort transactionId, byte unitIdentifier, ReadOnlySpan<byte> pdu)
    {
        var frame = new byte[7 + pdu.Length];
        BinaryPrimitives.WriteUInt16BigEndian(frame.AsSpan(0), transactionId);
        BinaryPrimitives.WriteUInt16BigEndian(frame.AsSpan(4), (ushort)(pdu.Length + 1));
        frame[6] = unitIdentifier;
        pdu.CopyTo(frame.AsSpan(7));
        return frame;
    }

    /// <summary>Reads one frame; null when the peer closed the connection before a header.</summary>
    public static async Task<(ushort TransactionId, byte UnitIdentifier, byte[] Pdu)?> ReadAsync(NetworkStream stream, CancellationToken cancellationToken)
    {
        var header = new byte[7];
        var read = await stream.ReadAtLeastAsync(header, header.Length, throwOnEndOfStream: false, cancellationToken).ConfigureAwait(false);
        if (read < header.Length)
            return null;

        var length = BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(4));
        if (BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2)) != 0 || length < 2 || length > 254)
            throw new IOException("Invalid Modbus TCP frame.");

        var pdu = new byte[length - 1];
        await stream.ReadExactlyAsync(pdu, cancellationToken).ConfigureAwait(false);
        return (BinaryPrimitives.ReadUInt16BigEndian(header), header[6], pdu);
    }

    /// <summary>Register bytes (as sent on the wire) of values of <typeparamref name="T"/> in the device's byte order.</summary>
    public static byte[] ToRegisterBytes<T>(ReadOnlySpan<T> values, ModbusEndianness endianness) where T : unmanaged
    {
        var bytes = MemoryMarshal.AsBytes(values).ToArray();
        SwapToOrFromHost(bytes, Marshal.SizeOf<T>(), endianness);
        if (bytes.Length % 2 == 1)
            Array.Resize(ref bytes, bytes.Length + 1);
        return bytes;
    }

    /// <summary>Values of <typeparamref name="T"/> from register bytes in the device's byte order.</summary>
    public static T[] FromRegisterBytes<T>(byte[] bytes, int count, ModbusEndianness endianness) where T : unmanaged
    {
        var size = Marshal.SizeOf<T>();
        var data = bytes.AsSpan(0, count * size).ToArray();
        SwapToOrFromHost(data, size, endianness);
        return MemoryMarshal.Cast<byte, T>(data).ToArray();
    }

    private static void SwapToOrFromHost(byte[] bytes, int size, ModbusEndianness endianness)
    {
        var deviceIsLittleEndian = endianness == ModbusEndianness.LittleEndian;
        if (size > 1 && deviceIsLittleEndian != BitConverter.IsLittleEndian)
        {
            for (var offset = 0; offset + size <= bytes.Length; offset += size)
                bytes.AsSpan(offset, size).Reverse();
        }
    }
}
