// Stand-in for MQTTnet.Extensions.ManagedClient on .NET Framework (no MQTTnet is served for net48).
// Written from this project's net48 callers only (036 Mqtt4Xaf, IMqttApplication, MQTTExtensionXafWin,
// the lifecycle controllers, GeneralWinWindowController, MonitoringDiagramControl): a background loop
// over this assembly's MQTT client that connects and reconnects after a delay, keeps the subscriptions
// (made again after every reconnect, also those made before the start) and publishes the queued
// messages in order while connected. The Enqueue extension that blocks on ping and enqueue is the
// project's own (036 MQTTExtensionXafWin), not part of this stand-in.
using System.Collections.Concurrent;
using MQTTnet.Client;
using MQTTnet.Packets;
using MQTTnet.Protocol;

namespace MQTTnet.Extensions.ManagedClient;

/// <summary>An MQTT client that stays connected on its own and queues what it publishes.</summary>
public interface IManagedMqttClient : IDisposable
{
    /// <summary>True while the underlying client is connected to the broker.</summary>
    bool IsConnected { get; }

    /// <summary>Raised for every application message received on a subscribed topic.</summary>
    event Func<MqttApplicationMessageReceivedEventArgs, Task> ApplicationMessageReceivedAsync;

    /// <summary>Starts the connection loop; returns without waiting for the first connection.</summary>
    Task StartAsync(ManagedMqttClientOptions options);

    /// <summary>Stops the loop; with <paramref name="cleanDisconnect"/> the broker is sent DISCONNECT first.</summary>
    Task StopAsync(bool cleanDisconnect = true);

    /// <summary>Keeps a subscription; it is sent once connected and again after each reconnect.</summary>
    Task SubscribeAsync(string topic, MqttQualityOfServiceLevel qualityOfServiceLevel = MqttQualityOfServiceLevel.AtMostOnce);

    /// <summary>Keeps subscriptions to the given filters at QoS 0.</summary>
    Task SubscribeAsync(IEnumerable<MqttTopicFilter> topicFilters);

    /// <summary>Drops a kept subscription and unsubscribes it at the broker.</summary>
    Task UnsubscribeAsync(string topic);

    /// <summary>Queues a message; it is published once the client is connected.</summary>
    Task EnqueueAsync(MqttApplicationMessage applicationMessage);

    /// <summary>Sends PINGREQ and waits for the answer; throws when the client is not connected.</summary>
    Task PingAsync(CancellationToken cancellationToken = default);
}

public static class MqttFactoryExtensions
{
    public static IManagedMqttClient CreateManagedMqttClient(this MqttFactory factory)
    {
        ArgumentNullException.ThrowIfNull(factory);
        return new ManagedMqttClient();
    }
}

public sealed class ManagedMqttClientOptions
{
    internal MqttClientOptions ClientOptions { get; set; } = new();

    internal TimeSpan AutoReconnectDelay { get; set; } = TimeSpan.FromSeconds(5);
}

public sealed class ManagedMqttClientOptionsBuilder
{
    private readonly ManagedMqttClientOptions _options = new();

    public ManagedMqttClientOptionsBuilder WithClientOptions(MqttClientOptions clientOptions)
    {
        _options.ClientOptions = clientOptions ?? throw new ArgumentNullException(nameof(clientOptions));
        return this;
    }

    public ManagedMqttClientOptions Build() => _options;
}

internal sealed class ManagedMqttClient : IManagedMqttClient
{
    private readonly ConcurrentQueue<MqttApplicationMessage> _queue = new();
    private readonly object _sync = new();
    private readonly Dictionary<string, MqttQualityOfServiceLevel> _subscriptions = new();
    private readonly HashSet<string> _toSubscribe = new();
    private readonly HashSet<string> _toUnsubscribe = new();
    private readonly SemaphoreSlim _wake = new(0);
    private ManagedMqttClientOptions? _options;
    private MqttClient? _client;
    private CancellationTokenSource? _stop;
    private Task _loop = Task.CompletedTask;

    public bool IsConnected => _client?.IsConnected == true;

    public event Func<MqttApplicationMessageReceivedEventArgs, Task>? ApplicationMessageReceivedAsync;

    public Task StartAsync(ManagedMqttClientOptions options)
    {
        ArgumentNullException.ThrowIfNull(options);
        if (_stop != null)
        {
            throw new InvalidOperationException("The managed MQTT client is already started.");
        }
        _options = options;
        var stop = _stop = new CancellationTokenSource();
        _loop = Task.Run(() => RunAsync(stop.Token));
        return Task.CompletedTask;
    }

