namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Lower or upper boundary of an aggregation interval.
/// </summary>
public enum BoundaryType : byte
{
    Down = 0,
    Up = 1,
}
