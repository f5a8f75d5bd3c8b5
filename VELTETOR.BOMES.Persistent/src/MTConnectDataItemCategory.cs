namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Category of an MTConnect data item.
/// </summary>
public enum MTConnectDataItemCategory : byte
{
    Sample = 0,
    Event = 1,
    Condition = 2,
    Observation = 3,
}
