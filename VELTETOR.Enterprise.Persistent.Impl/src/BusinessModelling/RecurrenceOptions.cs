/*
 * Mutable record carrying recurrence settings: start and optional end dates, periodicity, day
 * number, and enum selections for month, weekdays and week of month.
 */
using System;

namespace VELTETOR.Enterprise.BusinessModelling;

public record RecurrenceOptions
{
    public ushort DayNumber { get; set; }
    /// <summary>
    /// Nullable, unlike Start, so it may be left unset.
    /// </summary>
    public DateTime? End { get; set; }
    public ushort Periodicity { get; set; }
    public DateTime Start { get; set; }
    public bool WaitForResolution { get; set; }

    public ElrivioMonth Month { get; set; }
    public ElrivioRecurrenceType RecurrenceType { get; set; }
    public ElrivioScheduleType ScheduleType { get; set; }
    public ElrivioWeekDays WeekDays { get; set; }
    public ElrivioWeekOfMonth WeekOfMonth { get; set; }
}
