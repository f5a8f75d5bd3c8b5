namespace VELTETOR.BOMES.Persistent.FactoryData.Mqtt;

/// <summary>
/// The filter lines of an MQTT listener: a payload passes when every item matches. Lines that could
/// not be read are kept as error messages.
/// </summary>
public class MqttJsonFilter
{
	public List<MqttJsonFilterItem> Items { get; } = new List<MqttJsonFilterItem>();

	public List<string> ErrorMessages { get; } = new List<string>();

	public bool IsEmpty => Items.Count == 0;

	public bool IsValid => ErrorMessages.Count == 0;
}
