using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Scheduling;
using Xunit;

namespace VELTETOR.Enterprise.Persistent.Tests;

public class RecurrenceTests
{
    private static ElrivioOccurrenceCalculator Calculator(RecurrenceOptions options)
        => ElrivioOccurrenceCalculator.Create(ElrivioRecurrenceInfo.Create(options), TimeSpan.FromHours(1));

    /// <summary>
    /// Job: fixed schedules are built from their options and their occurrences computed (every second week on
    /// Monday and Wednesday up to the end date; the last Friday of a month).
    /// </summary>
    [Fact]
    public void FixedSchedulesGiveTheirOccurrences()
    {
        var weekly = Calculator(new RecurrenceOptions
        {
            RecurrenceType = ElrivioRecurrenceType.Weekly, Periodicity = 2, WeekDays = ElrivioWeekDays.Monday | ElrivioWeekDays.Wednesday,
            Start = new DateTime(2024, 1, 1, 8, 0, 0), End = new DateTime(2024, 1, 30),
        });
        Assert.Equal(new[] { 1, 3, 15, 17, 29 }, weekly.CalcOccurrences(new DateTime(2024, 1, 1), new DateTime(2024, 3, 1)).Select(x => x.Day));
        Assert.Equal(new DateTime(2024, 1, 15, 8, 0, 0), weekly.FindNextOccurrenceTimeAfter(new DateTime(2024, 1, 4)));
        Assert.Null(weekly.FindNextOccurrenceTimeAfter(new DateTime(2024, 1, 30)));

        var lastFriday = Calculator(new RecurrenceOptions
        {
            RecurrenceType = ElrivioRecurrenceType.Monthly, Periodicity = 1, WeekDays = ElrivioWeekDays.Friday, WeekOfMonth = ElrivioWeekOfMonth.Last,
            Start = new DateTime(2024, 1, 1, 6, 0, 0),
        });
        Assert.IsType<ElrivioMonthlyAdvancedRecurrenceInfo>(ElrivioRecurrenceInfo.Create(new RecurrenceOptions { RecurrenceType = ElrivioRecurrenceType.Monthly, WeekDays = ElrivioWeekDays.Friday, WeekOfMonth = ElrivioWeekOfMonth.Last }));
        Assert.Equal(new DateTime(2024, 2, 23, 6, 0, 0), lastFriday.FindNextOccurrenceTimeAfter(new DateTime(2024, 2, 10)));
    }

    /// <summary>
    /// Job: a floating schedule steps one period at a time from its start day (month ends clamp and carry on), an
    /// occurrence on the asked day counts and nothing lies past the end.
    /// </summary>
    [Fact]
    public void FloatingScheduleStepsByPeriod()
    {
        var monthly = Calculator(new RecurrenceOptions
        {
            ScheduleType = ElrivioScheduleType.Floating, RecurrenceType = ElrivioRecurrenceType.Monthly, Periodicity = 1,
            Start = new DateTime(2024, 1, 31, 10, 0, 0), End = new DateTime(2024, 4, 30),
        });

        Assert.Equal(new[] { new DateTime(2024, 1, 31), new DateTime(2024, 2, 29), new DateTime(2024, 3, 29), new DateTime(2024, 4, 29) },
            monthly.CalcOccurrences(new DateTime(2024, 1, 1), new DateTime(2024, 12, 31)));
        Assert.Equal(new DateTime(2024, 2, 29), monthly.FindNextOccurrenceTimeAfter(new DateTime(2024, 2, 29)));
        Assert.Null(monthly.FindNextOccurrenceTimeAfter(new DateTime(2024, 4, 30)));
    }

    /// <summary>Job: a yearly schedule on the third weekend day of a month is named after that day.</summary>
    [Fact]
    public void YearlyScheduleOnTheThirdWeekendDayIsNamedAfterIt()
    {
        var yearly = ElrivioRecurrenceInfo.Create(new RecurrenceOptions
        {
            RecurrenceType = ElrivioRecurrenceType.Yearly, Periodicity = 1, WeekDays = ElrivioWeekDays.WeekendDays, WeekOfMonth = ElrivioWeekOfMonth.Third,
            Month = ElrivioMonth.March, Start = new DateTime(2024, 1, 1, 6, 0, 0),
        });

        Assert.StartsWith("The third weekend day ", yearly.ToDisplayName());
    }
}
