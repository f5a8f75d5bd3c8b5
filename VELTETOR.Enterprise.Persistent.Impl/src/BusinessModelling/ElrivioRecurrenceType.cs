/*
 * Recurrence periods daily, weekly, monthly and yearly as byte values 0 to 3; Daily, being 0, is
 * the default of the type.
 */
using DevExpress.Persistent.Base;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public enum ElrivioRecurrenceType : byte
    {
        [ImageName("Enum_ElrivioRecurrenceType_Daily")]
        Daily = 0,
        [ImageName("Enum_ElrivioRecurrenceType_Weekly")]
        Weekly = 1,
        [ImageName("Enum_ElrivioRecurrenceType_Monthly")]
        Monthly = 2,
        [ImageName("Enum_ElrivioRecurrenceType_Yearly")]
        Yearly = 3,
    }
}
