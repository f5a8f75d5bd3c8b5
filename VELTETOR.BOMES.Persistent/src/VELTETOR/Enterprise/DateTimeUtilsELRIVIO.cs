using System;
using System.Linq;

namespace VELTETOR.Enterprise {
    public static class DateTimeUtilsELRIVIO {
        /// <summary>
        /// Gets whether this date time (in local time) lost due to time zone adjustment. 
        /// It uses <paramref name="timeZoneInfo"/> if supplied, otherwise <see cref="TimeZoneInfo.Local"/>.
        /// </summary>
        /// <returns>True if the date is lost, false otherwise.</returns>
        public static bool IsLostDueToTimeZoneAdjustment(this DateTime date, TimeZoneInfo timeZoneInfo = null) {
            if (timeZoneInfo == null) {
                timeZoneInfo = TimeZoneInfo.Local;
            }

            // Only the adjustment rules in force on the date are scanned, for the date's own year;
            // the first rule whose gap contains the date decides.
            foreach (TimeZoneInfo.AdjustmentRule rule in timeZoneInfo.GetAdjustmentRules()) {
                if (date.Date < rule.DateStart || date.Date > rule.DateEnd) {
                    continue;
                }
                // With a positive daylight delta, clocks jump forward at the transition start.
                // With a negative one, the jump happens at the transition end.
                DateTime potentiallyAffectedDateTimePeriodStart = (rule.DaylightDelta.Ticks > 0 ? rule.DaylightTransitionStart : rule.DaylightTransitionEnd).TransitionTimeToDateTime(date.Year);
                TimeSpan diff = date.Subtract(potentiallyAffectedDateTimePeriodStart);

                // The gap is half-open, [transition, transition + delta). Example: a transition at
                // 02:00 with a delta of 1h makes 02:30 lost, while 03:00 is not.
                if (diff.Ticks >= 0 && diff < rule.DaylightDelta) {
                    return true;
                }
            }

            return false;
        }

        public static DateTime TransitionTimeToDateTime(this TimeZoneInfo.TransitionTime transitionTime, int year) {
            DateTime value;
            // copied from TimeZoneInfo.TransitionTimeToDateTime
            DateTime timeOfDay = transitionTime.TimeOfDay;
            // Fixed-date rules clamp the day to the month length. Example: day 31 in April gives
            // April 30.
            if (transitionTime.IsFixedDateRule) {
                int daysInMonth = DateTime.DaysInMonth(year, transitionTime.Month);
                return new DateTime(year, transitionTime.Month, (daysInMonth < transitionTime.Day) ? daysInMonth : transitionTime.Day, timeOfDay.Hour, timeOfDay.Minute, timeOfDay.Second, timeOfDay.Millisecond);
            }

            // copied from TimeZoneInfo.FindDayInWeek
            if (transitionTime.Week <= 4)
            {
                value = new DateTime(year, transitionTime.Month, 1, timeOfDay.Hour, timeOfDay.Minute, timeOfDay.Second, timeOfDay.Millisecond);
                int dayOfWeek = (int)value.DayOfWeek;
                // Days from the 1st to the wanted weekday. Example: the 1st is a Wednesday (3) and
                // Sunday (0) is wanted, so -3 + 7 = 4, which gives the 5th; week 2 adds 7 more and
                // gives the 12th.
                int daysToAdd = ((int)transitionTime.DayOfWeek) - dayOfWeek;

                if (daysToAdd < 0) {
                    daysToAdd += 7;
                }

                daysToAdd += 7 * (transitionTime.Week - 1);
                if (daysToAdd > 0) {
                    value = value.AddDays(daysToAdd);
                }
            } else {
                int daysInMonth = DateTime.DaysInMonth(year, transitionTime.Month);
                value = new DateTime(year, transitionTime.Month, daysInMonth, timeOfDay.Hour, timeOfDay.Minute, timeOfDay.Second, timeOfDay.Millisecond);
                int dayOfWeek = (int)value.DayOfWeek;
                // Steps back from the last day of the month to the nearest earlier matching
                // weekday.
                int daysToSubtract = dayOfWeek - ((int)transitionTime.DayOfWeek);
                if (daysToSubtract < 0) {
                    daysToSubtract += 7;
                }
                if (daysToSubtract > 0) {
                    value = value.AddDays(-daysToSubtract);
                }
            }
            return value;
        }
    }
}
