/*
 * Holds a year and week pair whose setter keeps the week between 1 and 54, convertible to and from
 * an int of the form year * 100 + week. The first date of the week and the following week come
 * from DateTimeUtils ISO 8601 helpers.
 */
using System;

namespace VELTETOR.Utils;

public class WeekOfYear
{
    private int week;

    public int Year { get; set; }
    public int Week
    {
        get
        {
            return week;
        }
        set
        {
            if (value is < 1 or > 54)
            {
                throw new ArgumentOutOfRangeException(nameof(Week), value, "Week number is out of range (1 - 54)!");
            }

            week = value;
        }
    }

    public WeekOfYear()
    {
    }

    public WeekOfYear(int year, int week)
    {
        Year = year;
        Week = week;
    }

    public WeekOfYear(int sortableInt)
    {
        // Rounding the fractional part recovers the week: 201601 gives 2016.01, so Year 2016 and
        // Week 1; 201600 yields week 0 and the setter throws.
        double realYear = sortableInt / (double) 100;
        Year = (int) Math.Truncate(realYear);
        Week = (int) Math.Round((realYear - Year) * 100);
    }

    public override string ToString()
    {
        return $"{Year}-{Week}";
    }

    public override bool Equals(object obj)
    {
        return obj is WeekOfYear weekOfYear && weekOfYear.Year == Year && weekOfYear.Week == Week;
    }

    public override int GetHashCode()
    {
        return ToString().GetHashCode();
    }

    public DateTime FirstDateOfWeekISO8601()
    {
        return DateTimeUtils.FirstDateOfWeekISO8601(Year, Week);
    }

    public WeekOfYear GetNext()
    {
        DateTime nexWeekDate = FirstDateOfWeekISO8601();
        nexWeekDate = nexWeekDate.AddDays(7);

        return DateTimeUtils.GetWeekOfYearNumberISO8601(nexWeekDate);
    }

    /// <summary>
    /// Convert Year and Week to sortable int where last two digits are for week and the rest
    /// for year.
    /// </summary>
    /// <returns></returns>
    public int ToSortableInt()
    {
        // Week is at most 54, so it fits in the last two digits and the ints sort by year, then
        // week: 2016 week 1 gives 201601.
        return (Year * 100) + Week;
    }

    public DateTime GetMonday()
    {
        DateTime mondayDateTime = FirstDateOfWeekISO8601();

        // The first date is accepted only on Monday, or on Sunday moved forward a day; any other
        // weekday throws InvalidOperationException.
        switch (mondayDateTime.DayOfWeek)
        {
            case DayOfWeek.Sunday:
                return mondayDateTime.AddDays(1);
            case DayOfWeek.Monday:
                return mondayDateTime;
            default:
                throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Converts sortable int to WeekOfYear instance. For example: WeekOfYear.FromSortableInt(201601).
    /// </summary>
    /// <param name="sortableInt">Sortable int</param>
    /// <returns>WeekOfYear instance</returns>
    public static WeekOfYear FromSortableInt(int sortableInt)
    {
        return new WeekOfYear(sortableInt);
    }
}
