/*
 * Ordinal week within a month as a byte: None is 0 and the default, First to Fourth are 1 to 4,
 * and Last is 5.
 */
using DevExpress.Persistent.Base;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public enum ElrivioWeekOfMonth : byte
    {
        [ImageName("Enum_ElrivioWeekOfMonth_None")]
        None = 0,
        [ImageName("Enum_ElrivioWeekOfMonth_First")]
        First = 1,
        [ImageName("Enum_ElrivioWeekOfMonth_Second")]
        Second = 2,
        [ImageName("Enum_ElrivioWeekOfMonth_Third")]
        Third = 3,
        [ImageName("Enum_ElrivioWeekOfMonth_Fourth")]
        Fourth = 4,
        [ImageName("Enum_ElrivioWeekOfMonth_Last")]
        Last = 5,
    }
}
