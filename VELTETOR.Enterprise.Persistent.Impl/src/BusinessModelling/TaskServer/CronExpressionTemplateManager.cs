/*
 * Builds the catalogue of predefined Quartz cron schedules offered as templates, each with a
 * localized display name, an interval group and a sort index. GetTemplates resolves the language
 * and lets a CustomGetTemplates handler supply a whole list instead. Otherwise it builds the
 * built-in list through GetTemplatesCore and passes it to CustomizeTemplates for editing.
 * GetTemplatesCore switches the shared LocalizationResource culture under a static lock, drains
 * six per-interval iterators in a fixed order, then restores the culture. Each iterator numbers
 * its templates from a base of the interval value times 1000, in steps of 10, jumping to set
 * offsets for sub-groups.
 */
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Persistent.Impl.Localization;
using VELTETOR.Enterprise.Xpo;
using System.ComponentModel;
using System.Globalization;

namespace VELTETOR.Enterprise.BusinessModelling.TaskServer;

public static class CronExpressionTemplateManager
{
    /// <summary>
    /// Raised before the built-in list is built, with a null sender and only LanguageCode set. A
    /// handler that assigns a non-null Templates list replaces the whole result, and
    /// CustomizeTemplates is then not raised.
    /// </summary>
    public static event EventHandler<CronExpressionTemplateCustomArgs>? CustomGetTemplates;

    /// <summary>
    /// Raised after the built-in list is built, with that list in Templates. Handlers may edit it
    /// in place or assign another list; assigning null yields an empty result.
    /// </summary>
    public static event EventHandler<CronExpressionTemplateCustomArgs>? CustomizeTemplates;

    // Serializes the swap and restore of the shared localization culture.
    private static readonly object CultureLock = new();

    /// <summary>
    /// Returns the template list for a language, defaulting to the local language code when none is
    /// given. Unless a CustomGetTemplates handler supplies the list, each call builds new template
    /// objects against the given session.
    /// </summary>
    public static List<CronExpressionTemplate> GetTemplates(IElrivioSession session, string? languageCode = null)
    {
        languageCode ??= XpoCache.Localization.LocalLanguageCode;

        if (CustomGetTemplates != null)
        {
            var args = new CronExpressionTemplateCustomArgs
            {
                LanguageCode = languageCode,
            };
            // Handlers run in subscription order on one shared args object, so a later handler
            // sees any Templates value set by an earlier one.
            CustomGetTemplates(null, args);
            if (args.Templates != null)
            {
                return args.Templates;
            }
        }

        var templates = GetTemplatesCore(session, languageCode);

        if (CustomizeTemplates != null)
        {
            var args = new CronExpressionTemplateCustomArgs
            {
                Templates = templates,
                LanguageCode = languageCode,
            };
            CustomizeTemplates(null, args);
            // A handler that sets Templates to null leaves an empty list rather than null.
            // Together with the non-null checks above, this means this method never returns null.
            templates = args.Templates ?? [];
        }

        return templates;
    }

    private static List<CronExpressionTemplate> GetTemplatesCore(IElrivioSession session, string languageCode)
    {
        CultureInfo? cultureInfo = null;
        // The culture is swapped only when the requested code differs from the local one; for the
        // local code the current LocalizationResource culture is used as is. GetCultureInfo throws
        // CultureNotFoundException for an unknown name, and does so before the lock is taken.
        if (XpoCache.Localization.LocalLanguageCode != languageCode)
        {
            cultureInfo = CultureInfo.GetCultureInfo(languageCode);
        }

        lock (CultureLock)
        {
            // Saved so the finally block can put back whatever culture was active, even if a
            // template constructor throws partway through the list.
            var defaultCulture = LocalizationResource.Culture;
            try
            {
                if (cultureInfo != null)
                {
                    LocalizationResource.Culture = cultureInfo;
                }

                List<CronExpressionTemplate> templates = [];

                // AddRange enumerates each lazy iterator right here, inside the lock, so every
                // LocalizationResource lookup happens under the swapped culture. Returning the
                // iterators unenumerated would read the names after the culture is restored. The
                // call order fixes the list order: seconds, minutes, hours, days, weeks, months.
                templates.AddRange(GetTemplatesForSeconds(session));
                templates.AddRange(GetTemplatesForMinutes(session));
                templates.AddRange(GetTemplatesForHours(session));
                templates.AddRange(GetTemplatesForDays(session));
                templates.AddRange(GetTemplatesForWeeks(session));
                templates.AddRange(GetTemplatesForMonths(session));

                return templates;
            }
            finally
            {
                if (cultureInfo != null)
                {
                    LocalizationResource.Culture = defaultCulture;
                }
            }
        }
    }