    public async Task StopAsync(bool cleanDisconnect = true)
    {
        var stop = Interlocked.Exchange(ref _stop, null);
        if (stop == null)
        {
            return;
        }
        stop.Cancel();
        await _loop.ConfigureAwait(false);
        var client = Interlocked.Exchange(ref _client, null);
        if (client != null)
        {
            if (cleanDisconnect)
            {
                await client.DisconnectAsync().ConfigureAwait(false);
            }
            client.Dispose();
        }
    }

    public Task SubscribeAsync(string topic, MqttQualityOfServiceLevel qualityOfServiceLevel = MqttQualityOfServiceLevel.AtMostOnce)
    {
        MqttTopicValidation.ThrowIfInvalidFilter(topic);
        lock (_sync)
        {
            _subscriptions[topic] = qualityOfServiceLevel;
            _toSubscribe.Add(topic);
            _toUnsubscribe.Remove(topic);
        }
        _wake.Release();
        return Task.CompletedTask;
    }

    public async Task SubscribeAsync(IEnumerable<MqttTopicFilter> topicFilters)
    {
        foreach (var topicFilter in topicFilters)
        {
            await SubscribeAsync(topicFilter.Topic).ConfigureAwait(false);
        }
    }

    public Task UnsubscribeAsync(string topic)
    {
        ArgumentNullException.ThrowIfNull(topic);
        lock (_sync)
        {
            _subscriptions.Remove(topic);
            _toSubscribe.Remove(topic);
            _toUnsubscribe.Add(topic);
        }
        _wake.Release();
        return Task.CompletedTask;
    }

    public Task EnqueueAsync(MqttApplicationMessage applicationMessage)
    {
        ArgumentNullException.ThrowIfNull(applicationMessage);
        _queue.Enqueue(applicationMessage);
        _wake.Release();
        return Task.CompletedTask;
    }

    public Task PingAsync(CancellationToken cancellationToken = default)
    {
        var client = _client;
        if (client == null || !client.IsConnected)
        {
            throw new InvalidOperationException("The MQTT client is not connected.");
        }
        return client.PingAsync(cancellationToken);
    }

    public void Dispose()
    {
        Interlocked.Exchange(ref _stop, null)?.Cancel();
        Interlocked.Exchange(ref _client, null)?.Dispose();
    }

    private async Task RunAsync(CancellationToken stop)
    {
        while (!stop.IsCancellationRequested)
        {
            try
            {
                var client = _client;
                if (client == null || !client.IsConnected)
                {
                    client?.Dispose();
                    client = new MqttClient { Closed = () => _wake.Release() };
                    client.ApplicationMessageReceivedAsync += e => MqttClient.InvokeHandlersAsync(ApplicationMessageReceivedAsync, e);
                    _client = client;
                    await client.ConnectAsync(_options!.ClientOptions, stop).ConfigureAwait(false);
                    lock (_sync)
                    {
                        // A new connection starts without subscriptions: all kept ones are made again.
                        _toSubscribe.UnionWith(_subscriptions.Keys);
                        _toUnsubscribe.Clear();
                    }
                }

                List<string> unsubscribe;
                List<(string, MqttQualityOfServiceLevel)> subscribe;
                lock (_sync)
                {
                    unsubscribe = _toUnsubscribe.ToList();
                    subscribe = _toSubscribe.Select(topic => (topic, _subscriptions[topic])).ToList();
                    _toUnsubscribe.Clear();
                    _toSubscribe.Clear();
                }
                if (unsubscribe.Count > 0)
                {
                    await client.UnsubscribeAsync(unsubscribe, stop).ConfigureAwait(false);
                }
                if (subscribe.Count > 0)
                {
                    await client.SubscribeAsync(subscribe, stop).ConfigureAwait(false);
                }

                // A message leaves the queue only once it is sent, so a lost connection keeps it for the next one.
                while (_queue.TryPeek(out var message))
                {
                    await client.PublishAsync(message, stop).ConfigureAwait(false);
                    _queue.TryDequeue(out _);
                }

                await _wake.WaitAsync(stop).ConfigureAwait(false);
            }
            catch (OperationCanceledException) when (stop.IsCancellationRequested)
            {
                break;
            }
            catch
            {
                lock (_sync)
                {
                    // Whatever was not made yet is made again with all kept subscriptions after reconnecting.
                    _toSubscribe.UnionWith(_subscriptions.Keys);
                }
                Interlocked.Exchange(ref _client, null)?.Dispose();
                try
                {
                    await Task.Delay(_options!.AutoReconnectDelay, stop).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
            }
        }
    }
}
