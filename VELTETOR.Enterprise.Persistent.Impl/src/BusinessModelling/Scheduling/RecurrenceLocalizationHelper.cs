/*
 * Turns yearly recurrence settings into localized display text by mapping enum values to
 * LocalizationResource strings. GetOfMonthTranslation handles the month part directly.
 * GetWeekOfMonthAndWeekDayText first picks one of five private methods by week of month, and that
 * method then picks a string by weekday. The class keeps no state and caches nothing: each call
 * reads the resource property on the spot, so calls can come in any order. Any value that no case
 * covers throws ElrivioNotSupportedException rather than falling back to other text.
 */
using VELTETOR.Enterprise.Persistent.Impl.Localization;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.Scheduling;

/// <summary>
/// Resolves the localized pieces of yearly recurrence display names. Each combination has its own
/// resource string, so word order and grammar can differ per language rather than being assembled
/// from separate words.
/// </summary>
public static class RecurrenceLocalizationHelper
{
    /// <summary>
    /// Returns the "of &lt;month&gt;" resource phrase used after the day or weekday text. Only the
    /// twelve named months are accepted; any other ElrivioMonth value throws ElrivioNotSupportedException
    /// instead of returning empty text.
    /// </summary>
    public static string GetOfMonthTranslation(ElrivioMonth value)
    {
        // Left unassigned on purpose: every case assigns it and the default throws, so C# definite
        // assignment proves it is set by the time of the return.
        string ofMonth;

        // An enum variable can hold an integer that matches no named member. Such a value lands in
        // the default branch just as an unlisted named member would.
        switch (value)
        {
            case ElrivioMonth.January:
                // Trace: ElrivioMonth.March skips the first two cases, assigns OfMarch, breaks and
                // returns that string unchanged.
                ofMonth = LocalizationResource.OfJanuary;
                break;
            case ElrivioMonth.February:
                ofMonth = LocalizationResource.OfFebruary;
                break;
            case ElrivioMonth.March:
                ofMonth = LocalizationResource.OfMarch;
                break;
            case ElrivioMonth.April:
                ofMonth = LocalizationResource.OfApril;
                break;
            case ElrivioMonth.May:
                ofMonth = LocalizationResource.OfMay;
                break;
            case ElrivioMonth.June:
                ofMonth = LocalizationResource.OfJune;
                break;
            case ElrivioMonth.July:
                ofMonth = LocalizationResource.OfJuly;
                break;
            case ElrivioMonth.August:
                ofMonth = LocalizationResource.OfAugust;
                break;
            case ElrivioMonth.September:
                ofMonth = LocalizationResource.OfSeptember;
                break;
            case ElrivioMonth.October:
                ofMonth = LocalizationResource.OfOctober;
                break;
            case ElrivioMonth.November:
                ofMonth = LocalizationResource.OfNovember;
                break;
            case ElrivioMonth.December:
                ofMonth = LocalizationResource.OfDecember;
                break;
            default:
                // Passes the rejected value itself to Create. Adding a month-like member to
                // ElrivioMonth without a case here makes every call with it throw.
                throw ElrivioNotSupportedException.Create(value);
        }

        // Reached only from one of the twelve assigning cases.
        return ofMonth;
    }

    /// <summary>
    /// Dispatches on the week of month, then on the weekday, to one resource string per pair. Any
    /// week-of-month outside First to Last, such as None, throws ElrivioNotSupportedException.
    /// </summary>
    public static string GetWeekOfMonthAndWeekDayText(RecurrenceWeekOfMonth weekOfMonth, RecurrenceWeekDay weekDay)
    {
        // Holds the weekday phrase chosen by the selected ordinal method; each call sets it
        // exactly once before the return.
        string result;

        // The week of month is checked before the weekday. A pair with an invalid ordinal
        // therefore throws here, whatever the weekday is.
        switch (weekOfMonth)
        {
            case RecurrenceWeekOfMonth.First:
                result = GetFirstWeekOfMonthAndWeekDayText(weekDay);
                break;
            case RecurrenceWeekOfMonth.Second:
                result = GetSecondWeekOfMonthAndWeekDayText(weekDay);
                break;
            case RecurrenceWeekOfMonth.Third:
                result = GetThirdWeekOfMonthAndWeekDayText(weekDay);
                break;
            case RecurrenceWeekOfMonth.Fourth:
                result = GetFourthWeekOfMonthAndWeekDayText(weekDay);
                break;
            // Kept apart from Fourth. In a month with five Fridays, Last and Fourth name different
            // dates, so the two need different text.
            case RecurrenceWeekOfMonth.Last:
                result = GetLastWeekOfMonthAndWeekDayText(weekDay);
                break;
            default:
                // Trace: (None, Monday) reaches this branch and throws for None; no weekday method
                // runs. A new ordinal needs a case here and its own weekday method.
                throw ElrivioNotSupportedException.Create(weekOfMonth);
        }

        // Returned as the resource gave it. No prefix or suffix is added here, so the caller joins
        // it with other pieces such as the month phrase.
        return result;
    }

