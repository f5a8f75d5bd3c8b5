/*
 * Runs one managed MQTT client for the Windows application and passes incoming messages to
 * registered handlers. Callers add handlers with RegisterAction under an MQTT topic filter, then
 * call StartMqttClientAsync. That method creates the client, subscribes the fixed response topics
 * and connects using broker settings read from the task-server configuration. Each received
 * message goes through every registered filter, and the matching handlers are awaited in turn.
 * StopMqttClientAsync unsubscribes, stops and disposes the client, so a later start builds a new
 * one.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Utils;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.Enterprise.Xaf;
using VELTETOR.Enterprise.Xaf.Win;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;
using VELTETOR.Utils.Logging;
using MQTTnet;
using MQTTnet.Client;
using MQTTnet.Extensions.ManagedClient;
using MQTTnet.Formatter;
using MQTTnet.Protocol;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace XAF.Module.Win.Messaging
{
	public class Mqtt4Xaf
	{
		/// <summary>
		/// These are the standard MQTT ports for plain TCP and for TLS.
		/// </summary>
		public const int DEFAULT_UNENCRYPTED_PORT = 1883;
		public const int DEFAULT_ENCRYPTED_PORT = 8883;

		public BaseWinApplication Application { get; }
		public IUnitOfWorkFactory UnitOfWorkFactory => Application.UnitOfWorkFactory;
		public ILogger Logger { get; }
		public IManagedMqttClient MqttClient { get; private set; }
		public MqttFactory MqttFactory { get; private set; }
		public IMqttClientCredentialsProvider Credentials { get; set; }
		public string IpAddress { get; set; }
		public int Port { get; set; }

		private string[] Subscriptions { get; } = new[]
		{
			$"BOMES/MonitoringService/+/+/+/Response",
			$"BOMES/MonitoringService/+/+/Response",
		};

		#region Actions
		/// <summary>
		/// Handlers are kept per filter string. Registering the same filter again adds to its list,
		/// and the handlers run in registration order.
		/// </summary>
		protected Dictionary<string, List<Func<Mqtt4Xaf, MqttApplicationMessage, Task>>> ActionRepository { get; } = new();

		public void RegisterAction(string filter, Func<Mqtt4Xaf, MqttApplicationMessage, Task> action)
		{
			if (!ActionRepository.TryGetValue(filter, out var actions))
			{
				actions = new List<Func<Mqtt4Xaf, MqttApplicationMessage, Task>>();
				ActionRepository[filter] = actions;
			}
			actions.Add(action);
		}
		#endregion

		#region Construction

		public Mqtt4Xaf(BaseWinApplication application)
		{
			Logger = ElrivioLogger.Get(this);
			Application = application;

			MqttFactory = new MqttFactory();
		}
		#endregion

		#region Start/Stop MqttClient

		public async Task StartMqttClientAsync()
		{
			// Does nothing while a client exists, so repeated starts do not add a second message
			// handler.
			if (MqttClient is null)
			{
				MqttClient = MqttFactory.CreateManagedMqttClient();
				MqttClient.ApplicationMessageReceivedAsync += MqttClient_ApplicationMessageReceivedAsync;

				foreach (string topic in Subscriptions)
				{
					// The managed client keeps these subscriptions and sends them once it
					// connects, so subscribing before StartAsync is allowed.
					await MqttClient.SubscribeAsync(topic, MqttQualityOfServiceLevel.AtMostOnce);
				}

				var mqttClientOptions = GetOptionsClient();
				await MqttClient.StartAsync(mqttClientOptions);
			}
		}

		public async Task StopMqttClientAsync()
		{
			if (MqttClient is not null)
			{
				foreach (string topic in Subscriptions)
				{
					await MqttClient.UnsubscribeAsync(topic);
				}
				await MqttClient.StopAsync();

				MqttClient.Dispose();
				// Clearing the field lets StartMqttClientAsync create a new client later.
				MqttClient = null;
			}
		}
		#endregion

		#region Handle Incomming Messages
		private ManagedMqttClientOptions cachedOptions;

		private Task MqttClient_ApplicationMessageReceivedAsync(MqttApplicationMessageReceivedEventArgs arg)
		{
			return ProcessMessageAsync(arg.ApplicationMessage);
		}

		private async Task ProcessMessageAsync(MqttApplicationMessage message)
		{
			foreach (var kvp in ActionRepository)
			{
				// Checks every filter, so a message matching several filters runs all of their
				// handlers.
				var compareResult = MqttTopicFilterComparer.Compare(message.Topic, kvp.Key);
				// The incoming message matches the filter
				if (compareResult == MqttTopicFilterCompareResult.IsMatch)
				{
					foreach (var action in kvp.Value)
					{
						await action.Invoke(this, message);
					}
				}
				// The topic of the incoming message is invalid
				else if (compareResult == MqttTopicFilterCompareResult.TopicInvalid)
				{
					string text = $"Mqtt4TaskServer could not process message, because of invalid " +
						$"topic: [{message.Topic}]. Unprocessed message " +
						$"body: [{message.ConvertPayloadToString()}]";
					Logger.LogWarning(text);
				}
				// The topic filter is invalid
				else if (compareResult == MqttTopicFilterCompareResult.FilterInvalid)
				{
					// Throwing here ends processing of this message, so filters after this one are
					// not tried.
					throw new InvalidOperationException($"Mqtt4TaskServer was unable to process message filter: [{kvp.Key}]");
				}
			}
		}

		/// <summary>
		/// Options are built once and reused on every later start. The broker host and port, the
		/// client ID and the Credentials in place at the first start all stay fixed afterwards.
		/// </summary>
		private ManagedMqttClientOptions GetOptionsClient()
		{
			if (cachedOptions is not null)
			{
				return cachedOptions;
			}
			using var session = UnitOfWorkFactory.CreateSession();
			var taskServerConfiguration = ApplicationSetup.GetTaskServerConfiguration(session);

			string host = taskServerConfiguration.MqttBrokerHost;
			int port = taskServerConfiguration.MqttBrokerPort;

			var mqttClientOptions = new MqttClientOptionsBuilder()
						.WithTcpServer(host, port)
						.WithProtocolVersion(MqttProtocolVersion.V500)
						.WithClientId($"{AppConfigManager.GetApplicationName()}_{Guid.NewGuid()}")
						.Build();

			mqttClientOptions.Credentials = Credentials;
			cachedOptions = new ManagedMqttClientOptionsBuilder()
				.WithClientOptions(mqttClientOptions)
				.Build();

			return cachedOptions;
		}
		#endregion
	}
}
