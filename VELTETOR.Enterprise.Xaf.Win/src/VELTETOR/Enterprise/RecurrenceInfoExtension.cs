/*
 * Turns a scheduler recurrence rule into a localized one-sentence description. Each caller-facing
 * method either takes a stored recurrent event or an already parsed rule. The event overloads
 * check that the event is a recurrence pattern with non-blank rule XML, parse that XML with the
 * scheduler's persistence helper, and pass the result to the matching rule overload.
 * GetRecurrencePeriodText builds the sentence from resource fragments, using the interval,
 * weekdays, week-of-month, day number and month. GetFloatingRecurrencePeriodText gives only the
 * interval and its unit, and rejects minute and hour rules. Both add a final period, and the
 * wording follows the current UI culture's resources and the current culture's month names.
 */
using System.Globalization;
using DevExpress.Persistent.Base.General;
using DevExpress.XtraScheduler;
using DevExpress.XtraScheduler.Xml;
using VELTETOR.Enterprise.Xaf.Win.Localization;

namespace VELTETOR.Enterprise;

/// <summary>
/// Extension methods for IRecurrenceInfo instances.
/// </summary>
public static class RecurrenceInfoExtension {
    /// <summary>
    /// Date and time span work like <see cref="DevExpress.XtraScheduler.IRecurrenceInfo" />.
    /// </summary>
    /// <param name="recurrentEvent">The recurrent event. Must be of type <see cref="DevExpress.Persistent.Base.General.IEvent" />, should encapsulate <see cref="DevExpress.XtraScheduler.IRecurrenceInfo" />.</param>
    /// <exception cref="ArgumentNullException"><paramref name="recurrentEvent" /> is <c>null</c>.</exception>
    /// <exception cref="ArgumentException">Recurent event must be the first event in pattern.</exception>
    public static string GetRecurrencePeriodText(this IRecurrentEvent recurrentEvent) {
        // The guard order matters: the null check must come before any property access, and the
        // XML check must pass before the XML is parsed.
        if( recurrentEvent == null ) throw new ArgumentNullException(nameof(recurrentEvent), LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_NullRecurrentEvent);
        // Type is stored as an int on the event, so the enum is cast before comparing. Occurrences
        // and exceptions are rejected, and only the pattern's XML reaches the parser.
        if( recurrentEvent.Type != (int)AppointmentType.Pattern ) throw new ArgumentException("The method can only be called above the Pattern.");
        // Blank or whitespace-only XML is rejected here, so the parser never sees an empty rule.
        if( string.IsNullOrWhiteSpace(recurrentEvent.RecurrenceInfoXml) ) throw new ArgumentException("The specified repeating pattern does not have a defined XML repeat rule. ATTENTION! Such a situation should never happen. The pattern should always have a repeat definition.");
        // The null-forgiving operator is backed by the whitespace check above. Any exception
        // thrown while parsing the XML is not caught here and reaches the caller.
        return GetRecurrencePeriodText(RecurrenceInfoXmlPersistenceHelper.ObjectFromXml(recurrentEvent.RecurrenceInfoXml!));
    }

