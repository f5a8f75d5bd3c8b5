/*
 * Describes a yearly recurrence on a given week of a given month, for example the first Monday of
 * April every year. The first constructor sets the week, weekday and month directly; the other two
 * set nothing here, and after construction the three properties change only in UpdateByOptions.
 * The same values are written out in two forms: to a DevExpress RecurrenceInfo and to
 * IElrivioRecurrenceData. A localized display text is also built from them.
 */
using System;
using System.Text;
using DevExpress.XtraScheduler;
using VELTETOR.Enterprise.Persistent.Impl.Localization;

namespace VELTETOR.Enterprise.BusinessModelling.Scheduling;

public class ElrivioYearlyAdvancedRecurrenceInfo : ElrivioRecurrenceInfo
{
    public override ElrivioRecurrenceType Type => ElrivioRecurrenceType.Yearly;

    public RecurrenceWeekDay WeekDay { get; private set; }
    public RecurrenceWeekOfMonth WeekOfMonth { get; private set; }

    public ElrivioMonth Month { get; private set; }

    public ElrivioYearlyAdvancedRecurrenceInfo(RecurrenceWeekOfMonth weekOfMonth, RecurrenceWeekDay weekDay, ElrivioMonth month,
        ushort periodicity, DateTime start, DateTime? end = null)
        : base(periodicity, start, end)
    {
        WeekDay = weekDay;
        WeekOfMonth = weekOfMonth;
        Month = month;
    }

    public ElrivioYearlyAdvancedRecurrenceInfo(IElrivioRecurrenceData data)
        : base(data)
    {
    }

    public ElrivioYearlyAdvancedRecurrenceInfo(RecurrenceOptions options)
        : base(options)
    {
    }

    protected override void UpdateByOptions(RecurrenceOptions options)
    {
        // The base values are updated first, and then this class reads its own three fields from
        // the same options.
        base.UpdateByOptions(options);

        // The options hold week days as a set, and ToRecurrence converts them to this class's
        // single RecurrenceWeekDay value.
        WeekDay = options.WeekDays.ToRecurrence();
        WeekOfMonth = options.WeekOfMonth.ToRecurrence();
        Month = options.Month;
    }

    protected override void FillDevExpressRecurrenceInfo(RecurrenceInfo info)
    {
        // The DevExpress month is the integer value of ElrivioMonth.
        info.Month = Convert.ToInt32(Month);
        info.WeekOfMonth = WeekOfMonth.ToDevExpress();
        info.WeekDays = WeekDay.ToDevExpress();
    }

    protected override void FillElrivioRecurrenceDataCore(IElrivioRecurrenceData recurrenceData)
    {
        recurrenceData.Month = Month;
        // The stored data takes the ESENT form of the week and weekday values, while the
        // DevExpress fill above uses the DevExpress form.
        recurrenceData.WeekOfMonth = WeekOfMonth.ToESENT();
        recurrenceData.WeekDays = WeekDay.ToESENT();
    }

    protected override string ToDisplayNameCore()
    {
        // The capacity of 100 is only an initial size, and the builder grows if the localized text
        // is longer.
        StringBuilder sb = new(100);

        //Every first Monday of April
        string weekOfMonthAndWeekDay = RecurrenceLocalizationHelper.GetWeekOfMonthAndWeekDayText(WeekOfMonth, WeekDay);
        sb.Append(weekOfMonthAndWeekDay);
        sb.Append(' ');

        string ofMonth = RecurrenceLocalizationHelper.GetOfMonthTranslation(Month);
        // The periodicity text below is added right after the month text, and no separator is
        // inserted here.
        sb.Append(ofMonth);

        // The periodicity picks one of three phrases: 1 gives the plain yearly phrase, 2 to 4 give
        // one plural form, and anything else gives the other plural form. For example, a
        // periodicity of 3 formats the less-than-5 resource with 3. A periodicity of 0 also falls
        // through to the last branch.
        if (Periodicity == 1)
        {
            sb.Append(LocalizationResource.EveryYearSimple);
        }
        else if (Periodicity > 1 && Periodicity < 5)
        {
            sb.AppendFormat(LocalizationResource.EveryXYearsLessThen5Simple, Periodicity);
        }
        else
        {
            sb.AppendFormat(LocalizationResource.EveryXYearsMoreThan4Simple, Periodicity);
        }

        return sb.ToString();
    }
}
