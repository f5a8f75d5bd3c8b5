/*
 * Horizontal or vertical, in one byte as 0 and 1, each tagged with an image name.
 */
using DevExpress.Persistent.Base;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public enum ElrivioOrientation : byte
    {
        [ImageName("Enum_ElrivioOrientation_Horizontal")]
        Horizontal = 0,
        [ImageName("Enum_ElrivioOrientation_Vertical")]
        Vertical = 1,
    }
}