    /// <summary>
    /// Date and time span work like <see cref="DevExpress.XtraScheduler.IRecurrenceInfo" />.
    /// </summary>
    /// <param name="ri">Object that defines repetitive.</param>
    public static string GetRecurrencePeriodText(this IRecurrenceInfo ri) {
        // Each branch appends, in order, a quantifier phrase, the interval number when it is not
        // 1, the unit phrase and any day or month detail. The closing period is added once at the
        // end.
        var result = new System.Text.StringBuilder();
        // Periodicity picks one of three grammatical forms: exactly 1, 2 to 4, or anything else. A
        // value of 0 or below therefore takes the same form as 5 and above. For example, 3 gives
        // EachTwoToFour + " 3 " + TwoToFourMinutes, and 1 gives EveryMinute + " " + OneMinute.
        if( ri.Type == RecurrenceType.Minutely ) {
            result.Append(
                ri.Periodicity == 1
                    ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_EveryMinute
                    : ri.Periodicity is > 1 and < 5
                        ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_EachTwoToFour
                        : LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Each
            );
            // The number is written only for intervals other than 1, because the singular phrases
            // already mean one unit.
            if( ri.Periodicity != 1 ) {
                result.Append(' ');
                result.Append(ri.Periodicity);
            }
            result.Append(' ');
            result.Append(
                ri.Periodicity == 1
                    ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OneMinute
                    : ri.Periodicity is > 1 and < 5
                        ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_TwoToFourMinutes
                        : LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Minutes
            );
        }
        else if( ri.Type == RecurrenceType.Hourly ) {
            // Hourly follows the same three-form pattern as Minutely, with hour units. For
            // example, 12 gives Each + " 12 " + Hours.
            result.Append(
                ri.Periodicity == 1
                    ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_EveryHour
                    : ri.Periodicity is > 1 and < 5
                        ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_EachTwoToFour
                        : LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Each
            );
            if( ri.Periodicity != 1 ) {
                result.Append(' ');
                result.Append(ri.Periodicity);
            }
            result.Append(' ');
            result.Append(
                ri.Periodicity == 1
                    ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OneHour
                    : ri.Periodicity is > 1 and < 5
                        ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_TwoToFourHours
                        : LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Hours
            );
        }
        else if( ri.Type == RecurrenceType.Daily ) {
            // For daily rules the weekday mask matters only when the interval is 1. Longer
            // intervals are described by count alone.
            result.Append(
                ri.Periodicity == 1
                    ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_EveryOne
                    : ri.Periodicity is > 1 and < 5
                        ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_EachTwoToFour
                        : LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Each
            );
            // Interval other than 1: the number and the plural day unit follow the quantifier. For
            // example, 5 gives Each + " 5 " + Days.
            if( ri.Periodicity != 1 ) {
                result.Append(' ');
                result.Append(ri.Periodicity);
                result.Append(' ');
                result.Append(
                    ri.Periodicity == 1
                        ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OneDay
                        : ri.Periodicity is > 1 and < 5
                            ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_TwoToFourDays
                            : LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Days
                );
            }
            else if( (ri.WeekDays & WeekDays.EveryDay) == WeekDays.EveryDay ) {
                // Interval 1 with all seven weekday flags set is described as every day.
                result.Append(LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Day);
            }
            else {
                // Interval 1 with any other mask falls here and is described as work days,
                // including a partial or empty mask. The code adds no space between the quantifier
                // and this phrase.
                result.Append(LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_WorkDay);
            }
        }
        else if( ri.Type == RecurrenceType.Weekly ) {
            // Weekly rules describe the interval and unit first, then the set of weekdays.
            result.Append(
                ri.Periodicity == 1
                    ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_EveryOne
                    : ri.Periodicity is > 1 and < 5
                        ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_EachTwoToFour
                        : LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Each
            );
            if( ri.Periodicity != 1 ) {
                result.Append(' ');
                result.Append(ri.Periodicity);
            }
            result.Append(' ');
            result.Append(
                ri.Periodicity == 1
                    ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OneWeek
                    : ri.Periodicity is > 1 and < 5
                        ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OneToFourWeeks
                        : LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Weeks
            );
            // If every weekday flag is set, a single every-day phrase replaces the list of days.
            if( (ri.WeekDays & WeekDays.EveryDay) == WeekDays.EveryDay ) {
                result.Append(' ');
                result.Append(LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_EveryDay);
            }
            else {
                // The list starts with the seven single days in Monday-to-Sunday order. Its count
                // after filtering tells the loop below which selected day is last.
                List<WeekDays> days = new() {
                    WeekDays.Monday,
                    WeekDays.Tuesday,
                    WeekDays.Wednesday,
                    WeekDays.Thursday,
                    WeekDays.Friday,
                    WeekDays.Saturday,
                    WeekDays.Sunday
                };
                // Enum.GetValues also yields combined members such as WorkDays and EveryDay. These
                // are never in the list, so removing them does nothing. After the loop the list
                // holds exactly the selected single days.
                foreach( WeekDays day in Enum.GetValues(ri.WeekDays.GetType()) ) {
                    if( !ri.WeekDays.HasFlag(day) ) days.Remove(day);
                }
                // i counts how many selected days have been written so far. The first day uses the
                // "On" form, the last uses the "And" form, and the ones between use the plain
                // form. For Monday, Wednesday and Friday, the count is 3: Monday (i=0) gets
                // OnMonday, Wednesday (i=1) gets the plain form, and Friday (i=2 = Count-1) gets
                // AndFriday.
                var i = 0;
                // The i == 0 test is checked before the last-day test. A lone selected day
                // therefore gets the "On" form, not the "And" form. The code adds no space before
                // the first day, so spacing comes from the resource strings.
                if( (ri.WeekDays & WeekDays.Monday) == WeekDays.Monday ) {
                    result.Append(
                        i == 0
                            ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnMondayZereo
                            : i == days.Count - 1
                                ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_AndMonday
                                : LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Monday
                    );
                    i++;
                }
                // The same first/middle/last selection repeats for each later day. The fixed check
                // order keeps the output in Monday-to-Sunday order, matching the list used for
                // Count.
                if( (ri.WeekDays & WeekDays.Tuesday) == WeekDays.Tuesday ) {
                    result.Append(
                        i == 0
                            ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnTuesdayZero
                            : i == days.Count - 1
                                ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_AndTuesday
                                : LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Tuesday
                    );
                    i++;
                }
                if( (ri.WeekDays & WeekDays.Wednesday) == WeekDays.Wednesday ) {
                    result.Append(
                        i == 0
                            ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnWednesday
                            : i == days.Count - 1
                                ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_AndWednesday
                                : LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Wednesday
                    );
                    i++;
                }
                if( (ri.WeekDays & WeekDays.Thursday) == WeekDays.Thursday ) {
                    result.Append(
                        i == 0
                            ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnThursday
                            : i == days.Count - 1
                                ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_AndThursday
                                : LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Thursday
                    );
                    i++;
                }
                if( (ri.WeekDays & WeekDays.Friday) == WeekDays.Friday ) {
                    result.Append(
                        i == 0
                            ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnFriday
                            : i == days.Count - 1
                                ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_AndFriday
                                : LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Friday
                    );
                    i++;
                }
                if( (ri.WeekDays & WeekDays.Saturday) == WeekDays.Saturday ) {
                    result.Append(
                        i == 0
                            ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnSaturday
                            : i == days.Count - 1
                                ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_AndSaturday
                                : LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Saturday
                    );
                    i++;
                }
                // Sunday is checked last. If no weekday flag is set, nothing follows the unit
                // phrase.
                if( (ri.WeekDays & WeekDays.Sunday) == WeekDays.Sunday ) {
                    result.Append(
                        i == 0
                            ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnSunday
                            : i == days.Count - 1
                                ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_AndSunday
                                : LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Sunday
                    );
                    i++;
                }
            }
        }
        else if( ri.Type == RecurrenceType.Monthly ) {
            // Monthly rules use the same quantifier, number and unit scheme. They then describe
            // either a weekday position in the month or a fixed day number.
            result.Append(
                ri.Periodicity == 1
                    ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_EveryOne
                    : ri.Periodicity is > 1 and < 5
                        ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_EachTwoToFour
                        : LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Each
            );
            if( ri.Periodicity != 1 ) {
                result.Append(' ');
                result.Append(ri.Periodicity);
            }
            result.Append(' ');
            result.Append(
                ri.Periodicity == 1
                    ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OneMonth
                    : ri.Periodicity is > 1 and < 5
                        ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_TwoToFourMonths
                        : LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Months
            );
            // A week-of-month other than None means the rule picks a weekday by its position, such
            // as the second Tuesday. Otherwise the rule uses DayNumber.
            if( ri.WeekOfMonth != WeekOfMonth.None ) {
                result.Append(' ');
                // Positions one to four are written as literal ordinals like "2.". Last uses a
                // resource phrase. Any other value writes nothing between the two spaces.
                if( ri.WeekOfMonth == WeekOfMonth.First )
                    result.Append("1.");
                else if( ri.WeekOfMonth == WeekOfMonth.Second )
                    result.Append("2.");
                else if( ri.WeekOfMonth == WeekOfMonth.Third )
                    result.Append("3.");
                else if( ri.WeekOfMonth == WeekOfMonth.Fourth )
                    result.Append("4.");
                else if( ri.WeekOfMonth == WeekOfMonth.Last )
                    result.Append(LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_InLast);
                result.Append(' ');
                // The order of the day-kind tests matters. The EveryDay mask contains all work
                // days, so EveryDay must be tested before WorkDays. The weekend test masks to the
                // seven day bits and requires exactly Saturday and Sunday. Each single day must be
                // the whole mask; mixes such as Monday plus Saturday match no case and append
                // nothing. For example, Second with Tuesday and interval 1 gives EveryOne + " " +
                // OneMonth + " 2. " + OnTuesdayWihoutSpace + ".".
                if( (ri.WeekDays & WeekDays.EveryDay) == WeekDays.EveryDay )
                    result.Append(LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OneDay);
                else if( (ri.WeekDays & WeekDays.WorkDays) == WeekDays.WorkDays )
                    result.Append(LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OneWorkDay);
                else if( (ri.WeekDays & WeekDays.EveryDay) == WeekDays.WeekendDays )
                    result.Append(LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_FreeDay);
                else if( ri.WeekDays == WeekDays.Monday )
                    result.Append(LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnMondayWihoutSpace);
                else if( ri.WeekDays == WeekDays.Tuesday )
                    result.Append(LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnTuesdayWihoutSpace);
                else if( ri.WeekDays == WeekDays.Wednesday )
                    result.Append(LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnWednesdayWihoutSpace);
                else if( ri.WeekDays == WeekDays.Thursday )
                    result.Append(LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnThursdayWihoutSpace);
                else if( ri.WeekDays == WeekDays.Friday )
                    result.Append(LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnFridayWihoutSpace);
                else if( ri.WeekDays == WeekDays.Saturday )
                    result.Append(LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnSaturdayWihoutSpace);
                else if( ri.WeekDays == WeekDays.Sunday )
                    result.Append(LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnSundayWihoutSpace);
            }
            else {
                // Fixed-day form: the day number is followed by the ordinal-day resource. For
                // example, DayNumber 15 writes " 15" and then that phrase.
                result.Append(' ');
                result.Append(ri.DayNumber);
                result.Append(LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OrdinalDay);
            }
        }
        else if( ri.Type == RecurrenceType.Yearly ) {
            // Yearly rules build the same interval prefix as Monthly, but always end with the
            // month name.
            result.Append(
                ri.Periodicity == 1
                    ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_EveryOne
                    : ri.Periodicity is > 1 and < 5
                        ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_EachTwoToFour
                        : LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Each
            );
            if( ri.Periodicity != 1 ) {
                result.Append(' ');
                result.Append(ri.Periodicity);
            }
            result.Append(' ');
            result.Append(
                ri.Periodicity == 1
                    ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OneYear
                    : ri.Periodicity is > 1 and < 5
                        ? LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_TwoToFourYear
                        : LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Years
            );
            if( ri.WeekOfMonth != WeekOfMonth.None ) {
                result.Append(' ');
                // This is the same position mapping as in Monthly, except Last uses a different
                // resource phrase.
                if( ri.WeekOfMonth == WeekOfMonth.First )
                    result.Append("1.");
                else if( ri.WeekOfMonth == WeekOfMonth.Second )
                    result.Append("2.");
                else if( ri.WeekOfMonth == WeekOfMonth.Third )
                    result.Append("3.");
                else if( ri.WeekOfMonth == WeekOfMonth.Fourth )
                    result.Append("4.");
                else if( ri.WeekOfMonth == WeekOfMonth.Last )
                    result.Append(LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Last);
                result.Append(' ');
                // This uses the same ordered day-kind tests as the Monthly branch, with the same
                // gaps for mixed masks.
                if( (ri.WeekDays & WeekDays.EveryDay) == WeekDays.EveryDay )
                    result.Append(LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OneDay);
                else if( (ri.WeekDays & WeekDays.WorkDays) == WeekDays.WorkDays )
                    result.Append(LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OneWorkDay);
                else if( (ri.WeekDays & WeekDays.EveryDay) == WeekDays.WeekendDays )
                    result.Append(LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_FreeDay);
                else if( ri.WeekDays == WeekDays.Monday )
                    result.Append(LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnMondayWihoutSpace);
                else if( ri.WeekDays == WeekDays.Tuesday )
                    result.Append(LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnTuesdayWihoutSpace);
                else if( ri.WeekDays == WeekDays.Wednesday )
                    result.Append(LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnWednesdayWihoutSpace);
                else if( ri.WeekDays == WeekDays.Thursday )
                    result.Append(LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnThursdayWihoutSpace);
                else if( ri.WeekDays == WeekDays.Friday )
                    result.Append(LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnFridayWihoutSpace);
                else if( ri.WeekDays == WeekDays.Saturday )
                    result.Append(LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnSaturdayWihoutSpace);
                else if( ri.WeekDays == WeekDays.Sunday )
                    result.Append(LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnSundayWihoutSpace);
                // The month phrase and name are appended directly after the day phrase, with no
                // space added by the code.
                result.Append(LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_InMonth);
                // The month name comes from the current culture's DateTimeFormat. A Month value
                // outside the range GetMonthName accepts makes it throw
                // ArgumentOutOfRangeException.
                result.Append(CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(ri.Month));
            }
            else {
                // Fixed-date form, for example DayNumber 24 in month 12: " 24", then the
                // ordinal-in-month phrase, then the culture's name for month 12.
                result.Append(' ');
                result.Append(ri.DayNumber);
                result.Append(LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OrdialDayInMonth);
                result.Append(CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(ri.Month));
            }
        }
        // The period is appended on every path, so a rule type matched by no branch yields just
        // ".".
        result.Append('.');
        return result.ToString();
    }

