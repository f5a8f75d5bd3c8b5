using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VELTETOR.BOMES.Exceptions;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.Utils;
using VELTETOR.Utils.Logging;
using MQTTnet;
using FactoryData = VELTETOR.BOMES.Persistent.FactoryData;
using MQTTnet.Extensions.ManagedClient;
using MQTTnet.Protocol;
using Microsoft.Extensions.Logging;

namespace VELTETOR.BOMES.Interoperability.BomesConnector.MQTT
{
    /// <summary>
    /// Connector for MQTT.
    /// </summary>
    public class MQTTConnector : IMqttConnector
    {
        #region Parameters

        /// <summary>
        /// Logger class holding all appender information.
        /// </summary>
        private ILogger Logger { get; }

        /// <summary>
        /// Gets or sets the URL of the WebSocket endpoint used for MQTT communication.
        /// </summary>
        public Uri UrlWebSocket { get; private set; }

        /// <summary>
        /// Gets or sets credentials.
        /// </summary>
        public IMqttClientCredentialsProvider Credentials { get; set; }

        /// <summary>
        /// The wrapper.
        /// Null if not connected.
        /// </summary>
        public IManagedMqttClient MQTTClient { get; private set; }

        /// <summary>
        /// Gets the timestamp when the client was started.
        /// </summary>
        public DateTime StartClient { get; private set; }

        /// <summary>
        /// Allows one holder at a time, so connecting, subscribing and publishing never interleave.
        /// It is not reentrant, so code holding it must not call another public method of this
        /// class.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1);