    /// <summary>
    /// Maps each weekday option, including the Day, WorkDay and WeekendDay groupings, to its
    /// "first" phrase. Any other value throws.
    /// </summary>
    private static string GetFirstWeekOfMonthAndWeekDayText(RecurrenceWeekDay weekDay)
    {
        // Set by one of ten cases: seven named weekdays plus the Day, WorkDay and WeekendDay
        // groupings.
        string text;

        // The five ordinal methods list the same ten weekday values in the same order. A new
        // RecurrenceWeekDay member must be added to all five, or only the ordinals that lack it
        // will throw.
        switch (weekDay)
        {
            // Day is a grouping of its own and maps to its own resource, separate from any named
            // weekday.
            case RecurrenceWeekDay.Day:
                text = LocalizationResource.TheFirstDay;
                break;
            case RecurrenceWeekDay.Monday:
                text = LocalizationResource.TheFirstMonday;
                break;
            case RecurrenceWeekDay.Tuesday:
                text = LocalizationResource.TheFirstTuesday;
                break;
            case RecurrenceWeekDay.Wednesday:
                text = LocalizationResource.TheFirstWednesday;
                break;
            case RecurrenceWeekDay.Thursday:
                text = LocalizationResource.TheFirstThursday;
                break;
            case RecurrenceWeekDay.Friday:
                text = LocalizationResource.TheFirstFriday;
                break;
            case RecurrenceWeekDay.Saturday:
                text = LocalizationResource.TheFirstSaturday;
                break;
            case RecurrenceWeekDay.Sunday:
                text = LocalizationResource.TheFirstSunday;
                break;
            // The groupings get their own strings rather than being built from the weekday
            // entries, so a language can phrase them freely.
            case RecurrenceWeekDay.WorkDay:
                text = LocalizationResource.TheFirstWorkDay;
                break;
            case RecurrenceWeekDay.WeekendDay:
                text = LocalizationResource.TheFirstWeekendDay;
                break;
            default:
                // The week of month was already accepted, so the value reported here is always the
                // weekday.
                throw ElrivioNotSupportedException.Create(weekDay);
        }

        return text;
    }

    /// <summary>
    /// Same mapping as the first-week case, using the "third" resources.
    /// </summary>
    private static string GetThirdWeekOfMonthAndWeekDayText(RecurrenceWeekDay weekDay)
    {
        string text;

        // Trace: (Third, WorkDay) comes here through the dispatcher's Third case and returns
        // TheThirdWorkDay.
        switch (weekDay)
        {
            case RecurrenceWeekDay.Day:
                text = LocalizationResource.TheThirdDay;
                break;
            case RecurrenceWeekDay.Monday:
                text = LocalizationResource.TheThirdMonday;
                break;
            case RecurrenceWeekDay.Tuesday:
                text = LocalizationResource.TheThirdTuesday;
                break;
            case RecurrenceWeekDay.Wednesday:
                text = LocalizationResource.TheThirdWednesday;
                break;
            case RecurrenceWeekDay.Thursday:
                text = LocalizationResource.TheThirdThursday;
                break;
            case RecurrenceWeekDay.Friday:
                text = LocalizationResource.TheThirdFriday;
                break;
            case RecurrenceWeekDay.Saturday:
                text = LocalizationResource.TheThirdSaturday;
                break;
            case RecurrenceWeekDay.Sunday:
                text = LocalizationResource.TheThirdSunday;
                break;
            case RecurrenceWeekDay.WorkDay:
                text = LocalizationResource.TheThirdWorkDay;
                break;
            case RecurrenceWeekDay.WeekendDay:
                text = LocalizationResource.TheThirdWeekendDay;
                break;
            // Same rejection rule as the first-week method; only the ordinal in the resource names
            // differs.
            default:
                throw ElrivioNotSupportedException.Create(weekDay);
        }

        return text;
    }

