/*
 * Redeclares MonitoringBoard with a setter through new, which hides the inherited read-only
 * property.
 */
namespace VELTETOR.BOMES.Persistent.FactoryData;

public interface IMonitoringBoardDirectMember : IMonitoringBoardMember
{
    new BaseMonitoringBoard MonitoringBoard { get; set; }
}
