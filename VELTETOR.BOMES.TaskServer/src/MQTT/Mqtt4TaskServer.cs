/*
 * Hosts an embedded MQTT broker for the task server and dispatches every published message to
 * asynchronous actions keyed by MQTT topic filter. Actions are registered with RegisterAction.
 * StartMqttServiceAsync then reads the broker port from the task server configuration, builds the
 * server, attaches logging handlers and starts it. Each publish passes through the intercepting
 * handler to ProcessMessageAsync, which compares the topic with every registered filter and awaits
 * the matching actions in order. InjectMessageAsync publishes as the task server itself and needs
 * the server created by StartMqttServiceAsync.
 */
using VELTETOR.BOMES.Persistent;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils.Configuration;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;
using MQTTnet;
using MQTTnet.Packets;
using MQTTnet.Server;
using System.Text.Json.Serialization;



namespace VELTETOR.BOMES.TaskServer.MQTT;

/// <summary>
/// TaskServer MQTT service
/// TaskServer uses this service for scanning and reporting of the machines
/// </summary>
public class Mqtt4TaskServer
{
    protected ILogger Logger { get; }

    /// <summary>
    /// Null until StartMqttServiceAsync runs, and replaced on every call of that method; actions
    /// receive it through MqttMessageArgs.
    /// </summary>
    public MqttServer MqttServer { get; private set; }

    public MqttServerFactory MqttFactory { get; private set; }

    public IUnitOfWorkFactory UnitOfWorkFactory { get; }

    /// <summary>
    /// Appends the action to the list for the filter, creating the list on first use. Registering
    /// the same filter again adds a second action rather than replacing the first, and all of them
    /// run in registration order for a matching message.
    /// </summary>
    public void RegisterAction(string filter, Func<MqttMessageArgs, Task> asyncAction)
    {
        if (!this.ActionRepository.TryGetValue(filter, out var actions))
        {
            actions = new(2);
            this.ActionRepository[filter] = actions;
        }

        actions.Add(asyncAction);
    }

    /// <summary>
    /// Keys are MQTT topic filters, which may contain the + and # wildcards, compared by
    /// ProcessMessageAsync against each incoming topic. TaskServerApp fills it before starting the
    /// server, and every publish enumerates it.
    /// </summary>
    protected Dictionary<string, List<Func<MqttMessageArgs, Task>>> ActionRepository { get; }
        = new Dictionary<string, List<Func<MqttMessageArgs, Task>>>();

    /// <summary>
    /// Initializes a new instance of the Mqtt4TaskServer class using the specified unit of work factory.
    /// </summary>
    /// <param name="unitOfWorkFactory">The factory used to create units of work for performing data operations within the MQTT task server. Cannot be
    /// null.</param>
    public Mqtt4TaskServer(IUnitOfWorkFactory unitOfWorkFactory)
    {
        Logger = ElrivioLogger.Get(this);
        this.UnitOfWorkFactory = unitOfWorkFactory;
    }

    /// <summary>
    /// Asynchronously configures and starts the MQTT server, applying settings from the configuration and registering
    /// event handlers for client and message operations.
    /// </summary>
    /// <remarks>This method must be awaited to ensure the MQTT server is fully initialized before accepting
    /// connections. Event handlers are registered for connection validation, subscription, unsubscription, and message
    /// publishing. Each call creates and starts a new MQTT server on the configured port.</remarks>
    /// <returns>A task that represents the asynchronous start of the MQTT server.</returns>
    public async Task StartMqttServiceAsync()
    {
		// The session serves only to read the configuration and is disposed before the server
		// starts.
		using (var uow = this.UnitOfWorkFactory.CreateSession())
		{
			var configuration = await ApplicationSetup.GetTaskServerConfigurationAsync(uow);

			#region Create MqttServer

			var optionsBuilder = new MqttServerOptionsBuilder()
				.WithDefaultEndpoint();

			// Set default value, if not present:
			optionsBuilder = optionsBuilder
				.WithDefaultEndpointPort(configuration.MqttBrokerPort);

			this.MqttFactory = new MqttServerFactory();
			this.MqttServer = this.MqttFactory.CreateMqttServer(optionsBuilder.Build());
			// Handlers are attached before StartAsync, so no connection or publish is seen without
			// them.
			this.MqttServer.ValidatingConnectionAsync += this.MqttService_ValidatingConnectionAsync;
			this.MqttServer.ClientSubscribedTopicAsync += this.MqttService_ClientSubscribedTopicAsync;
			this.MqttServer.ClientUnsubscribedTopicAsync += this.MqttService_ClientUnsubscribedTopicAsync;
			this.MqttServer.InterceptingPublishAsync += this.MqttService_InterceptingPublishAsync;
			#endregion
		}

		RegisterListeners();

		// Start the MqttServer last
		await this.MqttServer.StartAsync();
    }

