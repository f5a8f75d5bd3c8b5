using DevExpress.XtraScheduler;
using VELTETOR.Enterprise.Persistent.Impl.Localization;
using System;

namespace VELTETOR.Enterprise.BusinessModelling.Scheduling;

/// <summary>
/// Predstavlja informacije o ponavljanju neke instance planik na mesecnoj skali - napredni tip.
/// </summary>
public class ElrivioMonthlyAdvancedRecurrenceInfo : ElrivioRecurrenceInfo
{
    /// <summary>
    /// Dobavlja tip rekurentnosti.
    /// </summary>
    public override ElrivioRecurrenceType Type { get { return ElrivioRecurrenceType.Monthly; } }

    /// <summary>
    /// Dobavlja vrednost za dan u nedelji.
    /// </summary>
    public RecurrenceWeekDay WeekDay { get; private set; }

    /// <summary>
    /// Dobavlja vrednost za koja nedelja u mesecu.
    /// </summary>
    public RecurrenceWeekOfMonth WeekOfMonth { get; private set; }


    /// <summary>
    /// Inicijalizuje novu instancu klase <see cref="ElrivioMonthlyAdvancedRecurrenceInfo"/> na osnovu datih parametara
    /// </summary>
    /// <param name="weekOfMonth">Vrednost za koja nedelja u mesecu <see cref="RecurrenceWeekOfMonth"/>.</param>
    /// <param name="weekDay">Vrednost za dan u nedelji <see cref="RecurrenceWeekDay"/>.</param>
    /// <param name="periodicity">Periocidnost u mesecima</param>
    /// <param name="start">Pocetni datum ponavljanja.</param>
    /// <param name="end">Krajnji datum ponavljanja.</param>
    public ElrivioMonthlyAdvancedRecurrenceInfo(RecurrenceWeekOfMonth weekOfMonth, RecurrenceWeekDay weekDay, ushort periodicity, DateTime start, DateTime? end = null)
        : base(periodicity, start, end)
    {
        // Week-of-month and weekday are stored as given, without checks. Periodicity and dates are
        // handled by the base constructor.
        WeekOfMonth = weekOfMonth;
        WeekDay = weekDay;
    }

    /// <summary>
    /// Inicijalizuje novu instancu klase <see cref="ElrivioMonthlyAdvancedRecurrenceInfo"/> na osnovu datih parametara
    /// </summary>
    /// <param name="data">Informacije o ponavljanju</param>
    public ElrivioMonthlyAdvancedRecurrenceInfo(IElrivioRecurrenceData data)
        : base(data)
    {
    }

    /// <summary>
    /// Inicijalizuje novu instancu klase <see cref="ElrivioMonthlyAdvancedRecurrenceInfo"/> na osnovu datih parametara
    /// </summary>
    /// <param name="options">Opcije u vezi sa ponavljanjem</param>
    public ElrivioMonthlyAdvancedRecurrenceInfo(RecurrenceOptions options)
        : base(options)
    {
    }

    protected override void UpdateByOptions(RecurrenceOptions options)
    {
        // The base options are applied first. The weekday and week-of-month are then converted
        // from the options' own enum types.
        base.UpdateByOptions(options);
        WeekDay = options.WeekDays.ToRecurrence();
        WeekOfMonth = options.WeekOfMonth.ToRecurrence();
    }

    /// <summary>
    /// Popunjava proizvoljnu instancu klase <see cref="RecurrenceInfo"/> vrednostima trenutne instance ove klase.
    /// </summary>
    /// <param name="info">Instanca klase iz DeovExpress-a koja se popunjava vrednostima</param>
    protected override void FillDevExpressRecurrenceInfo(RecurrenceInfo info)
    {
        // The stored values are converted into DevExpress enums, so any value with no mapping
        // depends on ToDevExpress.
        info.WeekDays = WeekDay.ToDevExpress();
        info.WeekOfMonth = WeekOfMonth.ToDevExpress();
    }

    /// <summary>
    /// Popunjava proizvoljnu instancu klase <see cref="IElrivioRecurrenceData"/> vrednostima trenutne instance ove klase.
    /// </summary>
    /// <param name="recurrenceData">Instanca koja se popunjava vrednostima</param>
    protected override void FillElrivioRecurrenceDataCore(IElrivioRecurrenceData recurrenceData)
    {
        // The same pair is written to the stored data through the ToESENT conversions, to keep it
        // symmetric with the DevExpress fill.
        recurrenceData.WeekDays = WeekDay.ToESENT();
        recurrenceData.WeekOfMonth = WeekOfMonth.ToESENT();
    }

    protected override string ToDisplayNameCore()
    {
        System.Text.StringBuilder sb = new(50);

        // The week-of-month and weekday are rendered as a single phrase, followed by a space and
        // the month-periodicity text.
        var weekOfMonth = RecurrenceLocalizationHelper.GetWeekOfMonthAndWeekDayText(WeekOfMonth, WeekDay);
        sb.Append(weekOfMonth);
        sb.Append(' ');

        // Periodicity 1 uses a fixed text. Any other value, including 0, is formatted into
        // OfEvery0Months.
        if (Periodicity == 1)
        {
            sb.Append(LocalizationResource.OfEveryMonth);
        }
        else
        {
            sb.AppendFormat(LocalizationResource.OfEvery0Months, Periodicity);
        }

        return sb.ToString();
    }
}
