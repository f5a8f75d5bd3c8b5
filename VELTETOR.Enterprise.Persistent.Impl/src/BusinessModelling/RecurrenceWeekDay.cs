/*
 * Day selector for recurrences: Monday 1 through Sunday 7, Day at 0, and WorkDay and WeekendDay at
 * 8 and 9.
 */
namespace VELTETOR.Enterprise.BusinessModelling
{
    public enum RecurrenceWeekDay
    {
        Day = 0,
        Monday = 1,
        Tuesday = 2,
        Wednesday = 3,
        Thursday = 4,
        Friday = 5,
        Saturday = 6,
        Sunday = 7,
        WorkDay = 8,
        WeekendDay = 9,
    }
}
