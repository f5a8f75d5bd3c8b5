namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Direction of change a filter node lets through.
/// </summary>
public enum FilterChangeMode : byte
{
    Any = 0,
    IncreaseOnly = 1,
    DecreaseOnly = 2,
}
