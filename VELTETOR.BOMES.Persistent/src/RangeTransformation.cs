/*
 * Byte-backed transformation choice: None (0) or one of three Digital variants (1 to 3), each with
 * a DevExpress image name.
 */
using DevExpress.Persistent.Base;

namespace VELTETOR.BOMES.Persistent;

public enum RangeTransformation : byte
{
    [ImageName("Enum_RangeTransformation_None")]
    None = 0,
    [ImageName("Enum_RangeTransformation_Digital")]
    Digital = 1,
    [ImageName("Enum_RangeTransformation_DigitalInRange")]
    DigitalInRange = 2,
    [ImageName("Enum_RangeTransformation_DigitalOutsideRange")]
    DigitalOutsideRange = 3,
}
