/*
 * Describes a yearly recurrence on a fixed day of a fixed month, for example the 2nd of April
 * every second year. The day is stored only after it has been clamped, and the week of month is
 * always set to None so the recurrence counts by day number. These values are copied to a
 * DevExpress RecurrenceInfo and to IElrivioRecurrenceData, and they are also used to build a
 * localized display text.
 */
using System;
using System.Text;
using DevExpress.XtraScheduler;
using VELTETOR.Enterprise.Persistent.Impl.Localization;

namespace VELTETOR.Enterprise.BusinessModelling.Scheduling;

public class ElrivioYearlyBasicRecurrenceInfo : ElrivioRecurrenceInfo
{
    public override ElrivioRecurrenceType Type => ElrivioRecurrenceType.Yearly;

    public ElrivioMonth Month { get; private set; }
    public ushort Day { get; private set; }

    public ElrivioYearlyBasicRecurrenceInfo(ushort day, ElrivioMonth month, ushort periodicity, DateTime start, DateTime? end = null)
        : base(periodicity, start, end)
    {
        Month = month;
        SetDayNumber(day);
    }

    public ElrivioYearlyBasicRecurrenceInfo(IElrivioRecurrenceData data)
        : base(data)
    {
    }

    public ElrivioYearlyBasicRecurrenceInfo(RecurrenceOptions options)
        : base(options)
    {
    }

    protected override void UpdateByOptions(RecurrenceOptions options)
    {
        base.UpdateByOptions(options);

        Month = options.Month;
        // The options day goes through the same clamp as the constructor's day, so both paths
        // store a day between 1 and 31.
        SetDayNumber(options.DayNumber);
    }

    /// <summary>
    /// The day is clamped to the range 1 to 31 with no check of the month's length: 0 becomes 1, 40
    /// becomes 31, and 31 stays 31 even for February.
    /// </summary>
    private void SetDayNumber(ushort dayNumber)
    {
        if (dayNumber == 0)
        {
            Day = 1;
        }
        else if (dayNumber > 31)
        {
            Day = 31;
        }
        else
        {
            Day = dayNumber;
        }
    }

    protected override void FillDevExpressRecurrenceInfo(RecurrenceInfo info)
    {
        info.Month = Convert.ToInt32(Month);
        info.DayNumber = Convert.ToInt32(Day);
        // WeekOfMonth.None tells DevExpress to use DayNumber rather than a week-and-weekday
        // pattern.
        info.WeekOfMonth = DevExpress.XtraScheduler.WeekOfMonth.None;
    }

    protected override void FillElrivioRecurrenceDataCore(IElrivioRecurrenceData recurrenceData)
    {
        recurrenceData.Month = Month;
        recurrenceData.DayNumber = Day;
        // The stored data is marked the same way, so reading it back means a day-number recurrence
        // and not a weekday one.
        recurrenceData.WeekOfMonth = ElrivioWeekOfMonth.None;
    }

    protected override string ToDisplayNameCore()
    {
        StringBuilder sb = new(100);

        //every 2nd of April
        sb.AppendFormat(LocalizationResource.XDay, Day);
        sb.Append(' ');
        sb.Append(RecurrenceLocalizationHelper.GetOfMonthTranslation(Month));

        // The periodicity thresholds are the same as in the advanced yearly recurrence: 1, then 2
        // to 4, then every other value including 0. Each range uses the non-Simple resources.
        if (Periodicity == 1)
        {
            sb.Append(LocalizationResource.EveryYear);
        }
        else if (Periodicity > 1 && Periodicity < 5)
        {
            sb.AppendFormat(LocalizationResource.EveryYearsLessThan5, Periodicity);
        }
        else
        {
            sb.AppendFormat(LocalizationResource.EveryYearsMoreThan4, Periodicity);
        }

        return sb.ToString();
    }
}
