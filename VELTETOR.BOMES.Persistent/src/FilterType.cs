namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Condition of a filter node on the change of a value.
/// </summary>
public enum FilterType : byte
{
    Any = 0,
    ChangeIsGreaterThan = 1,
    ChangeIsGreaterOrEqualTo = 2,
    ChangeIsLowerThan = 3,
    ChangeIsLowerOrEqualTo = 4,
}
