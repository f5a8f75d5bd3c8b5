/*
 * Byte-backed forward mode: Always (0) or OnRangeChange (1), each with a UI image name.
 */
using DevExpress.Persistent.Base;

namespace VELTETOR.BOMES.Persistent;

public enum RangeForwardMode : byte
{
    [ImageName("Enum_RangeForwardMode_Always")]
    Always = 0,
    [ImageName("Enum_RangeForwardMode_OnRangeChange")]
    OnRangeChange = 1,
}
