/*
 * Adds a blocking Enqueue extension to managed MQTT clients: it can ping the broker first,
 * wrapping any ping failure in ElrivioMqttPingFailedException, and then waits until the message
 * has been queued.
 */
namespace VELTETOR.BOMES;

using System;
using VELTETOR.BOMES.Exceptions;
using VELTETOR.Utils;
using MQTTnet;
using MQTTnet.Extensions.ManagedClient;

public static class MQTTExtensionXafWin
{
    public static void Enqueue(
        this IManagedMqttClient client,
        MqttApplicationMessage applicationMessage,
        bool checkConnectionByPing = true)
    {
        if (checkConnectionByPing)
        {
            try
            {
                TaskUtils.ToSynchronousTask(() => client.PingAsync()).Wait();
            }
            catch (Exception ex)
            {
                throw new ElrivioMqttPingFailedException("MQTT client is unavailable!", ex);
            }
        }

        TaskUtils.ToSynchronousTask(() => client.EnqueueAsync(applicationMessage)).Wait();
    }
}
