/*
 * Adds a blocking Enqueue to IManagedMqttClient. By default it pings the client first and turns
 * any ping failure into ElrivioMqttPingFailedException, then queues the message; both async calls
 * are waited on synchronously.
 */
#region Using directives

using MQTTnet;
using MQTTnet.Extensions.ManagedClient;

using System;

using VELTETOR.BOMES.Exceptions;
using VELTETOR.BOMES.Interoperability.BomesConnector.MQTT;
using VELTETOR.Utils;

#endregion

namespace VELTETOR.BOMES // DO NOT CHANGE!!!
{
public static class MQTTConnectorExtension
{
    public static void Enqueue(this IManagedMqttClient client, MqttApplicationMessage applicationMessage, bool checkConnectionByPing = true)
    {
        if (checkConnectionByPing)
        {
            try
            {
                TaskUtils.ToSynchronousTask(() => client.PingAsync()).Wait();
            }
            catch (Exception e)
            {
                // Ping failures surface as ElrivioMqttPingFailedException, separate from enqueue
                // failures.
                throw new ElrivioMqttPingFailedException("MQTT client is unavailable!", e);
            }
        }

        // Enqueue failures are not wrapped, and with checkConnectionByPing false the message is
        // queued without any availability check.
        TaskUtils.ToSynchronousTask(() => client.EnqueueAsync(applicationMessage)).Wait();
    }
}
}