        /// <inheritdoc />
        public MQTTBrokerParameters Parameters { get; private set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Gets the hashset holding all subscribed topics.
        /// </summary>
        public HashSet<MqttTopicSubscription> SubscribedTopics { get; private set; } = new HashSet<MqttTopicSubscription>();

        /// <summary>
        /// Initializes a new instance of the <see cref="MQTTConnector"/> class.
        /// </summary>
        /// <param name="parameters"> The device configuration information. </param>
        public MQTTConnector(MQTTBrokerParameters parameters)
        {
            Logger = ElrivioLogger.Get(this);
            Reinit(parameters);
        }

        public void Reinit(MQTTBrokerParameters parameters)
        {
            Parameters = parameters;
            // A blank or whitespace username disables credentials even if a password is set. New
            // credentials only apply to a client created by a later ConnectAsync.
            if (string.IsNullOrWhiteSpace(parameters.Username))
            {
                Credentials = null;
            }
            else
            {
                Credentials = new MqttClientCredentialsProvider(parameters.Username, parameters.Password);
            }
        }

        /// <summary>
        /// Pings the MQTT server.
        /// </summary>
        /// <returns>True if successful.</returns>
        public async Task<bool> PingAsync()
        {
            var releaseClient = false;
            try
            {
                await _semaphore.WaitAsync();
                // Read before ConnectAsync so the ping only stops a client it created itself; a
                // client already used for subscriptions stays connected.
                releaseClient = MQTTClient == null;
                await ConnectAsync();

                // Polls at most 20 times 30 ms, so a ping waits about 600 ms for the connection
                // before answering false.
                for (var count = 0; !MQTTClient.IsConnected && count < 20; count++)
                {
                    await Task.Delay(30);
                }

                return MQTTClient.IsConnected;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (releaseClient)
                {
                    await DisconnectAsync();
                }
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Connects to the MQTT broker.
        /// </summary>
        private async Task ConnectAsync()
        {
            // Callers hold _semaphore, so at most one client is created per connector. Later calls
            // reuse it until DisconnectAsync sets it to null.
            if (MQTTClient != null)
            {
                return;
            }

            var factory = new MqttClientFactory();
            var client = factory.CreateManagedMqttClient();
            // The handler is attached before StartAsync so that messages arriving right after the
            // connection are not lost.
            client.ApplicationMessageReceivedAsync += MQTTClient_ApplicationMessageReceivedAsync;
            StartClient = DateTimeProvider.UtcNow;
            var options = GetOptionsClient();
            ElrivioArgumentException.ThrowIfNull(options, nameof(options));

            try
            {
                await client.StartAsync(options);
            }
            catch (Exception ex)
            {
                throw new DeviceCommunicationException($"Unable to connect MQTT device ({Parameters.Host}:{Parameters.Port}).", ex);
            }

            MQTTClient = client;
        }

        /// <summary>
        /// Gets MQTT optins for client.
        /// </summary>
        /// <returns>Client options.</returns>
        private ManagedMqttClientOptions GetOptionsClient()
        {
            var rnd = new Random();
            // A random client id keeps two connectors from sharing one id. Under MQTT rules, the
            // broker drops the older session when a second client connects with the same id.
            var clientRnd = rnd.Next();

            MqttClientOptions clientOptions = null;
            switch (Parameters.ConnectionType)
            {
                case MqttConnectionType.Unencrypted:
                    {
                        clientOptions = new MqttClientOptionsBuilder()
                                        .WithTcpServer(Parameters.Host, Parameters.Port)
                                        .WithClientId($"ESClient({clientRnd})")
                                        .Build();
                    }
                    break;
                case MqttConnectionType.Websockets:
                    {
                        if (UrlWebSocket is not null)
                        {
                            // "ws://host:port"
                            clientOptions = new MqttClientOptionsBuilder()
                                            .WithWebSocketServer(o => o.WithUri(UrlWebSocket.ToString()))
                                            .WithClientId($"ESClient({clientRnd})")
                                            .Build();
                        }
                        else
                        {
                            clientOptions = new MqttClientOptionsBuilder()
                                            .WithWebSocketServer(o => o.WithUri($"ws://{Parameters.Host}:{Parameters.Port}"))
                                            .WithClientId($"ESClient({clientRnd})")
                                            .Build();
                        }
                    }
                    break;
            }

            // Null when Reinit saw a blank username, so the connection is then anonymous.
            clientOptions.Credentials = Credentials;

            var runnerOptions = new ManagedMqttClientOptionsBuilder()
                                .WithAutoReconnectDelay(TimeSpan.FromSeconds(5))
                                .WithClientOptions(clientOptions)
                                .Build();

            return runnerOptions;
        }

        private async Task MQTTClient_ApplicationMessageReceivedAsync(MqttApplicationMessageReceivedEventArgs e)
        {
            if (this.Logger.IsEnabled(LogLevel.Debug))
            {
                var msg = new System.Text.StringBuilder();
                msg.AppendLine("### RECEIVED MQTT MESSAGE ###");
                msg.AppendLine($"+ ClientId = {e.ClientId} ContextKeyDevice = {this.Parameters.DeviceId}");
                msg.AppendLine($"+ Topic = {e.ApplicationMessage.Topic}");
                msg.AppendLine($"+ Payload = {e.ApplicationMessage.ConvertPayloadToString()}");
                this.Logger.LogDebug(msg.ToString());
            }

            var topic = e.ApplicationMessage.Topic;
            // Taken as an array once, so boards that start or stop during dispatch do not change
            // this loop.
            var runners = FactoryData.MonitoringBoardRunner.Instance.GetRunningMonitoringBoards().ToArray();
            foreach (var runner in runners)
            {
                var listeners = runner.ProcessingNodes.OfType<MqttListener>()
                    .Where(i => MqttTopicFilterComparer.Compare(topic, i.Topic) == MqttTopicFilterCompareResult.IsMatch)
                    .ToArray();

                foreach (var mqttListener in listeners)
                {
                    var payload = e.ApplicationMessage.ConvertPayloadToString();
                    // Listeners are awaited one after another, so a slow listener delays the
                    // others and later boards.
                    await mqttListener.ExecuteAsync(topic, payload);
                }
            }
        }

        /// <summary>
        ///     Disconnects from the MQTT broker.
        /// </summary>
        private async Task DisconnectAsync()
        {
            if (MQTTClient != null)
            {
                await MQTTClient.StopAsync(true);
                MQTTClient = null;
            }
        }

        /// <summary>
        /// Subscribes to a specific topic.
        /// </summary>
        /// <param name="topic">The topci to subscribe. Is possible for add "#" to sibscribe all topics of this node.</param>
        /// <param name="listenerId">The listener identifier.</param>
        /// <returns> The task result contains True if subscription is successfull, otherwise false. </returns>
        public async Task<bool> SubscribeAsync(string topic, int listenerId)
        {
            try
            {
                await _semaphore.WaitAsync();
                await ConnectAsync();
                var subscription = new MqttTopicSubscription(topic, listenerId);

                // QoS 0: the broker delivers each message at most once, without acknowledgement.
                await MQTTClient.SubscribeAsync(subscription.Topic, MqttQualityOfServiceLevel.AtMostOnce);
                // False when this topic and listener pair was already recorded. The broker
                // subscribe is still sent in that case.
                return SubscribedTopics.Add(subscription);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Unsubscribes from a specific topic.
        /// </summary>
        /// <param name="topic">The topic to unsubscribe.</param>
        /// <param name="listenerId">The listener identifier.</param>
        /// <returns>The task.</returns>
        public async Task UnsubscribeAsync(string topic, int listenerId)
        {
            try
            {
                await _semaphore.WaitAsync();
                await ConnectAsync();
                // Each subscription should be unsubscribed only once.
                var subscription = new MqttTopicSubscription(topic, listenerId);
                // The broker subscription is shared by every listener on the same topic, so only
                // the local record is removed first.
                SubscribedTopics.Remove(subscription);
                // The broker is unsubscribed only after the last listener using this topic is
                // gone. For example, with listeners 1 and 2 on "a/#", removing 1 keeps the
                // subscription.
                if (SubscribedTopics.All(i => i.Topic != subscription.Topic))
                {
                    await MQTTClient.UnsubscribeAsync(subscription.Topic).ConfigureAwait(false);
                }
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Unsubscribes from a specific topic.
        /// </summary>
        /// <param name="listenerId">The listener identifier.</param>
        /// <returns>The task.</returns>
        public async Task UnsubscribeAsync(int listenerId)
        {
            try
            {
                await _semaphore.WaitAsync();
                await ConnectAsync();
                // Each subscription should be unsubscribed only once.
                foreach (var subscription in SubscribedTopics.Where(x => x.MqttListenerProviderId == listenerId).ToList())
                {
                    SubscribedTopics.Remove(subscription);
                    if (SubscribedTopics.All(i => i.Topic != subscription.Topic))
                    {
                        await MQTTClient.UnsubscribeAsync(subscription.Topic).ConfigureAwait(false);
                    }
                }
            }
            finally
            {
                _semaphore.Release();
            }

        }

        /// <summary>
        /// Publish a message with specific topic.
        /// </summary>
        /// <param name="topic">The topic.</param>
        /// <param name="message">Message to be send.</param>
        /// <returns>The task.</returns>
        public async Task PublishAsync(string topic, string message)
        {
            try
            {
                await _semaphore.WaitAsync();
                await ConnectAsync();
                // QoS 2 and the retain flag make the broker deliver this message exactly once and
                // hand the last value to clients that subscribe later.
                var applicationMessage = new MqttApplicationMessageBuilder()
                    .WithTopic(topic)
                    .WithPayload(message)
                    .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.ExactlyOnce)
                    .WithRetainFlag(true)
                    .Build();

                await MQTTClient.EnqueueAsync(applicationMessage);

                // Wait fot the message to be send.
                while (MQTTClient.PendingApplicationMessagesCount > 0 && MQTTClient.IsConnected)
                {
                    // Returns once the managed client's queue is empty or the client is not
                    // connected, checking every 15 ms while holding _semaphore.
                    await Task.Delay(15);
                }
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Processes signals received from a specified topic and message.
        /// </summary>
        /// <remarks>This method validates that both the topic and message parameters are not null.
        /// Signal processing is not supported by this connector.</remarks>
        /// <param name="topic">The topic from which the signals are received. This parameter cannot be null.</param>
        /// <param name="message">The message containing signals to be processed. This parameter cannot be null.</param>
        /// <exception cref="ArgumentNullException">Thrown if either <paramref name="topic"/> or <paramref name="message"/> is null.</exception>
        /// <exception cref="NotImplementedException">Always thrown after validation.</exception>
        public void TryProcessSignals(string topic, string message)
        {
            ElrivioArgumentException.ThrowIfNull(topic, nameof(topic));
            ElrivioArgumentException.ThrowIfNull(message, nameof(message));
            throw new NotImplementedException("TODO");
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Finalizes an instance of the <see cref="MQTTConnector"/> class.
        /// </summary>
        ~MQTTConnector()
        {
            Dispose(false);
        }

        /// <summary>
        ///     Releases unmanaged resources used by the object and,
        ///     optionally, releases the managed resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///     Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="isDisposingManagedResourcesEnabled">
        ///     <c>true</c> to release both managed and unmanaged resources;
        ///     <c>false</c> to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool isDisposingManagedResourcesEnabled)
        {
            // Stops the client and clears MQTTClient before the semaphore is disposed.
            TaskUtils.ToSynchronousTask(() => DisconnectAsync()).Wait();
            _semaphore.Dispose();
        }
        #endregion
    }
}
