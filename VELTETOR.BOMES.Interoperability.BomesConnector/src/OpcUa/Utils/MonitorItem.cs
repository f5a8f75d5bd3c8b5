/*
 * Immutable record that pairs a node id with its subscription id and monitor id. ToString renders
 * it as 'node, subscrId=…, monitorId=…'.
 */
namespace VELTETOR.BOMES.Interoperability.BomesConnector.OpcUa.Utils
{
    public class MonitorItem
    {
        public uint SubscrId { get; }

        public string NodeId { get; }

        public uint MonitorId { get; }

        public MonitorItem(uint subscrId, string nodeId, uint monitorId)
        {
            SubscrId = subscrId;
            NodeId = nodeId;
            MonitorId = monitorId;
        }

        public override string ToString()
        {
            return $"{NodeId}, subscrId={SubscrId}, monitorId={MonitorId}";
        }
    }
}
