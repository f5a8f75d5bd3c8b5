// Stand-in for Sharp7's S7 value helpers (not served). Written from this project's callers only
// (004 S7Connector.GetFieldFromBuffer, 008 RunSnap7SimulatorCommand): S7 keeps values big-endian,
// so each helper reads or writes the bytes of one S7 type at a byte offset of a buffer.
using System.Buffers.Binary;

namespace Sharp7;

/// <summary>Reads and writes S7 data types in a PLC byte buffer.</summary>
public static class S7
{
    /// <summary>BYTE (8 bits, unsigned).</summary>
    public static byte GetByteAt(byte[] buffer, int pos) => buffer[pos];

    /// <summary>WORD (16 bits, unsigned).</summary>
    public static ushort GetWordAt(byte[] buffer, int pos) => BinaryPrimitives.ReadUInt16BigEndian(buffer.AsSpan(pos));

    /// <summary>DWORD (32 bits, unsigned).</summary>
    public static uint GetDWordAt(byte[] buffer, int pos) => BinaryPrimitives.ReadUInt32BigEndian(buffer.AsSpan(pos));

    /// <summary>LWORD (64 bits, unsigned).</summary>
    public static ulong GetLWordAt(byte[] buffer, int pos) => BinaryPrimitives.ReadUInt64BigEndian(buffer.AsSpan(pos));

    /// <summary>USINT (unsigned 8-bit integer).</summary>
    public static byte GetUSIntAt(byte[] buffer, int pos) => buffer[pos];

    /// <summary>UINT (unsigned 16-bit integer).</summary>
    public static ushort GetUIntAt(byte[] buffer, int pos) => BinaryPrimitives.ReadUInt16BigEndian(buffer.AsSpan(pos));

    /// <summary>UDINT (unsigned 32-bit integer).</summary>
    public static uint GetUDIntAt(byte[] buffer, int pos) => BinaryPrimitives.ReadUInt32BigEndian(buffer.AsSpan(pos));

    /// <summary>ULINT (unsigned 64-bit integer).</summary>
    public static ulong GetULIntAt(byte[] buffer, int pos) => BinaryPrimitives.ReadUInt64BigEndian(buffer.AsSpan(pos));

    /// <summary>SINT (signed 8-bit integer).</summary>
    public static int GetSIntAt(byte[] buffer, int pos) => (sbyte)buffer[pos];

    /// <summary>INT (signed 16-bit integer).</summary>
    public static short GetIntAt(byte[] buffer, int pos) => BinaryPrimitives.ReadInt16BigEndian(buffer.AsSpan(pos));

    /// <summary>DINT (signed 32-bit integer).</summary>
    public static int GetDIntAt(byte[] buffer, int pos) => BinaryPrimitives.ReadInt32BigEndian(buffer.AsSpan(pos));

    /// <summary>LINT (signed 64-bit integer).</summary>
    public static long GetLIntAt(byte[] buffer, int pos) => BinaryPrimitives.ReadInt64BigEndian(buffer.AsSpan(pos));

    /// <summary>REAL (32-bit IEEE float).</summary>
    public static float GetRealAt(byte[] buffer, int pos) => BinaryPrimitives.ReadSingleBigEndian(buffer.AsSpan(pos));

    /// <summary>LREAL (64-bit IEEE float).</summary>
    public static double GetLRealAt(byte[] buffer, int pos) => BinaryPrimitives.ReadDoubleBigEndian(buffer.AsSpan(pos));

    /// <summary>Writes a REAL (32-bit IEEE float).</summary>
    public static void SetRealAt(byte[] buffer, int pos, float value) => BinaryPrimitives.WriteSingleBigEndian(buffer.AsSpan(pos), value);
}
