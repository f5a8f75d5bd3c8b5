/*
 * Byte-backed stored function kind: FunctionNode (0), MqttListener (1) or MqttPublisher (2), each
 * with a DevExpress image name.
 */
using DevExpress.Persistent.Base;

namespace VELTETOR.BOMES.Persistent;

public enum StoredFunctionType : byte
{
    [ImageName("Enum_StoredFunctionType_FunctionNode")]
    FunctionNode = 0,
    [ImageName("Enum_StoredFunctionType_MqttListener")]
    MqttListener = 1,
    [ImageName("Enum_StoredFunctionType_MqttPublisher")]
    MqttPublisher = 2,
}
