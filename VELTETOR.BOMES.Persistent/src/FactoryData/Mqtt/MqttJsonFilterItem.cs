/*
 * Pairs an MqttJsonPath with a string Value, both assigned after construction.
 */
namespace VELTETOR.BOMES.Persistent.FactoryData.Mqtt;

public class MqttJsonFilterItem
{
	public MqttJsonPath Path { get; set; } = default!;

	public string Value { get; set; } = default!;
}
