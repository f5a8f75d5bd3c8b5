
/*
 * Base for the generated MQTT listener script class, and the argument it receives: the listener,
 * the message topic and body, and diagnostics. The generated methods copy these into locals of the
 * same names.
 */
namespace VELTETOR.BOMES.Persistent.FactoryData.Scripting;
public abstract class MqttListenerScripting
{
   public abstract Task<object?> ExecuteAsync(MqttListenerScriptParameter parameter, CancellationToken cancellationToken = default);
}

public class MqttListenerScriptParameter
{
   public MqttListenerScriptParameter(MqttListener mqttListener, string topic, string messageBody, IBoardDiagnostics diagnostics)
   {
      Topic = topic;
      MessageBody = messageBody;
      Diagnostics = diagnostics;
      MqttListener = mqttListener;
   }

   public string Topic { get; }
   public string MessageBody { get; }
   public IBoardDiagnostics Diagnostics { get; }
   public MqttListener MqttListener { get; }
}
