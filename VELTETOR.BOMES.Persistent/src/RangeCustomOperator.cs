/*
 * Byte-backed And (0) or Or (1) operator, each with a DevExpress image name.
 */
using DevExpress.Persistent.Base;

namespace VELTETOR.BOMES.Persistent;

public enum RangeCustomOperator : byte
{
    [ImageName("Enum_RangeCustomOperator_And")]
    And = 0,
    [ImageName("Enum_RangeCustomOperator_Or")]
    Or = 1,
}
