/*
 * Event handlers for an MQTTnet server that only write to the console: connection attempts,
 * connections, topic subscriptions and unsubscriptions, and published messages with their payload
 * as text. Each returns a completed task and changes nothing in its event arguments, so the
 * server's own decisions stand.
 */
using MQTTnet;
using MQTTnet.Server;

namespace VELTETOR.BOMES.Tools.AdminConsole.Commands.Simulators;

public class MqttController
{
    public Task OnClientConnected(ClientConnectedEventArgs eventArgs)
    {
        Console.WriteLine($"Client '{eventArgs.ClientId}' '{eventArgs.UserName}' connected.");
        return Task.CompletedTask;
    }

    /// <summary>
    /// Logs "Accepting!" but leaves the validation result untouched.
    /// </summary>
    public Task ValidateConnection(ValidatingConnectionEventArgs eventArgs)
    {
        Console.WriteLine($"Client '{eventArgs.ClientId}'  '{eventArgs.UserName}' wants to connect. Accepting!");
        return Task.CompletedTask;
    }

    public Task ClientSubscribedTopicAsync(ClientSubscribedTopicEventArgs arg)
    {
        Console.WriteLine($"Client Subscribed '{arg.ClientId}' Topic: '{arg.TopicFilter.Topic}'.");
        return Task.CompletedTask;
    }

    public Task ClientUnsubscribedTopicAsync(ClientUnsubscribedTopicEventArgs arg)
    {
        // Logs TopicFilter as it stands, whereas the subscribe handler reads TopicFilter.Topic.
        Console.WriteLine($"Client UnSubscribed '{arg.ClientId}' Topic: '{arg.TopicFilter}'.");
        return Task.CompletedTask;
    }

    public Task InterceptingPublishAsync(InterceptingPublishEventArgs arg)
    {
        Console.WriteLine(
            $"Publish Client {arg.ClientId} Topic: {arg.ApplicationMessage.Topic} Message: {arg.ApplicationMessage.ConvertPayloadToString()}");
        return Task.CompletedTask;
    }
}
