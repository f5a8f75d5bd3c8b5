/*
 * Day selection as a short-based bit-flag set, so several days combine with bitwise or; each
 * member owns one bit from 1 to 512, and no member is 0.
 */
using DevExpress.Persistent.Base;

namespace VELTETOR.Enterprise.BusinessModelling
{
    [System.Flags]
    public enum ElrivioWeekDays : short
    {
        /// <summary>
        /// EveryDay, WorkDays and WeekendDays have bits of their own rather than being unions of
        /// the day bits, so Monday through Friday combined does not equal WorkDays.
        /// </summary>
        [ImageName("Enum_ElrivioWeekDays_EveryDay")]
        EveryDay = 1,
        [ImageName("Enum_ElrivioWeekDays_Monday")]
        Monday = 2,
        [ImageName("Enum_ElrivioWeekDays_Tuesday")]
        Tuesday = 4,
        [ImageName("Enum_ElrivioWeekDays_Wednesday")]
        Wednesday = 8,
        [ImageName("Enum_ElrivioWeekDays_Thursday")]
        Thursday = 16,
        [ImageName("Enum_ElrivioWeekDays_Friday")]
        Friday = 32,
        [ImageName("Enum_ElrivioWeekDays_Saturday")]
        Saturday = 64,
        [ImageName("Enum_ElrivioWeekDays_Sunday")]
        Sunday = 128,
        [ImageName("Enum_ElrivioWeekDays_WorkDays")]
        WorkDays = 256,
        [ImageName("Enum_ElrivioWeekDays_WeekendDays")]
        WeekendDays = 512,
    }
}
