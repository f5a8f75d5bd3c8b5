/*
 * Four side values (left, right, top and bottom), kept in one byte as 0 to 3, each carrying an
 * image name for display.
 */
using DevExpress.Persistent.Base;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public enum ElrivioLayoutLocation : byte
    {
        [ImageName("Enum_ElrivioLayoutLocation_Left")]
        Left = 0,
        [ImageName("Enum_ElrivioLayoutLocation_Right")]
        Right = 1,
        [ImageName("Enum_ElrivioLayoutLocation_Top")]
        Top = 2,
        [ImageName("Enum_ElrivioLayoutLocation_Bottom")]
        Bottom = 3,
    }
}
