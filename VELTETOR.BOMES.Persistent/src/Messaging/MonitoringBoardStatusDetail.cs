/*
 * Groups a board's name, Guid, version number and status value into one object; BoardName stays
 * null until assigned.
 */
namespace VELTETOR.BOMES.Persistent.Messaging;

public class MonitoringBoardStatusDetail
{
    public string BoardName { get; set; } = default!;
    
    public Guid BoardGuid { get; set; }
    
    public int Version { get; set; }

    public MonitoringBoardStatus MonitoringBoardStatus { get; set; }
}
