/*
 * First or last as a byte values 0 and 1; End is another name for Last.
 */
using DevExpress.Persistent.Base;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public enum ElrivioPosition : byte
    {
        [ImageName("Enum_ElrivioPosition_First")]
        First = 0,
        [ImageName("Enum_ElrivioPosition_Last")]
        Last = 1,
        End = Last,
    }
}
