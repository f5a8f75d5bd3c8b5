/*
 * Persistent recurrence settings: a start time and an optional end time, periodicity, day number,
 * month, weekdays and week of month, together with recurrence type, schedule type and a
 * wait-for-resolution flag.
 */
namespace VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;

public interface IElrivioRecurrenceData : IXpoPersistentObject
{

    ushort DayNumber { get; set; }

    DateTime? End { get; set; }

    ushort Periodicity { get; set; }

    DateTime Start { get; set; }

    bool WaitForResolution { get; set; }

    ElrivioMonth Month { get; set; }

    ElrivioRecurrenceType RecurrenceType { get; set; }

    ElrivioScheduleType ScheduleType { get; set; }

    ElrivioWeekDays WeekDays { get; set; }

    ElrivioWeekOfMonth WeekOfMonth { get; set; }
}