    /// <summary>
    /// Date and time span work like <see cref="DevExpress.XtraScheduler.IRecurrenceInfo" /> for <see cref="DevExpress.XtraScheduler.RecurrenceType.Daily"/>, <see cref="DevExpress.XtraScheduler.RecurrenceType.Weekly"/>, <see cref="DevExpress.XtraScheduler.RecurrenceType.Monthly"/> and <see cref="DevExpress.XtraScheduler.RecurrenceType.Yearly"/> type.
    /// </summary>
    /// <param name="recurrentEvent">The recurrent event. Must be of type <see cref="DevExpress.Persistent.Base.General.IEvent" />, should encapsulate <see cref="DevExpress.XtraScheduler.IRecurrenceInfo" />.</param>
    /// <exception cref="ArgumentNullException"><paramref name="recurrentEvent" /> is <c>null</c>.</exception>
    /// <exception cref="ArgumentException">Recurent event must be the first event in pattern.</exception>
    public static string GetFloatingRecurrencePeriodText(this IRecurrentEvent recurrentEvent) {
        // These are the same guards as in GetRecurrencePeriodText, in the same order and with the
        // same exceptions, before the XML is parsed.
        if( recurrentEvent == null ) throw new ArgumentNullException(nameof(recurrentEvent), LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_NullRecurrentEvent);
        if( recurrentEvent.Type != (int)AppointmentType.Pattern ) throw new ArgumentException("The method can only be called above the Pattern.");
        if( string.IsNullOrWhiteSpace(recurrentEvent.RecurrenceInfoXml) ) throw new ArgumentException("The specified repeating pattern does not have a defined XML repeat rule. ATTENTION! Such a situation should never happen. The pattern should always have a repeat definition.");
        // The parsed rule is passed to the interval-only formatter below.
        return GetFloatingRecurrencePeriodText(RecurrenceInfoXmlPersistenceHelper.ObjectFromXml(recurrentEvent.RecurrenceInfoXml!));
    }

