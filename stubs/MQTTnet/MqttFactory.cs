// Stand-in for MQTTnet's factory on .NET Framework (no MQTTnet is served for net48). Written from this
// project's net48 callers only (036 Mqtt4Xaf, IMqttApplication; 008 BaseBoardCommand where it builds
// for net48): creates the MQTT client; the managed client comes from
// MQTTnet.Extensions.ManagedClient.MqttFactoryExtensions.
using MQTTnet.Client;

namespace MQTTnet;

public sealed class MqttFactory
{
    public IMqttClient CreateMqttClient() => new MqttClient();
}