    private void RegisterListeners()
    {
	}

	#region MqttServer Events

	/// <summary>
	/// Every client publish is logged with its payload decoded as a string, then dispatched. The
	/// returned task is the one from ProcessMessageAsync, so an exception thrown there surfaces in
	/// this event.
	/// </summary>
	private Task MqttService_InterceptingPublishAsync(InterceptingPublishEventArgs arg)
    {
        Logger.LogDebug($"Publish Client {arg.ClientId} Topic: {arg.ApplicationMessage.Topic} Message: {arg.ApplicationMessage.ConvertPayloadToString()}");
        return ProcessMessageAsync(arg.ApplicationMessage);
    }

    private Task MqttService_ClientUnsubscribedTopicAsync(ClientUnsubscribedTopicEventArgs arg)
    {
        Logger.LogDebug("Unsubscribed Client '" + arg.ClientId + "' Topic: " + arg.TopicFilter);
        return Task.CompletedTask;
    }

    private Task MqttService_ClientSubscribedTopicAsync(ClientSubscribedTopicEventArgs arg)
    {
        Logger.LogDebug("Subscribed Client '" + arg.ClientId + "' Topic: " + arg.TopicFilter.Topic);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Only logs the client and leaves the event args unchanged, so the connection outcome stays at
    /// the server's default.
    /// </summary>
    private Task MqttService_ValidatingConnectionAsync(ValidatingConnectionEventArgs arg)
    {
        Logger.LogDebug($"Connection Client '{arg.ClientId} {arg.UserName}' to MqttServer.");
        return Task.CompletedTask;
    }

    #endregion

    /// <summary>
    /// Tests the topic against every registered filter, not just the first match. For a message on
    /// machines/5/state, the actions under both machines/+/state and machines/# run, each filter
    /// with its own MqttMessageArgs. A topic the comparer rejects is logged once for each filter it
    /// is compared with. An invalid stored filter throws and stops dispatch of this message to the
    /// remaining filters.
    /// </summary>
    private async Task ProcessMessageAsync(MqttApplicationMessage message)
    {
        foreach (var topicAction in this.ActionRepository)
        {
            var result = MqttTopicFilterComparer.Compare(message.Topic, topicAction.Key);
            
            switch (result)
            {
                case MqttTopicFilterCompareResult.IsMatch:
                {
                    var args = new MqttMessageArgs(this.UnitOfWorkFactory, this.MqttServer, message);

					foreach (var action in topicAction.Value)
					{
						// Actions are awaited one after another, so a slow action delays the rest,
						// and an exception stops the remaining actions and filters.
						await action(args);
					}

					// Both this continue and the break below lead to the next filter, because
					// break only leaves the switch; a non-matching filter falls through the switch
					// without action.
					continue;
                }

                case MqttTopicFilterCompareResult.TopicInvalid:
                {
                    var warningMessage = $"{nameof(Mqtt4TaskServer)} could not process message, because of invalid " +
                        $"topic: [{message.Topic}]. Unprocessed message " +
                        $"body: [{message.ConvertPayloadToString()}]";
                    
                    Logger.LogWarning(warningMessage);

                    break;
                }

                case MqttTopicFilterCompareResult.FilterInvalid:
                {
                    throw new InvalidOperationException(
                        $"{nameof(Mqtt4TaskServer)} was unable to process message filter: [{topicAction.Key}]");
                        
                }
            }
        }
    }

    /// <summary>
    /// Asynchronously injects an MQTT application message to the broker using task server identifier.
    /// </summary>
    /// <remarks>The injected message is treated as if it was sent by the task server itself. This method is
    /// suitable for sending control or status messages to MQTT subscribers without involving an external
    /// client.</remarks>
    /// <param name="message">The MQTT application message to be injected. Must contain valid topic and payload information.</param>
    /// <returns>A task that represents the asynchronous inject operation.</returns>
    public async Task InjectMessageAsync(MqttApplicationMessage message)
    {
        // The wrapper takes the message unchanged; only the sender identity comes from the
        // application configuration.
        var injectedMessage = new InjectedMqttApplicationMessage(message)
        {
            SenderClientId = AppConfigManager.GetApplicationName() 
        };

        // MqttServer is assigned only in StartMqttServiceAsync, so calling this before that method
        // has run dereferences null.
        await this.MqttServer.InjectApplicationMessage(injectedMessage);
    }
}
