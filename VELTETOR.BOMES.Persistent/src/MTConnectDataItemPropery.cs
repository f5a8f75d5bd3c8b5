namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Property an MTConnect data item is found by.
/// </summary>
public enum MTConnectDataItemPropery : byte
{
    DataItemId = 0,
    Name = 1,
}
