namespace VELTETOR.BOMES.Persistent.FactoryData;
/// <summary>
/// Marks a data source that describes one device.
/// </summary>
public interface IDeviceDetail
{
}
