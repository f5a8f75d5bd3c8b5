/*
 * Writes the MQTT broker port, and the host when one is given, into the task server configuration
 * read from the application setup. All of this happens in one unit of work, which is then
 * committed.
 */
using VELTETOR.BOMES.Persistent;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.UniversalConsole.Commands;
using VELTETOR.Enterprise.Xpo;
using System.Threading.Tasks;

namespace VELTETOR.BOMES.Tools.AdminConsole.Commands
{
    public class UpdateMqttBrokerConfigurationCommand: DataLayerCommand
    {
        public sealed override string Description => "Updates mqtt configuration in the ApplicationSetup";

        public int Port { get; set; }
        public string Host { get; set; }

        public UpdateMqttBrokerConfigurationCommand()
            : base()
        {
            // Required, so every run overwrites the stored port.
            this.AddRequiredOption<int>("p|Port", "Port for MQTT Broker", (x) => Port = x);
            this.AddOption<string>("h|Host", "MQTT Broker's IP host/ip address (for clients to know where to connect)", x => Host = x);
        }

        protected sealed override async Task ExecuteAsync(System.Threading.CancellationToken cancellationToken = default)
        {
            using (IElrivioUnitOfWork uow = this.UnitOfWorkFactory.CreateUnitOfWork())
            {
                ITaskServerConfiguration setup = await ApplicationSetup.GetTaskServerConfigurationAsync(uow);
                setup.MqttBrokerPort = Port;

                // A missing or blank host leaves the stored host unchanged, while the port is
                // always overwritten.
                if (!string.IsNullOrWhiteSpace(Host))
                {
                    setup.MqttBrokerHost = Host;
                }

                uow.CommitChanges();
            }
        }
    }

}
