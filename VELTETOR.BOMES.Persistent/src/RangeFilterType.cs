/*
 * Byte-backed range filter kinds numbered 0 to 8, each tagged with a DevExpress image name for
 * display.
 */
using DevExpress.Persistent.Base;

namespace VELTETOR.BOMES.Persistent;

public enum RangeFilterType : byte
{
    [ImageName("Enum_RangeFilterType_Equals")]
    Equals = 0,
    [ImageName("Enum_RangeFilterType_DoesNotEqual")]
    DoesNotEqual = 1,
    [ImageName("Enum_RangeFilterType_Between")]
    Between = 2,
    [ImageName("Enum_RangeFilterType_ValuesWithinRange")]
    ValuesWithinRange = 3,

    /// <summary>
    /// These comparisons are numbered 4 to 7 here but 2 to 5 in RangeCustomFilterType, so
    /// converting between the two enums must map by name, not by numeric cast.
    /// </summary>
    [ImageName("Enum_RangeFilterType_GreaterThan")]
    GreaterThan = 4,
    [ImageName("Enum_RangeFilterType_GreaterThanOrEqualTo")]
    GreaterThanOrEqualTo = 5,
    [ImageName("Enum_RangeFilterType_LessThan")]
    LessThan = 6,
    [ImageName("Enum_RangeFilterType_LessThanOrEqualTo")]
    LessThanOrEqualTo = 7,
    [ImageName("Enum_RangeFilterType_Custom")]
    Custom = 8,
}