    private static int GetIntervalOrderIndex(QuartzInterval interval)
    {
        // Gives each interval its own band of 1000 sort indexes. For example, an interval whose
        // underlying value is 2 starts at 2000. The largest offset used below is 880, in the month
        // band, so no band spills into the next one.
        return Convert.ToInt32(interval) * 1000;
    }

    private static IEnumerable<CronExpressionTemplate> GetTemplatesForSeconds(IElrivioSession session)
    {
        var interval = QuartzInterval.Seconds;
        int orderIndex = GetIntervalOrderIndex(interval);
        // Uses the seconds-first, seven-field Quartz syntax. 0/N in the seconds field fires at
        // second 0 and then every N seconds within the minute. The first template takes the band
        // base, and the tenth takes base plus 90.
        var everySecond = Template("0/1 * * ? * * *", LocalizationResource.EverySecond);
        yield return everySecond;
        yield return Template("0/2 * * ? * * *", LocalizationResource.Every2Seconds);
        yield return Template("0/3 * * ? * * *", LocalizationResource.Every3Seconds);
        yield return Template("0/4 * * ? * * *", LocalizationResource.Every4Seconds);
        yield return Template("0/5 * * ? * * *", LocalizationResource.Every5Seconds);
        yield return Template("0/10 * * ? * * *", LocalizationResource.Every10Seconds);
        yield return Template("0/15 * * ? * * *", LocalizationResource.Every15Seconds);
        yield return Template("0/20 * * ? * * *", LocalizationResource.Every20Seconds);
        yield return Template("0/30 * * ? * * *", LocalizationResource.Every30Seconds);
        yield return Template("0/45 * * ? * * *", LocalizationResource.Every45Seconds);

        yield break;

        // Local function shared by all the yields. It captures orderIndex, so each call stamps the
        // current value and then advances it by 10; the resulting sequence depends on the order of
        // the calls above.
        CronExpressionTemplate Template(string expression, [Localizable(true)] string name)
        {
            var template = new CronExpressionTemplate(session, name, expression, interval, orderIndex);
            orderIndex += 10;
            return template;
        }
    }

    private static IEnumerable<CronExpressionTemplate> GetTemplatesForMinutes(IElrivioSession session)
    {
        var interval = QuartzInterval.Minutes;
        int orderIndex = GetIntervalOrderIndex(interval);
        // Uses 0/N in the minutes field with second 0. 1/1 in the day-of-month field means every
        // day, and ? leaves day-of-week unspecified, as Quartz requires when day-of-month is set.
        var everyMinute = Template("0 0/1 * 1/1 * ? *", LocalizationResource.EveryMinute);
        yield return everyMinute;
        yield return Template("0 0/2 * 1/1 * ? *", LocalizationResource.Every2Minutes);
        yield return Template("0 0/3 * 1/1 * ? *", LocalizationResource.Every3Minutes);
        yield return Template("0 0/4 * 1/1 * ? *", LocalizationResource.Every4Minutes);
        yield return Template("0 0/5 * 1/1 * ? *", LocalizationResource.Every5Minutes);
        yield return Template("0 0/10 * 1/1 * ? *", LocalizationResource.Every10Minutes);
        yield return Template("0 0/15 * 1/1 * ? *", LocalizationResource.Every15Minutes);
        yield return Template("0 0/20 * 1/1 * ? *", LocalizationResource.Every20Minutes);
        yield return Template("0 0/30 * 1/1 * ? *", LocalizationResource.Every30Minutes);
        yield return Template("0 0/45 * 1/1 * ? *", LocalizationResource.Every45Minutes);

        yield break;

        CronExpressionTemplate Template(string expression, [Localizable(true)] string name)
        {
            var template = new CronExpressionTemplate(session, name, expression, interval, orderIndex);
            orderIndex += 10;
            return template;
        }
    }

