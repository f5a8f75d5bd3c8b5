/*
 * Sends one command word to a monitoring board over MQTT and prints the reply. Derived commands
 * pass the command word to the constructor, and the options give the board code, the service code
 * (DEFAULT unless set), the broker host and the port. ExecuteAsync connects, subscribes to the
 * response topic and publishes an empty message on the matching request topic. It then polls every
 * 100 ms until the receive handler sets a flag.
 */
using DevExpress.Xpo;
using VELTETOR.BOMES.Persitent;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.UniversalConsole.Commands;
using VELTETOR.Enterprise.Xpo;
using MQTTnet;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VELTETOR.BOMES.Tools.ConsoleApp.Commands;

public abstract class BaseBoardCommand : DataLayerCommand
{
    private IMqttClient? mqttClient;

    public string TopicCommand { get; private set; }
    public string BoardCode { get; private set; }

    public string MonitoringServiceCode { get; private set; } = "DEFAULT";

    public string Host { get; private set; }
    public string Port { get; private set; }

    public BaseBoardCommand(string TopicCommand)
    {
        this.TopicCommand = TopicCommand;

        // Board code, host and port are required. Port stays a string until connect time, where
        // int.Parse throws if it is not a number.
        AddRequiredOption("b|BoardCode", "", i => BoardCode = i);
        AddOption("s|ServiceCode", "", i => MonitoringServiceCode = i);
        AddRequiredOption("h|Host", "", i => Host = i);
        AddRequiredOption("p|Port", "", i => Port = i);
    }



    public override string Description => "Ověření problému v tiketu https://helpdesk.example/browse/BOMES-53";

    protected override async Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        var mqttFactory = new MqttClientFactory();

        mqttClient = mqttFactory.CreateMqttClient();

        // Set from the MQTT receive callback and read by the polling loop at the end of the
        // method.
        bool canEnd = false;

        // Create connection options
        var connectOptions = new MqttClientOptionsBuilder()
            .WithClientId("AdminConsole")
            .WithTcpServer(Host, int.Parse(Port))
            .WithCleanSession(true)
            .Build();

        // Connect to MQTT broker
        await mqttClient.ConnectAsync(connectOptions, cancellationToken);

        // Create message
        var requestTopic = $"BOMES/MonitoringService/{MonitoringServiceCode}/{BoardCode}/{TopicCommand}/Request";
        // The two topics differ only in the last segment. For example, service DEFAULT, board B1
        // and command Start give BOMES/MonitoringService/DEFAULT/B1/Start/Request and
        // .../Response.
        var responseTopic = $"BOMES/MonitoringService/{MonitoringServiceCode}/{BoardCode}/{TopicCommand}/Response";

        var message = new MqttApplicationMessageBuilder()
            .WithTopic(requestTopic)
            .Build();

        // Any message on a subscribed topic is printed as text and ends the wait.
        mqttClient.ApplicationMessageReceivedAsync += (e) =>
        {
            Application.WriteInfoLine(e.ApplicationMessage.ConvertPayloadToString());
            canEnd = true;

            return Task.CompletedTask;
        };

        // The subscription is made before the publish so that a reply sent at once is not missed.
        await mqttClient.SubscribeAsync(responseTopic, cancellationToken: cancellationToken);

        // Publish message
        await mqttClient.PublishAsync(message, cancellationToken);

        // With no reply, the loop ends only when the token is cancelled, which makes Task.Delay
        // throw.
        while (!canEnd)
        {
            await Task.Delay(100, cancellationToken);
        }
    }
}
