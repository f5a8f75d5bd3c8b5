/*
 * Holds a floating recurrence whose period kind (daily, weekly, monthly or yearly) is stored per
 * instance in _type rather than being fixed by the class. The kind comes from the typed
 * constructor or from UpdateByOptions, which also copies WaitForResolution. When recurrence data
 * is filled, the data is marked Floating and WaitForResolution is stored, while the DevExpress
 * RecurrenceInfo receives nothing from this class. ToDisplayNameCore picks a localized text
 * builder by Type and appends the floating label in parentheses, and AddPeriod moves a date
 * forward by one unit of Type.
 */
using DevExpress.XtraScheduler;
using VELTETOR.Enterprise.Persistent.Impl.Localization;
using VELTETOR.Utils;
using System;
using System.Text;

namespace VELTETOR.Enterprise.BusinessModelling.Scheduling;
public class ElrivioFloatingRecurrenceInfo : ElrivioRecurrenceInfo
{
    /// <summary>
    /// Backing field for Type. Only the typed constructor and UpdateByOptions write it, so the
    /// display text and AddPeriod depend on one of them having run.
    /// </summary>
    private ElrivioRecurrenceType _type;


    /// <summary>
    /// When built from IElrivioRecurrenceData, _type is only set if UpdateByOptions runs. Otherwise it
    /// keeps the enum's default value.
    /// </summary>
    public override ElrivioRecurrenceType Type => _type;

    /// <summary>
    /// Filled from options in UpdateByOptions and written back to the data in
    /// FillElrivioRecurrenceDataCore. Otherwise it stays false unless a caller sets it.
    /// </summary>
    public bool WaitForResolution { get; set; }

    public ElrivioFloatingRecurrenceInfo(IElrivioRecurrenceData data)
        : base(data)
    {
    }

    public ElrivioFloatingRecurrenceInfo(RecurrenceOptions options)
        : base(options)
    {
    }
    /// <summary>
    /// Periodicity, start and end go to the base unchanged. Unlike the options path, this
    /// constructor leaves WaitForResolution false.
    /// </summary>
    public ElrivioFloatingRecurrenceInfo(ElrivioRecurrenceType type, ushort periodicity, DateTime start, DateTime? end = null)
        : base(periodicity, start, end)
    {
        _type = type;
    }
    protected override void UpdateByOptions(RecurrenceOptions options)
    {
        // The base runs first and only then are the floating-specific values read from the same
        // options.
        base.UpdateByOptions(options);

        _type = options.RecurrenceType;
        WaitForResolution = options.WaitForResolution;
    }

    protected override void FillDevExpressRecurrenceInfo(RecurrenceInfo info)
    {
    }

    protected override void FillElrivioRecurrenceDataCore(IElrivioRecurrenceData recurrenceData)
    {
        // Marking the schedule type here is what makes the stored data floating, whatever Type
        // holds.
        recurrenceData.ScheduleType = ElrivioScheduleType.Floating;
        recurrenceData.WaitForResolution = WaitForResolution;
    }

    protected override string ToDisplayNameCore()
    {
        // Any Type outside the four handled kinds throws ElrivioNotSupportedException before any
        // text is built.
        StringBuilder sb = Type switch
        {
            ElrivioRecurrenceType.Daily => GetDailyText(),
            ElrivioRecurrenceType.Weekly => GetWeeklyText(),
            ElrivioRecurrenceType.Monthly => GetMonthlyText(),
            ElrivioRecurrenceType.Yearly => GetYearlyText(),
            _ => throw ElrivioNotSupportedException.Create(Type),
        };

        var floatingString = LocalizationResource.FloatingPlan;
        // The result is the period text, a space, then the floating label in parentheses.
        sb.Append($" ({floatingString})");
        return sb.ToString();
    }

    /// <summary>
    /// Changes only Start and leaves End, Periodicity and Type as they are.
    /// </summary>
    public void UpdateStart(DateTime start)
    {
        Start = start;
    }
    StringBuilder GetDailyText()
    {
        StringBuilder sb = new(50);

        if (Periodicity == 1)
        {
            sb.Append(LocalizationResource.EveryDay);
        }
        else
        {
            // Periodicity 2, 3 or 4 uses the LessThan5 format and 5 or more uses the other, so 3
            // formats with {0} = 3 and 7 uses DailyPeriodicity5AndMore. A Periodicity of 0 matches
            // neither 1 nor 2–4, so it also takes the default branch.
            switch (Periodicity)
            {
                case 2:
                case 3:
                case 4:
                    sb.AppendFormat(LocalizationResource.DailyPeriodicityLessThan5, Periodicity);
                    break;
                default:
                    sb.AppendFormat(LocalizationResource.DailyPeriodicity5AndMore, Periodicity);
                    break;
            }
        }

        return sb;
    }
    StringBuilder GetMonthlyText()
    {
        StringBuilder sb = new(50);

        if (Periodicity == 1)
        {
            sb.Append(LocalizationResource.EveryMonth);
        }
        else
        {
            // Monthly text follows the same split as daily: 1 uses its own text, 2–4 one format
            // and everything else, 0 included, the other.
            switch (Periodicity)
            {
                case 2:
                case 3:
                case 4:
                    sb.AppendFormat(LocalizationResource.EveryXMonthsLessThan5, Periodicity);
                    break;
                default:
                    sb.AppendFormat(LocalizationResource.EveryXMonths, Periodicity);
                    break;
            }
        }

        return sb;
    }


    StringBuilder GetWeeklyText()
    {
        StringBuilder sb = new(50);

        if (Periodicity == 1)
        {
            sb.Append(LocalizationResource.EveryWeek);
        }
        else
        {
            // Weekly text uses the same three-way split, and 0 falls into the default format.
            switch (Periodicity)
            {
                case 2:
                case 3:
                case 4:
                    sb.AppendFormat(LocalizationResource.EveryXWeeksLessThan5, Periodicity);
                    break;
                default:
                    sb.AppendFormat(LocalizationResource.EveryXWeeksMoreThan5, Periodicity);
                    break;
            }
        }

        return sb;
    }

    StringBuilder GetYearlyText()
    {
        StringBuilder sb = new(50);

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
        return sb;
    }

    /// <summary>
    /// Adds exactly one unit of Type and does not read Periodicity. Weekly adds 7 days, and Monthly
    /// and Yearly use DateTime.AddMonths and AddYears, which clamp day 31 to the last day of a
    /// shorter month.
    /// </summary>
    public DateTime AddPeriod(DateTime value)
    {
        return Type switch
        {
            ElrivioRecurrenceType.Daily => value.AddDays(1),
            ElrivioRecurrenceType.Weekly => value.AddDays(7),
            ElrivioRecurrenceType.Monthly => value.AddMonths(1),
            ElrivioRecurrenceType.Yearly => value.AddYears(1),
            _ => throw ElrivioNotSupportedException.Create(Type),
        };
    }
}
