namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Level of a diagnostic event; ordered, so a higher level can replace a lower one.
/// </summary>
public enum BoardEventLevel : byte
{
    Info = 0,
    Warn = 1,
    Error = 2,
}
