namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Value a filter node compares a new value with.
/// </summary>
public enum FilterComparisonMode : byte
{
    LastInput = 0,
    LastOutput = 1,
}
