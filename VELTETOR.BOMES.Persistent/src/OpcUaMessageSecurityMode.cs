namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// OPC UA message security mode.
/// </summary>
public enum OpcUaMessageSecurityMode : byte
{
    None = 0,
    Sign = 1,
    SignAndEncrypt = 2,
    Invalid = 3,
}
