// Stand-in for MQTTnet's protocol version enum on .NET Framework (no MQTTnet is served for net48).
// Written from this project's net48 callers only (036 Mqtt4Xaf asks for 5.0): the values are the
// protocol levels sent in CONNECT.
namespace MQTTnet.Formatter;

public enum MqttProtocolVersion
{
    V311 = 4,
    V500 = 5,
}
