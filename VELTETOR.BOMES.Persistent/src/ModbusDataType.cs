namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Type of the value a Modbus reader reads.
/// </summary>
public enum ModbusDataType : byte
{
    Byte = 0,
    Int16 = 1,
    UInt16 = 2,
    Int32 = 3,
    UInt32 = 4,
    Int64 = 5,
    UInt64 = 6,
    Float = 7,
}
