// Stand-in for MQTTnet's topic filter packet part on .NET Framework (no MQTTnet is served for net48).
// Written from this project's net48 callers only (036 MonitoringDiagramControl.RegisterMessaging):
// a topic filter to subscribe to.
namespace MQTTnet.Packets;

public sealed class MqttTopicFilter
{
    public string Topic { get; set; } = string.Empty;
}
