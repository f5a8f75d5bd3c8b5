/*
 * Bundles the unit-of-work factory, the running MQTT server and the received message for each
 * action registered under a matching topic filter; all actions of one filter share one instance.
 */
using VELTETOR.Enterprise.Xpo;
using MQTTnet;
using MQTTnet.Server;

namespace VELTETOR.BOMES.TaskServer.MQTT;

public class MqttMessageArgs
{
    public MqttServer Server { get; }

    public MqttApplicationMessage Message { get; }

    public IUnitOfWorkFactory UnitOfWorkFactory { get; }

    public MqttMessageArgs(IUnitOfWorkFactory unitOfWorkFactory, MqttServer server, MqttApplicationMessage message)
    {
        this.UnitOfWorkFactory = unitOfWorkFactory;
        this.Server = server;
        this.Message = message;
    }
}