    private static IEnumerable<CronExpressionTemplate> GetTemplatesForHours(IElrivioSession session)
    {
        var interval = QuartzInterval.Hours;
        int orderIndex = GetIntervalOrderIndex(interval);
        // Seven templates with indexes from base to base plus 60, each firing at minute 0 of every
        // matching hour.
        var everyHour = Template("0 0 0/1 1/1 * ? *", LocalizationResource.EveryHour);
        yield return everyHour;
        yield return Template("0 0 0/2 1/1 * ? *", LocalizationResource.Every2Hours);
        yield return Template("0 0 0/3 1/1 * ? *", LocalizationResource.Every3Hours);
        yield return Template("0 0 0/4 1/1 * ? *", LocalizationResource.Every4Hours);
        yield return Template("0 0 0/6 1/1 * ? *", LocalizationResource.Every6Hours);
        yield return Template("0 0 0/12 1/1 * ? *", LocalizationResource.Every12Hours);
        yield return Template("0 0 0/18 1/1 * ? *", LocalizationResource.Every18Hours);

        yield break;

        CronExpressionTemplate Template(string expression, [Localizable(true)] string name)
        {
            var template = new CronExpressionTemplate(session, name, expression, interval, orderIndex);
            orderIndex += 10;
            return template;
        }
    }

    private static IEnumerable<CronExpressionTemplate> GetTemplatesForDays(IElrivioSession session)
    {
        var interval = QuartzInterval.Days;
        int orderIndex = GetIntervalOrderIndex(interval);
        // The eight daily templates take indexes from base to base plus 70.
        var everyDayAtMidnight = Template("0 0 0 1/1 * ? *", LocalizationResource.EveryDayAtMidnight);
        yield return everyDayAtMidnight;
        yield return Template("0 0 3 1/1 * ? *", LocalizationResource.EveryDayAt3AM);
        yield return Template("0 0 6 1/1 * ? *", LocalizationResource.EveryDayAt6AM);
        yield return Template("0 0 9 1/1 * ? *", LocalizationResource.EveryDayAt9AM);
        yield return Template("0 0 12 1/1 * ? *", LocalizationResource.EveryDayAtNoon);
        yield return Template("0 0 15 1/1 * ? *", LocalizationResource.EveryDayAt3PM);
        yield return Template("0 0 18 1/1 * ? *", LocalizationResource.EveryDayAt6PM);
        yield return Template("0 0 21 1/1 * ? *", LocalizationResource.EveryDayAt9PM);

        // Resetting to base plus 500 starts the working-day group in its own sub-range, base+500
        // to base+570. Sorting keeps it after the daily group as long as that group stays within
        // 50 entries.
        orderIndex = GetIntervalOrderIndex(interval) + 500;
        // Day-of-month is ? here because day-of-week carries the Monday to Friday list.
        yield return Template("0 0 0 ? * MON,TUE,WED,THU,FRI *", LocalizationResource.EveryWorkingDayAtMidnight);
        yield return Template("0 0 3 ? * MON,TUE,WED,THU,FRI *", LocalizationResource.EveryWorkingDayAt3AM);
        yield return Template("0 0 6 ? * MON,TUE,WED,THU,FRI *", LocalizationResource.EveryWorkingDayAt6AM);
        yield return Template("0 0 9 ? * MON,TUE,WED,THU,FRI *", LocalizationResource.EveryWorkingDayAt9AM);
        yield return Template("0 0 12 ? * MON,TUE,WED,THU,FRI *", LocalizationResource.EveryWorkingDayAtNoon);
        yield return Template("0 0 15 ? * MON,TUE,WED,THU,FRI *", LocalizationResource.EveryWorkingDayAt3PM);
        yield return Template("0 0 18 ? * MON,TUE,WED,THU,FRI *", LocalizationResource.EveryWorkingDayAt6PM);
        yield return Template("0 0 21 ? * MON,TUE,WED,THU,FRI *", LocalizationResource.EveryWorkingDayAt9PM);

        yield break;

        CronExpressionTemplate Template(string expression, [Localizable(true)] string name)
        {
            var template = new CronExpressionTemplate(session, name, expression, interval, orderIndex);
            orderIndex += 10;
            return template;
        }
    }

