using DevExpress.XtraScheduler;
using VELTETOR.Enterprise.Persistent.Impl.Localization;
using System;

namespace VELTETOR.Enterprise.BusinessModelling.Scheduling;

/// <summary>
/// Predstavlja informacije o ponavljanju neke instance planik na mesecnoj skali - osnovni tip.
/// </summary>
public class ElrivioMonthlyBasicRecurrenceInfo : ElrivioRecurrenceInfo
{
    /// <summary>
    /// Dobavlja tip rekurentnosti.
    /// </summary>
    public override ElrivioRecurrenceType Type { get { return ElrivioRecurrenceType.Monthly; } }

    /// <summary>
    /// Dobavlja broj dana u mesecu.
    /// </summary>
    public ushort DayNumber { get; private set; }

    /// <summary>
    /// Inicijalizuje novu instancu klase <see cref="ElrivioMonthlyBasicRecurrenceInfo"/> na osnovu datih parametara
    /// </summary>
    /// <param name="dayNumber">Broj dana u mesecu [1-31]</param>
    /// <param name="periodicity">Periocidnost u mesecima</param>
    /// <param name="start">Pocetni datum ponavljanja.</param>
    /// <param name="end">Krajnji datum ponavljanja.</param>
    public ElrivioMonthlyBasicRecurrenceInfo(ushort dayNumber, ushort periodicity, DateTime start, DateTime? end = null)
        : base(periodicity, start, end)
    {
        // The day number is clamped here, so the constructor never stores 0 or anything above 31.
        SetDayNumber(dayNumber);
    }

    /// <summary>
    /// Inicijalizuje novu instancu klase <see cref="ElrivioMonthlyBasicRecurrenceInfo"/> na osnovu datih parametara
    /// </summary>
    public ElrivioMonthlyBasicRecurrenceInfo(IElrivioRecurrenceData data)
        : base(data)
    {
    }

    /// <summary>
    /// Inicijalizuje novu instancu klase <see cref="ElrivioMonthlyBasicRecurrenceInfo"/> na osnovu datih parametara
    /// </summary>
    public ElrivioMonthlyBasicRecurrenceInfo(RecurrenceOptions options)
        : base(options)
    {
    }

    protected override void UpdateByOptions(RecurrenceOptions options)
    {
        base.UpdateByOptions(options);
        // The day number from options goes through the same clamp as the constructor, after the
        // base values are applied.
        SetDayNumber(options.DayNumber);
    }

    private void SetDayNumber(ushort dayNumber)
    {
        // Zero becomes 1, and values above 31 become 31. For example, 0 gives 1, 45 gives 31 and
        // 15 stays 15. A 31 is still stored for shorter months.
        DayNumber = dayNumber == 0 ? (ushort)1 : (dayNumber > 31 ? (ushort)31 : dayNumber);
    }

    /// <summary>
    /// Popunjava proizvoljnu instancu klase <see cref="RecurrenceInfo"/> vrednostima trenutne instance ove klase.
    /// </summary>
    /// <param name="info">Instanca klase iz DeovExpress-a koja se popunjava vrednostima</param>
    protected override void FillDevExpressRecurrenceInfo(RecurrenceInfo info)
    {
        info.DayNumber = DayNumber;
        // WeekOfMonth None marks this as a day-number monthly rule, as opposed to the
        // week-of-month form used by the advanced rule.
        info.WeekOfMonth = WeekOfMonth.None;
    }

    /// <summary>
    /// Popunjava proizvoljnu instancu klase <see cref="IElrivioRecurrenceData"/> vrednostima trenutne instance ove klase.
    /// </summary>
    /// <param name="recurrenceData">Instanca koja se popunjava vrednostima</param>
    protected override void FillElrivioRecurrenceDataCore(IElrivioRecurrenceData recurrenceData)
    {
        recurrenceData.DayNumber = DayNumber;
        // The stored data is likewise cleared of week-of-month, so it reloads as the basic monthly
        // type.
        recurrenceData.WeekOfMonth = ElrivioWeekOfMonth.None;
    }

    /// <summary>
    /// Vraca string koji se koristi za prikazivanje u GUI-ju
    /// </summary>
    protected override string ToDisplayNameCore()
    {
        System.Text.StringBuilder sb = new(50);

        // The day number is formatted first, then a space, then the every-month or every-N-months
        // text.
        sb.AppendFormat(LocalizationResource.MonthlyBasicDay, DayNumber);
        sb.Append(' ');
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
