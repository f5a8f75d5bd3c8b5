/*
 * ASP.NET Core startup for the simulator's MQTT broker: ConfigureServices registers a hosted
 * MQTTnet server on its default endpoint, the MQTT connection handler and a singleton
 * MqttController. Configure then exposes MQTT over WebSockets at /mqtt and wires the controller's
 * handlers to the server events. Because Configure takes MqttController as a parameter, it
 * receives that same singleton from the container.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using MQTTnet.AspNetCore;

namespace VELTETOR.BOMES.Tools.AdminConsole.Commands.Simulators;

public class StartupMqttServer
{
    public void Configure(IApplicationBuilder app, IWebHostEnvironment environment, MqttController mqttController)
    {
        // Routing must be added before UseEndpoints so the /mqtt route can be matched.
        app.UseRouting();


        app.UseEndpoints(
            endpoints =>
            {
                // Requests to /mqtt are handed to MQTTnet's connection handler instead of normal
                // HTTP handling.
                endpoints.MapConnectionHandler<MqttConnectionHandler>(
                    "/mqtt",
                    httpConnectionDispatcherOptions =>
                        httpConnectionDispatcherOptions.WebSockets.SubProtocolSelector = protocolList =>
                            protocolList.FirstOrDefault() ?? string.Empty);
            });

        app.UseMqttServer(server =>
        {
            // Each server event is bound once, at configuration, to the matching method on the
            // single shared controller.
            server.ValidatingConnectionAsync += mqttController.ValidateConnection;
            server.ClientConnectedAsync += mqttController.OnClientConnected;
            server.ClientSubscribedTopicAsync += mqttController.ClientSubscribedTopicAsync;
            server.ClientUnsubscribedTopicAsync += mqttController.ClientUnsubscribedTopicAsync;
            server.InterceptingPublishAsync += mqttController.InterceptingPublishAsync;
        });
    }

    public void ConfigureServices(IServiceCollection services)
    {
        services.AddLogging();
        services
            .AddHostedMqttServer(
                optionsBuilder => optionsBuilder
                    .WithDefaultEndpoint())
            .AddMqttConnectionHandler()
            .AddConnections();

        // A singleton keeps one controller for the server's lifetime, the one whose handlers are
        // attached in Configure.
        services.AddSingleton<MqttController>();
    }
}
