/*
 * Five transformation kinds, numbered 0 to 4 in declaration order, from Replace to TrimEnd.
 */
namespace VELTETOR.BOMES.Persistent.FactoryData.Json;

public enum TransformationType
{
    Replace,
    AppendPrefix,
    AppendSuffix,
    TrimStart,
    TrimEnd,
}
