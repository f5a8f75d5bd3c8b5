/*
 * Maps scheduling enums between three vocabularies: the DevExpress XtraScheduler types, the
 * Elrivio types, and the RecurrenceWeekDay and RecurrenceWeekOfMonth types. ToESENT produces
 * Elrivio values, ToDevExpress produces DevExpress values, and ToRecurrence goes from Elrivio back
 * to the Recurrence types. Each converter is a one-to-one switch with no shared state, so the
 * calls can be made in any order. A value outside a switch's listed cases throws the exception
 * built by ElrivioNotSupportedException.Create from that value, with no default fallback.
 * ToRecurrenceOptions copies an IElrivioRecurrenceData into a new RecurrenceOptions.
 */
using DevExpress.XtraScheduler;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise;

public static class ElrivioSchedulingExtension
{
    /// <summary>
    /// Only the four kinds Daily, Weekly, Monthly and Yearly are mapped, and any other DevExpress
    /// RecurrenceType member throws.
    /// </summary>
    public static ElrivioRecurrenceType ToESENT(this RecurrenceType type) => type switch
    {
        RecurrenceType.Daily => ElrivioRecurrenceType.Daily,
        RecurrenceType.Weekly => ElrivioRecurrenceType.Weekly,
        RecurrenceType.Monthly => ElrivioRecurrenceType.Monthly,
        RecurrenceType.Yearly => ElrivioRecurrenceType.Yearly,
        _ => throw ElrivioNotSupportedException.Create(type),
    };

    /// <summary>
    /// This is the reverse of the ToESENT above for the same four kinds, so a value passed through
    /// both converters comes back unchanged.
    /// </summary>
    public static RecurrenceType ToDevExpress(this ElrivioRecurrenceType type) => type switch
    {
        ElrivioRecurrenceType.Daily => RecurrenceType.Daily,
        ElrivioRecurrenceType.Weekly => RecurrenceType.Weekly,
        ElrivioRecurrenceType.Monthly => RecurrenceType.Monthly,
        ElrivioRecurrenceType.Yearly => RecurrenceType.Yearly,
        _ => throw ElrivioNotSupportedException.Create(type),
    };

    /// <summary>
    /// Day, WorkDay and WeekendDay map to the DevExpress combined values EveryDay, WorkDays and
    /// WeekendDays, so one RecurrenceWeekDay can stand for several day flags in the result. For
    /// example, WorkDay becomes WeekDays.WorkDays rather than a single day.
    /// </summary>
    public static WeekDays ToDevExpress(this RecurrenceWeekDay value) => value switch
    {
        RecurrenceWeekDay.Day => WeekDays.EveryDay,
        RecurrenceWeekDay.Monday => WeekDays.Monday,
        RecurrenceWeekDay.Tuesday => WeekDays.Tuesday,
        RecurrenceWeekDay.Wednesday => WeekDays.Wednesday,
        RecurrenceWeekDay.Thursday => WeekDays.Thursday,
        RecurrenceWeekDay.Friday => WeekDays.Friday,
        RecurrenceWeekDay.Saturday => WeekDays.Saturday,
        RecurrenceWeekDay.Sunday => WeekDays.Sunday,
        RecurrenceWeekDay.WorkDay => WeekDays.WorkDays,
        RecurrenceWeekDay.WeekendDay => WeekDays.WeekendDays,
        _ => throw ElrivioNotSupportedException.Create(value),
    };

    /// <summary>
    /// This uses the same case table as the DevExpress weekday converter but targets
    /// ElrivioWeekDays, and ToRecurrence below undoes it. A change to one of these three weekday
    /// tables needs matching changes in the other two.
    /// </summary>
    public static ElrivioWeekDays ToESENT(this RecurrenceWeekDay value) => value switch
    {
        RecurrenceWeekDay.Day => ElrivioWeekDays.EveryDay,
        RecurrenceWeekDay.Monday => ElrivioWeekDays.Monday,
        RecurrenceWeekDay.Tuesday => ElrivioWeekDays.Tuesday,
        RecurrenceWeekDay.Wednesday => ElrivioWeekDays.Wednesday,
        RecurrenceWeekDay.Thursday => ElrivioWeekDays.Thursday,
        RecurrenceWeekDay.Friday => ElrivioWeekDays.Friday,
        RecurrenceWeekDay.Saturday => ElrivioWeekDays.Saturday,
        RecurrenceWeekDay.Sunday => ElrivioWeekDays.Sunday,
        RecurrenceWeekDay.WorkDay => ElrivioWeekDays.WorkDays,
        RecurrenceWeekDay.WeekendDay => ElrivioWeekDays.WeekendDays,
        _ => throw ElrivioNotSupportedException.Create(value),
    };

