/*
 * Gives the MQTT specialisation of the generic connector repository. It builds one MQTTConnector
 * per broker parameter set and finds the broker ids that the processing nodes refer to.
 */
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Interoperability.BomesConnector.MQTT;

public class MQTTConnectorRepository : BaseConnectorRepository<MQTTBrokerParameters, IMqttConnector>, IMQTTConnectorRepository
{
    protected override IMqttConnector CreateConnectorCore(MQTTBrokerParameters device) => new MQTTConnector(device);

    protected override void UpdateConnectorCore(MQTTBrokerParameters device, IMqttConnector connector)
    {
        // An update only checks that the stored connector is an MQTTConnector, and the device
        // parameters are not used here.
        ElrivioArgumentException.ThrowIfNotType<MQTTConnector>(connector, nameof(connector));
    }

    /// <summary>
    /// Listeners without a broker are skipped, and the ids come out as strings, so a broker shared
    /// by two listeners yields its id twice.
    /// </summary>
    protected override IEnumerable<string> GetDeviceIds(ProcessingNode[] nodes) =>
        nodes.OfType<MqttListener>().Where(x => x.MqttBroker != null).Select(x => x.MqttBroker!.Id.ToString());
}
