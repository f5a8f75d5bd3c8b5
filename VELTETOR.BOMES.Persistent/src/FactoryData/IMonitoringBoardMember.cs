/*
 * Exposes a read-only BaseMonitoringBoard reference on the implementing object.
 */
namespace VELTETOR.BOMES.Persistent.FactoryData;

public interface IMonitoringBoardMember
{
    BaseMonitoringBoard MonitoringBoard { get; }
}
