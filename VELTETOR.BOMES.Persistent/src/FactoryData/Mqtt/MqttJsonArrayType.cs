/*
 * JSON array shapes for MQTT payloads; None (0) is the default enum value.
 */
namespace VELTETOR.BOMES.Persistent.FactoryData.Mqtt;

public enum MqttJsonArrayType
{
    None,
    IndexedArray,
    Array,
    MixedArrays,
}