    private static IEnumerable<CronExpressionTemplate> GetTemplatesForWeeks(IElrivioSession session)
    {
        var interval = QuartzInterval.Weeks;
        int orderIndex = GetIntervalOrderIndex(interval);
        // Monday's eight templates use indexes from base to base plus 70.
        var everyMondayAtMidnight = Template("0 0 0 ? * MON *", LocalizationResource.EveryMondayAtMidnight);
        yield return everyMondayAtMidnight;
        yield return Template("0 0 3 ? * MON *", LocalizationResource.EveryMondayAt3AM);
        yield return Template("0 0 6 ? * MON *", LocalizationResource.EveryMondayAt6AM);
        yield return Template("0 0 9 ? * MON *", LocalizationResource.EveryMondayAt9AM);
        yield return Template("0 0 12 ? * MON *", LocalizationResource.EveryMondayAtNoon);
        yield return Template("0 0 15 ? * MON *", LocalizationResource.EveryMondayAt3PM);
        yield return Template("0 0 18 ? * MON *", LocalizationResource.EveryMondayAt6PM);
        yield return Template("0 0 21 ? * MON *", LocalizationResource.EveryMondayAt9PM);

        // Each weekday starts 150 after the previous one: Tuesday at base+150, Wednesday at +300,
        // Thursday at +450 and Friday at +600. Each spans eight steps of 10, so every day has room
        // for up to 15 entries before reaching the next.
        orderIndex = GetIntervalOrderIndex(interval) + 150;
        yield return Template("0 0 0 ? * TUE *", LocalizationResource.EveryTuesdayAtMidnight);
        yield return Template("0 0 3 ? * TUE *", LocalizationResource.EveryTuesdayAt3AM);
        yield return Template("0 0 6 ? * TUE *", LocalizationResource.EveryTuesdayAt6AM);
        yield return Template("0 0 9 ? * TUE *", LocalizationResource.EveryTuesdayAt9AM);
        yield return Template("0 0 12 ? * TUE *", LocalizationResource.EveryTuesdayAtNoon);
        yield return Template("0 0 15 ? * TUE *", LocalizationResource.EveryTuesdayAt3PM);
        yield return Template("0 0 18 ? * TUE *", LocalizationResource.EveryTuesdayAt6PM);
        yield return Template("0 0 21 ? * TUE *", LocalizationResource.EveryTuesdayAt9PM);

        orderIndex = GetIntervalOrderIndex(interval) + 300;
        yield return Template("0 0 0 ? * WED *", LocalizationResource.EveryWednesdayAtMidnight);
        yield return Template("0 0 3 ? * WED *", LocalizationResource.EveryWednesdayAt3AM);
        yield return Template("0 0 6 ? * WED *", LocalizationResource.EveryWednesdayAt6AM);
        yield return Template("0 0 9 ? * WED *", LocalizationResource.EveryWednesdayAt9AM);
        yield return Template("0 0 12 ? * WED *", LocalizationResource.EveryWednesdayAtNoon);
        yield return Template("0 0 15 ? * WED *", LocalizationResource.EveryWednesdayAt3PM);
        yield return Template("0 0 18 ? * WED *", LocalizationResource.EveryWednesdayAt6PM);
        yield return Template("0 0 21 ? * WED *", LocalizationResource.EveryWednesdayAt9PM);

        orderIndex = GetIntervalOrderIndex(interval) + 450;
        yield return Template("0 0 0 ? * THU *", LocalizationResource.EveryThursdayAtMidnight);
        yield return Template("0 0 3 ? * THU *", LocalizationResource.EveryThursdayAt3AM);
        yield return Template("0 0 6 ? * THU *", LocalizationResource.EveryThursdayAt6AM);
        yield return Template("0 0 9 ? * THU *", LocalizationResource.EveryThursdayAt9AM);
        yield return Template("0 0 12 ? * THU *", LocalizationResource.EveryThursdayAtNoon);
        yield return Template("0 0 15 ? * THU *", LocalizationResource.EveryThursdayAt3PM);
        yield return Template("0 0 18 ? * THU *", LocalizationResource.EveryThursdayAt6PM);
        yield return Template("0 0 21 ? * THU *", LocalizationResource.EveryThursdayAt9PM);

        orderIndex = GetIntervalOrderIndex(interval) + 600;
        yield return Template("0 0 0 ? * FRI *", LocalizationResource.EveryFridayAtMidnight);
        yield return Template("0 0 3 ? * FRI *", LocalizationResource.EveryFridayAt3AM);
        yield return Template("0 0 6 ? * FRI *", LocalizationResource.EveryFridayAt6AM);
        yield return Template("0 0 9 ? * FRI *", LocalizationResource.EveryFridayAt9AM);
        yield return Template("0 0 12 ? * FRI *", LocalizationResource.EveryFridayAtNoon);
        yield return Template("0 0 15 ? * FRI *", LocalizationResource.EveryFridayAt3PM);
        yield return Template("0 0 18 ? * FRI *", LocalizationResource.EveryFridayAt6PM);
        yield return Template("0 0 21 ? * FRI *", LocalizationResource.EveryFridayAt9PM);

        yield break;

        // Same counter pattern as the other iterators. The resets above overwrite the captured
        // orderIndex, which this function then advances.
        CronExpressionTemplate Template(string expression, [Localizable(true)] string name)
        {
            var template = new CronExpressionTemplate(session, name, expression, interval, orderIndex);
            orderIndex += 10;
            return template;
        }
    }

