/*
 * Declares what an application exposes for MQTT: a managed client and its factory.
 */
using DevExpress.ExpressApp;
using Microsoft.Extensions.Logging;
using MQTTnet;
using MQTTnet.Extensions.ManagedClient;

namespace XAF.Module.ELRIVIO
{
    public interface IMqttApplication
    {
        IManagedMqttClient MqttClient { get; }
        MqttFactory MqttFactory { get; }
    }
}
