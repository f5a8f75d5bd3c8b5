namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// How a filter node measures a change.
/// </summary>
public enum FilterDifferenceMode : byte
{
    Absolute = 0,
    Percentage = 1,
}