    /// <summary>
    /// Date and time span work like <see cref="DevExpress.XtraScheduler.IRecurrenceInfo" /> for <see cref="DevExpress.XtraScheduler.RecurrenceType.Daily"/>, <see cref="DevExpress.XtraScheduler.RecurrenceType.Weekly"/>, <see cref="DevExpress.XtraScheduler.RecurrenceType.Monthly"/> and <see cref="DevExpress.XtraScheduler.RecurrenceType.Yearly"/> type.
    /// </summary>
    /// <param name="ri">Object that defines repetitive.</param>
    public static string GetFloatingRecurrencePeriodText(this IRecurrenceInfo ri) {
        // Only the interval and its unit are described. Weekday, week-of-month, day number and
        // month settings are ignored.
        var result = new System.Text.StringBuilder();
        // Minute and hour rules are rejected before any text is built, so only daily, weekly,
        // monthly and yearly rules pass.
        if( ri.Type == RecurrenceType.Minutely ) {
            throw new NotSupportedException($"Recurrence periodic text doesn't support '{nameof(RecurrenceType.Minutely)}' recurrence type.");
        }
        if( ri.Type == RecurrenceType.Hourly ) {
            throw new NotSupportedException($"Recurrence periodic text doesn't support '{nameof(RecurrenceType.Hourly)}' recurrence type.");
        }
        // The text has three parts: p1 is the quantifier, p2 the interval number (left empty for
        // an interval of 1), and p3 the unit. All three start empty, so an interval below 1 leaves
        // them empty and the result is " .".
        var p1 = string.Empty;
        var p2 = string.Empty;
        var p3 = string.Empty;

        // Interval 1 uses the singular quantifier and unit with no number. For example, Monthly
        // gives One_Periodicity + " " + One_Month + ".".
        if (ri.Periodicity == 1) {
            p1 = LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_One_Periodicity;
            if (ri.Type == RecurrenceType.Daily) {
                p3 = LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_One_Day;
            } else if (ri.Type == RecurrenceType.Weekly) {
                p3 = LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_One_Week;
            } else if (ri.Type == RecurrenceType.Monthly) {
                p3 = LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_One_Month;
            } else if (ri.Type == RecurrenceType.Yearly) {
                p3 = LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_One_Year;
            }
        } else if (ri.Periodicity is > 1 and < 5) {
            // Intervals 2 to 4 get their own grammatical form and include the number. For example,
            // Weekly 3 gives Two_To_Four_Periodicity + " 3 " + Two_To_Four_Weeks + ".".
            p1 = LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_Two_To_Four_Periodicity;
            p2 = ri.Periodicity.ToString();
            if (ri.Type == RecurrenceType.Daily) {
                p3 = LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_Two_To_Four_Days;
            } else if (ri.Type == RecurrenceType.Weekly) {
                p3 = LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_Two_To_Four_Weeks;
            } else if (ri.Type == RecurrenceType.Monthly) {
                p3 = LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_Two_To_Four_Months;
            } else if (ri.Type == RecurrenceType.Yearly) {
                p3 = LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_Two_To_Four_Years;
            }
        } else if (ri.Periodicity >= 5) {
            // Intervals of 5 or more use the third form. For example, Yearly 10 gives
            // Five_More_Periodicity + " 10 " + Five_More_Years + ".".
            p1 = LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_Five_More_Periodicity;
            p2 = ri.Periodicity.ToString();
            if (ri.Type == RecurrenceType.Daily) {
                p3 = LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_Five_More_Days;
            } else if (ri.Type == RecurrenceType.Weekly) {
                p3 = LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_Five_More_Weeks;
            } else if (ri.Type == RecurrenceType.Monthly) {
                p3 = LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_Five_More_Months;
            } else if (ri.Type == RecurrenceType.Yearly) {
                p3 = LocalizationResource.VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_Five_More_Years;
            }
        }

        // A space always follows p1, but p2 and its trailing space are written only when a number
        // was set. This keeps interval 1 free of a double space.
        result.Append(p1);
        result.Append(' ');
        if (!string.IsNullOrEmpty(p2)) {
            result.Append(p2);
            result.Append(' ');
        }
        result.Append(p3);

        // This closing period matches the one that GetRecurrencePeriodText adds.
        result.Append('.');

        return result.ToString();
    }
}
