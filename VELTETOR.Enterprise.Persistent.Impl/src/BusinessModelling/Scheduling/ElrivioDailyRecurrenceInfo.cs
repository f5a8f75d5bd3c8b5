using DevExpress.XtraScheduler;
using VELTETOR.Enterprise.Persistent.Impl.Localization;
using VELTETOR.Utils;
using System;

namespace VELTETOR.Enterprise.BusinessModelling.Scheduling;

/// <summary>
/// Predstavlja informacije o ponavljanju neke instance planik na dnevnoj skali.
/// </summary>
public class ElrivioDailyRecurrenceInfo : ElrivioRecurrenceInfo
{
    /// <summary>
    /// Dobavlja tip rekurentnosti. U ovom slucaju to je <see cref="ElrivioRecurrenceType.Daily"/>.
    /// </summary>
    public override ElrivioRecurrenceType Type { get { return ElrivioRecurrenceType.Daily; } }

    /// <summary>
    /// Dobavlja ili postavlja mod u okviru dnevne rekurentnosti <see cref="RecurrenceTypeDailyMode"/>.
    /// </summary>
    public RecurrenceTypeDailyMode Mode { get; private set; }

    /// <summary>
    /// Inicijalizuje novu instancu klase <see cref="ElrivioDailyRecurrenceInfo"/> na osnovu datih parametara
    /// </summary>
    /// <param name="mode">Mod u okviru dnevne rekurentnosti <see cref="RecurrenceTypeDailyMode"/>.</param>
    /// <param name="periodicity">Periodicnost u danima.</param>
    /// <param name="start">Pocetni datum ponavljanja.</param>
    /// <param name="end">Krajnji datum ponavljanja.</param>
    public ElrivioDailyRecurrenceInfo(RecurrenceTypeDailyMode mode, ushort periodicity, DateTime start, DateTime? end = null)
        : base(periodicity, start, end)
    {
        // Every nonzero mode (work days, weekend days) forces Periodicity to 1, whatever was
        // passed in. Only the default mode keeps the given periodicity.
        Mode = mode;
        //Moguce vrednosti za dnevnu periodicnost trenutno su: ponovi svaki dan, svaki puta kada je radni dan, svaki put kada je vikend
        //Ovde se to radi da bi u slucajevima kada se nece unositi periodicnost na GUI-ju mogli da se smoste uneti vrednosti koje nisu nula - zbog validacije kada se inicijalizuje GUI
        if (mode > 0)
            Periodicity = 1;
    }

    /// <summary>
    /// Inicijalizuje novu instancu klase <see cref="ElrivioDailyRecurrenceInfo"/> na osnovu datih parametara
    /// </summary>
    public ElrivioDailyRecurrenceInfo(IElrivioRecurrenceData data)
        : base(data)
    {
    }

    /// <summary>
    /// Inicijalizuje novu instancu klase
    /// </summary>
    public ElrivioDailyRecurrenceInfo(RecurrenceOptions options)
        : base(options)
    {
    }

    /// <summary>
    /// The base options are applied first, so Periodicity set here overrides the value the base
    /// took from options.
    /// </summary>
    protected override void UpdateByOptions(RecurrenceOptions options)
    {
        base.UpdateByOptions(options);
        // WeekDays is compared for equality, not as flags. Any combination other than exactly
        // weekend days or exactly work days falls back to Default mode and keeps the periodicity
        // from options.
        if (options.WeekDays == ElrivioWeekDays.WeekendDays)
        {
            Mode = RecurrenceTypeDailyMode.WeekendDays;
            Periodicity = 1;
        }
        else if (options.WeekDays == ElrivioWeekDays.WorkDays)
        {
            Mode = RecurrenceTypeDailyMode.WorkDays;
            Periodicity = 1;
        }
        else
        {
            Mode = RecurrenceTypeDailyMode.Default;
        }
    }

    /// <summary>
    /// Popunjava proizvoljnu instancu klase <see cref="RecurrenceInfo"/> vrednostima trenutne instance ove klase.
    /// </summary>
    /// <param name="info">Instanca klase iz DeovExpress-a koja se popunjava vrednostima</param>
    protected override void FillDevExpressRecurrenceInfo(RecurrenceInfo info)
    {
        // This mirrors the constructor rule. In a nonzero mode the DevExpress info is given
        // Periodicity 1 even if the property holds something else.
        if (Mode > 0)
            info.Periodicity = 1;
        // Each mode maps one to one onto a DevExpress WeekDays value. An unknown mode value throws
        // instead of defaulting.
        info.WeekDays = Mode switch
        {
            RecurrenceTypeDailyMode.Default => WeekDays.EveryDay,
            RecurrenceTypeDailyMode.WorkDays => WeekDays.WorkDays,
            RecurrenceTypeDailyMode.WeekendDays => WeekDays.WeekendDays,
            _ => throw ElrivioNotSupportedException.Create(Mode),
        };
    }

    /// <summary>
    /// Popunjava proizvoljnu instancu klase <see cref="IElrivioRecurrenceData"/> vrednostima trenutne instance ove klase.
    /// </summary>
    /// <param name="recurrenceData">Instanca koja se popunjava vrednostima</param>
    protected override void FillElrivioRecurrenceDataCore(IElrivioRecurrenceData recurrenceData)
    {
        // The same Periodicity 1 rule is applied to the stored data, so the saved record and the
        // DevExpress info agree.
        if (Mode > 0)
            recurrenceData.Periodicity = 1;
        recurrenceData.WeekDays = Mode switch
        {
            RecurrenceTypeDailyMode.Default => ElrivioWeekDays.EveryDay,
            RecurrenceTypeDailyMode.WorkDays => ElrivioWeekDays.WorkDays,
            RecurrenceTypeDailyMode.WeekendDays => ElrivioWeekDays.WeekendDays,
            _ => throw ElrivioNotSupportedException.Create(Mode),
        };
    }

    /// <summary>
    /// Dobavlja vrednost koja se koristi za prikazivanje u okviru GUI-ja. Ova operacija je "virtuelna" i moze biti redefinisana od strane izvedene klase.
    /// </summary>
    protected override string ToDisplayNameCore()
    {
        // Work-day and weekend modes return fixed texts, and periodicity is ignored for them.
        if (Mode == RecurrenceTypeDailyMode.WeekendDays)
            return LocalizationResource.EveryWeekendDay;
        if (Mode == RecurrenceTypeDailyMode.WorkDays)
            return LocalizationResource.EveryWorkday;

        System.Text.StringBuilder sb = new(50);

        // Periodicity 1 has its own text. Values 2 to 4 and values from 5 up use separate format
        // strings, for example 3 gives DailyPeriodicityLessThan5 and 7 gives
        // DailyPeriodicity5AndMore. A periodicity of 0 falls into the 5-and-more branch.
        if (Periodicity == 1)
        {
            sb.Append(LocalizationResource.EveryDay);
        }
        else
        {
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

        return sb.ToString();
    }
}
