// Stand-in for MQTTnet's quality of service enum on .NET Framework (no MQTTnet is served for net48).
// Written from this project's net48 callers only (036 Mqtt4Xaf subscriptions): the levels this client
// speaks, with their wire values.
namespace MQTTnet.Protocol;

public enum MqttQualityOfServiceLevel
{
    AtMostOnce = 0,
    AtLeastOnce = 1,
}
