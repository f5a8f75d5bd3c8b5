/*
 * Which days a daily recurrence counts: the default, workdays or weekend days.
 */
namespace VELTETOR.Enterprise.BusinessModelling
{
    public enum RecurrenceTypeDailyMode : byte
    {
        Default = 0,
        WorkDays = 1,
        WeekendDays = 2
    }
}