    private static IEnumerable<CronExpressionTemplate> GetTemplatesForMonths(IElrivioSession session)
    {
        var interval = QuartzInterval.Months;
        int orderIndex = GetIntervalOrderIndex(interval);
        // Day-of-month 1 with month 1/1 fires on the first of every month; this group uses indexes
        // from base to base+70.
        var firstDayOfTheMonthAtMidnight = Template("0 0 0 1 1/1 ? *", LocalizationResource.FirstDayOfTheMonthAtMidnight);
        yield return firstDayOfTheMonthAtMidnight;
        yield return Template("0 0 3 1 1/1 ? *", LocalizationResource.FirstDayOfTheMonth3AM);
        yield return Template("0 0 6 1 1/1 ? *", LocalizationResource.FirstDayOfTheMonth6AM);
        yield return Template("0 0 9 1 1/1 ? *", LocalizationResource.FirstDayOfTheMonth9AM);
        yield return Template("0 0 12 1 1/1 ? *", LocalizationResource.FirstDayOfTheMonthAtNoon);
        yield return Template("0 0 15 1 1/1 ? *", LocalizationResource.FirstDayOfTheMonth3PM);
        yield return Template("0 0 18 1 1/1 ? *", LocalizationResource.FirstDayOfTheMonth6PM);
        yield return Template("0 0 21 1 1/1 ? *", LocalizationResource.FirstDayOfTheMonth9PM);

        // The last-day group starts at base+800 and holds nine entries, ending at base+880, still
        // inside the 1000 band.
        orderIndex = GetIntervalOrderIndex(interval) + 800;
        // L in the day-of-month field is the Quartz last-day-of-month marker, so the date follows
        // each month's length.
        yield return Template("0 0 0 L * ? *", LocalizationResource.LastDayOfTheMonthAtMidnight);
        yield return Template("0 0 3 L * ? *", LocalizationResource.LastDayOfTheMonth3AM);
        yield return Template("0 0 6 L * ? *", LocalizationResource.LastDayOfTheMonth6AM);
        yield return Template("0 0 9 L * ? *", LocalizationResource.LastDayOfTheMonth9AM);
        yield return Template("0 0 12 L * ? *", LocalizationResource.LastDayOfTheMonthAtNoon);
        yield return Template("0 0 15 L * ? *", LocalizationResource.LastDayOfTheMonth3PM);
        yield return Template("0 0 18 L * ? *", LocalizationResource.LastDayOfTheMonth6PM);
        yield return Template("0 0 21 L * ? *", LocalizationResource.LastDayOfTheMonth9PM);
        // Fires at 23:59:59 on the last day, the final second of the month.
        yield return Template("59 59 23 L * ? *", LocalizationResource.LastDayOfTheMonthBeforeMidnight);

        yield break;

        // Builds each month template with the captured session and the Months interval, then moves
        // the shared counter on by 10.
        CronExpressionTemplate Template(string expression, [Localizable(true)] string name)
        {
            var template = new CronExpressionTemplate(session, name, expression, interval, orderIndex);
            orderIndex += 10;
            return template;
        }
    }
}
