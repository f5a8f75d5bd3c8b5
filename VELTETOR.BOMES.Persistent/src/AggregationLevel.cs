namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Time bucket used to aggregate signal values. Undefined (also None) means no aggregation.
/// </summary>
public enum AggregationLevel : byte
{
    Undefined = 0,
    None = Undefined,
    SingleValue = 1,
    Second = 2,
    Minute = 3,
    Hour = 4,
    Day = 5,
    Week = 6,
    Month = 7,
    Quarter = 8,
    Year = 9,
}