    /// <summary>
    /// Inverse of ToESENT for weekdays. ElrivioWeekDays values not listed here, such as other flag
    /// combinations, throw.
    /// </summary>
    public static RecurrenceWeekDay ToRecurrence(this ElrivioWeekDays value) => value switch
    {
        ElrivioWeekDays.EveryDay => RecurrenceWeekDay.Day,
        ElrivioWeekDays.Monday => RecurrenceWeekDay.Monday,
        ElrivioWeekDays.Tuesday => RecurrenceWeekDay.Tuesday,
        ElrivioWeekDays.Wednesday => RecurrenceWeekDay.Wednesday,
        ElrivioWeekDays.Thursday => RecurrenceWeekDay.Thursday,
        ElrivioWeekDays.Friday => RecurrenceWeekDay.Friday,
        ElrivioWeekDays.Saturday => RecurrenceWeekDay.Saturday,
        ElrivioWeekDays.Sunday => RecurrenceWeekDay.Sunday,
        ElrivioWeekDays.WorkDays => RecurrenceWeekDay.WorkDay,
        ElrivioWeekDays.WeekendDays => RecurrenceWeekDay.WeekendDay,
        _ => throw ElrivioNotSupportedException.Create(value),
    };

    /// <summary>
    /// There are five cases, First to Fourth and Last, and anything else throws.
    /// </summary>
    public static WeekOfMonth ToDevExpress(this RecurrenceWeekOfMonth value) => value switch
    {
        RecurrenceWeekOfMonth.First => WeekOfMonth.First,
        RecurrenceWeekOfMonth.Second => WeekOfMonth.Second,
        RecurrenceWeekOfMonth.Third => WeekOfMonth.Third,
        RecurrenceWeekOfMonth.Fourth => WeekOfMonth.Fourth,
        RecurrenceWeekOfMonth.Last => WeekOfMonth.Last,
        _ => throw ElrivioNotSupportedException.Create(value),
    };

    /// <summary>
    /// This uses the same five cases as the DevExpress week-of-month converter but produces
    /// ElrivioWeekOfMonth.
    /// </summary>
    public static ElrivioWeekOfMonth ToESENT(this RecurrenceWeekOfMonth value) => value switch
    {
        RecurrenceWeekOfMonth.First => ElrivioWeekOfMonth.First,
        RecurrenceWeekOfMonth.Second => ElrivioWeekOfMonth.Second,
        RecurrenceWeekOfMonth.Third => ElrivioWeekOfMonth.Third,
        RecurrenceWeekOfMonth.Fourth => ElrivioWeekOfMonth.Fourth,
        RecurrenceWeekOfMonth.Last => ElrivioWeekOfMonth.Last,
        _ => throw ElrivioNotSupportedException.Create(value),
    };

    /// <summary>
    /// This is the inverse of the ElrivioWeekOfMonth conversion above, and values outside the five
    /// listed cases throw.
    /// </summary>
    public static RecurrenceWeekOfMonth ToRecurrence(this ElrivioWeekOfMonth value) => value switch
    {
        ElrivioWeekOfMonth.First => RecurrenceWeekOfMonth.First,
        ElrivioWeekOfMonth.Second => RecurrenceWeekOfMonth.Second,
        ElrivioWeekOfMonth.Third => RecurrenceWeekOfMonth.Third,
        ElrivioWeekOfMonth.Fourth => RecurrenceWeekOfMonth.Fourth,
        ElrivioWeekOfMonth.Last => RecurrenceWeekOfMonth.Last,
        _ => throw ElrivioNotSupportedException.Create(value),
    };

    /// <summary>
    /// Builds a fresh RecurrenceOptions from the recurrence data, assigning each of the ten
    /// properties as is. None of the enum converters in this class is applied here.
    /// </summary>
    public static RecurrenceOptions? ToRecurrenceOptions(this IElrivioRecurrenceData? data)
    {
        // A null source yields null rather than an empty options object, so callers must handle
        // both outcomes.
        if (data == null) { return null; }
        return new RecurrenceOptions()
        {
            DayNumber = data.DayNumber,
            End = data.End,
            Month = data.Month,
            Periodicity = data.Periodicity,
            RecurrenceType = data.RecurrenceType,
            ScheduleType = data.ScheduleType,
            Start = data.Start,
            WaitForResolution = data.WaitForResolution,
            WeekDays = data.WeekDays,
            WeekOfMonth = data.WeekOfMonth,
        };
    }
}