    /// <summary>
    /// Same mapping for the last occurrence in the month. This is a separate case from Fourth,
    /// because a month can hold a fifth occurrence of a weekday.
    /// </summary>
    private static string GetLastWeekOfMonthAndWeekDayText(RecurrenceWeekDay weekDay)
    {
        string text;

        // Trace: (Last, Day) returns TheLastDay, a separate resource from TheFourthDay even though
        // both describe late days in the month.
        switch (weekDay)
        {
            case RecurrenceWeekDay.Day:
                text = LocalizationResource.TheLastDay;
                break;
            case RecurrenceWeekDay.Monday:
                text = LocalizationResource.TheLastMonday;
                break;
            case RecurrenceWeekDay.Tuesday:
                text = LocalizationResource.TheLastTuesday;
                break;
            case RecurrenceWeekDay.Wednesday:
                text = LocalizationResource.TheLastWednesday;
                break;
            case RecurrenceWeekDay.Thursday:
                text = LocalizationResource.TheLastThursday;
                break;
            case RecurrenceWeekDay.Friday:
                text = LocalizationResource.TheLastFriday;
                break;
            case RecurrenceWeekDay.Saturday:
                text = LocalizationResource.TheLastSaturday;
                break;
            case RecurrenceWeekDay.Sunday:
                text = LocalizationResource.TheLastSunday;
                break;
            case RecurrenceWeekDay.WorkDay:
                text = LocalizationResource.TheLastWorkDay;
                break;
            case RecurrenceWeekDay.WeekendDay:
                text = LocalizationResource.TheLastWeekendDay;
                break;
            default:
                // An unlisted weekday throws here, just as in the other ordinal methods, so Last
                // accepts the same set of weekday values as First.
                throw ElrivioNotSupportedException.Create(weekDay);
        }

        return text;
    }

    /// <summary>
    /// Same mapping as the first-week case, using the "second" resources.
    /// </summary>
    private static string GetSecondWeekOfMonthAndWeekDayText(RecurrenceWeekDay weekDay)
    {
        string text;

        // Trace: (Second, Sunday) reaches the Sunday case below and returns TheSecondSunday.
        switch (weekDay)
        {
            case RecurrenceWeekDay.Day:
                text = LocalizationResource.TheSecondDay;
                break;
            case RecurrenceWeekDay.Monday:
                text = LocalizationResource.TheSecondMonday;
                break;
            case RecurrenceWeekDay.Tuesday:
                text = LocalizationResource.TheSecondTuesday;
                break;
            case RecurrenceWeekDay.Wednesday:
                text = LocalizationResource.TheSecondWednesday;
                break;
            case RecurrenceWeekDay.Thursday:
                text = LocalizationResource.TheSecondThursday;
                break;
            case RecurrenceWeekDay.Friday:
                text = LocalizationResource.TheSecondFriday;
                break;
            case RecurrenceWeekDay.Saturday:
                text = LocalizationResource.TheSecondSaturday;
                break;
            case RecurrenceWeekDay.Sunday:
                text = LocalizationResource.TheSecondSunday;
                break;
            case RecurrenceWeekDay.WorkDay:
                text = LocalizationResource.TheSecondWorkDay;
                break;
            case RecurrenceWeekDay.WeekendDay:
                text = LocalizationResource.TheSecondWeekendDay;
                break;
            default:
                // Keeps the same set of accepted values as the other ordinal methods, so no
                // (ordinal, weekday) pair is valid for one ordinal and rejected for another.
                throw ElrivioNotSupportedException.Create(weekDay);
        }

        return text;
    }

    /// <summary>
    /// Same mapping as the first-week case, using the "fourth" resources.
    /// </summary>
    private static string GetFourthWeekOfMonthAndWeekDayText(RecurrenceWeekDay weekDay)
    {
        string text;

        // Trace: (Fourth, WeekendDay) returns TheFourthWeekendDay. Last is handled apart, so this
        // method never stands in for a fifth occurrence.
        switch (weekDay)
        {
            case RecurrenceWeekDay.Day:
                text = LocalizationResource.TheFourthDay;
                break;
            case RecurrenceWeekDay.Monday:
                text = LocalizationResource.TheFourthMonday;
                break;
            case RecurrenceWeekDay.Tuesday:
                text = LocalizationResource.TheFourthTuesday;
                break;
            case RecurrenceWeekDay.Wednesday:
                text = LocalizationResource.TheFourthWednesday;
                break;
            case RecurrenceWeekDay.Thursday:
                text = LocalizationResource.TheFourthThursday;
                break;
            case RecurrenceWeekDay.Friday:
                text = LocalizationResource.TheFourthFriday;
                break;
            case RecurrenceWeekDay.Saturday:
                text = LocalizationResource.TheFourthSaturday;
                break;
            case RecurrenceWeekDay.Sunday:
                text = LocalizationResource.TheFourthSunday;
                break;
            case RecurrenceWeekDay.WorkDay:
                text = LocalizationResource.TheFourthWorkDay;
                break;
            case RecurrenceWeekDay.WeekendDay:
                text = LocalizationResource.TheFourthWeekendDay;
                break;
            default:
                // Fourth throws on the same weekday values as the other ordinal methods.
                throw ElrivioNotSupportedException.Create(weekDay);
        }

        // As in the other four methods, only one of the ten assigning cases reaches this return.
        return text;
    }
}
