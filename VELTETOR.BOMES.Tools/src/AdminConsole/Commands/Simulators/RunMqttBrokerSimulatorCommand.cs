/*
 * Runs an MQTT broker for simulations in one of two ways, chosen by the listen option. For Tcp it
 * builds an MQTTnet server on the TCP port, attaches handlers that log connections, subscriptions
 * and publishes, and starts it. For the WebSocket modes it runs a Kestrel host configured by
 * StartupMqttServer. In either case the command then idles until its cancellation token is
 * cancelled.
 */
using VELTETOR.Enterprise.UniversalConsole.Commands;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using MQTTnet;
using MQTTnet.AspNetCore;
using MQTTnet.Server;
using System;
using System.Threading.Tasks;

namespace VELTETOR.BOMES.Tools.AdminConsole.Commands.Simulators
{
    public class RunMqttBrokerSimulatorCommand: DataLayerCommand
    {
        public sealed override string Description => "Run MqttTcp service.";

        /// <summary>
        /// Tcp uses the MQTTnet server alone, WebSockets binds only the WebSocket port, and
        /// TcpAndWebSockets binds both ports on one Kestrel host.
        /// </summary>
        public enum MQTTListen
        {
            Tcp,
            WebSockets,
            TcpAndWebSockets
        }

        public MqttServer MqttService { get; private set; }
        public int Port { get; private set; } = 1883;
        public int PortWebSockets { get; private set; } = 1884;
        public MQTTListen Listen { get; private set; } = MQTTListen.TcpAndWebSockets;


        public RunMqttBrokerSimulatorCommand()
            : base()
        {
            this.AddOption("p|port", "TCP port number (1883 is default)", (string x) => Port = Convert.ToInt32(x));
            this.AddOption("pws|portws", "TCP port number for WebSocket (1884 is default)", (string x) => PortWebSockets = Convert.ToInt32(x));
            // Enum.Parse is case-sensitive here, so the value must match a member name such as Tcp
            // exactly, or parsing throws.
            this.AddOption("l|listen", "Type listen MQTT {Tcp, WebSockets, TcpAndWebSockets} (TcpAndWebSockets is default)", (string x) => Listen = Enum.Parse<MQTTListen>(x));
        }

        protected sealed override async Task ExecuteAsync(System.Threading.CancellationToken cancellationToken = default)
        {
            this.Logger.LogInformation("Start MqttService");

			// The null check keeps an existing server from being rebuilt. With Tcp and a server
			// that already exists, neither branch runs and the command only idles.
			if (Listen == MQTTListen.Tcp && MqttService == null)
			{
				var optionsBuilder = new MqttServerOptionsBuilder();
				optionsBuilder
						.WithDefaultEndpoint()
						.WithDefaultEndpointPort(Port);
				MqttServerOptions serverOptions = optionsBuilder.Build();

				MqttServerFactory factory = new MqttServerFactory();
				MqttService = factory.CreateMqttServer(serverOptions);
				MqttService.ValidatingConnectionAsync += MqttService_ValidatingConnectionAsync;
				MqttService.ClientSubscribedTopicAsync += MqttService_ClientSubscribedTopicAsync;
				MqttService.ClientUnsubscribedTopicAsync += MqttService_ClientUnsubscribedTopicAsync;
				MqttService.InterceptingPublishAsync += MqttService_InterceptingPublishAsync;
				await MqttService.StartAsync();

                this.Logger.LogInformation($"Start simple version MqttService IsStarted: {MqttService.IsStarted}");
			}
			else if (Listen == MQTTListen.WebSockets || Listen == MQTTListen.TcpAndWebSockets)
			{
				// The WebSocket paths bind the Port and PortWebSockets options.
				await RunMqttBrokerSimulatorCommand.ServerWebSockets(Listen, Port, PortWebSockets);
			}

			// Keeps the command alive while the broker serves. Task.Delay throws when cancellation
			// is requested, and that exception is the only way out of this loop.
			while (true)
			{
                await Task.Delay(100, cancellationToken);
			}
        }

        /// <summary>
        /// Each of these handlers only logs and returns a completed task; none of them changes the
        /// event arguments.
        /// </summary>
        private Task MqttService_InterceptingPublishAsync(InterceptingPublishEventArgs arg)
        {
            this.Logger.LogInformation($"Publish Client {arg.ClientId} Topic: {arg.ApplicationMessage.Topic} Message: {arg.ApplicationMessage.ConvertPayloadToString()}");
            return Task.CompletedTask;
        }

        private Task MqttService_ClientUnsubscribedTopicAsync(ClientUnsubscribedTopicEventArgs arg)
        {
            this.Logger.LogInformation("Unsubscribed Client '" + arg.ClientId + "' Topic: " + arg.TopicFilter);
            return Task.CompletedTask;
        }

        private Task MqttService_ClientSubscribedTopicAsync(ClientSubscribedTopicEventArgs arg)
        {
            this.Logger.LogInformation("Subscribed Client '" + arg.ClientId + "' Topic: " + arg.TopicFilter.Topic);
            return Task.CompletedTask;

        }

        private Task MqttService_ValidatingConnectionAsync(ValidatingConnectionEventArgs arg)
        {
            this.Logger.LogInformation($"Connection Client '{arg.ClientId} {arg.UserName}' to MqttServer.");
            return Task.CompletedTask;
        }

        /// <summary>
        /// Public entry point that uses the fixed ports 1883 and 1884 instead of the command's
        /// options.
        /// </summary>
        public static Task ServerWebSockets(MQTTListen listen) =>
            ServerWebSockets(listen, 1883, 1884);

        /// <summary>
        /// RunConsoleAsync completes only when the host shuts down, for example on Ctrl+C, so
        /// awaiting it blocks the caller for the host's whole lifetime.
        /// </summary>
        private static Task ServerWebSockets(MQTTListen listen, int port, int portWebSockets) =>
            Host.CreateDefaultBuilder()
                .ConfigureWebHostDefaults(webBuilder =>
                {
                    webBuilder.UseKestrel(o =>
                    {
                        // Port gets the MQTT connection handler only in TcpAndWebSockets mode; in
                        // WebSockets mode nothing is bound to it.
                        if (listen == MQTTListen.TcpAndWebSockets)
                            o.ListenAnyIP(port, l => l.UseMqtt());
                        // The WebSocket port has no MQTT handler attached here, so it serves the HTTP
                        // pipeline set up by StartupMqttServer.
                        o.ListenAnyIP(portWebSockets);
                    });

                    webBuilder.UseStartup<StartupMqttServer>();
                })
        .RunConsoleAsync();
    }
}
