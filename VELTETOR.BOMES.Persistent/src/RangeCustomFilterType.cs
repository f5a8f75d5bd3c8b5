/*
 * Byte-backed comparison operators for a custom range filter, each tagged with an image name for
 * the DevExpress UI.
 */
using DevExpress.Persistent.Base;

namespace VELTETOR.BOMES.Persistent;

public enum RangeCustomFilterType : byte
{
    [ImageName("Enum_RangeCustomFilterType_Equals")]
    Equals = 0,
    [ImageName("Enum_RangeCustomFilterType_DoesNotEqual")]
    DoesNotEqual = 1,

    /// <summary>
    /// Values 2 to 5 are the ordering comparisons; 0 and 1 test equality.
    /// </summary>
    [ImageName("Enum_RangeCustomFilterType_GreaterThan")]
    GreaterThan = 2,
    [ImageName("Enum_RangeCustomFilterType_GreaterThanOrEqualTo")]
    GreaterThanOrEqualTo = 3,

    [ImageName("Enum_RangeCustomFilterType_LessThan")]
    LessThan = 4,
    [ImageName("Enum_RangeCustomFilterType_LessThanOrEqualTo")]
    LessThanOrEqualTo = 5,
}
