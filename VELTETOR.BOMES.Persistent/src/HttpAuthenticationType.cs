namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Authentication of an HTTP reader.
/// </summary>
public enum HttpAuthenticationType : byte
{
    Basic = 0,
    Bearer = 1,
}
