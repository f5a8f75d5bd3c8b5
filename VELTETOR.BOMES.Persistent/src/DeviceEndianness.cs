namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Byte order of a device.
/// </summary>
public enum DeviceEndianness : byte
{
    Big = 0,
    Little = 1,
}
