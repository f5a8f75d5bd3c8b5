/*
 * Base for the generated MQTT publisher script class, whose ExecuteAsync returns no value, and its
 * argument, which carries the publisher, the MQTT connector and diagnostics.
 */
using VELTETOR.BOMES.Persistent.Connectors;

namespace VELTETOR.BOMES.Persistent.FactoryData.Scripting;
public abstract class MqttPublisherScripting
{
   public abstract Task ExecuteAsync(MqttPublisherScriptParameter parameter, CancellationToken cancellationToken = default);
}

public class MqttPublisherScriptParameter(MqttPublisher mqttPublisher, IMqttConnector mqttConnector, IBoardDiagnostics diagnostics)
{
   public MqttPublisher MqttPublisher { get; } = mqttPublisher;
   public IMqttConnector MqttConnector { get; } = mqttConnector;
   public IBoardDiagnostics Diagnostics { get; } = diagnostics;
}
