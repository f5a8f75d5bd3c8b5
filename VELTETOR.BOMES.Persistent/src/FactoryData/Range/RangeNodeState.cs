/*
 * Byte-backed node state: None is 0 and the default, InRange is 1, OutsideRange is 2.
 */
namespace VELTETOR.BOMES.Persistent.FactoryData.Range;
public enum RangeNodeState : byte
{
    None = 0,
    InRange = 1,
    OutsideRange = 2,
}
