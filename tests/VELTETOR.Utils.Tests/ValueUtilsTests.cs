/*
 * Tests of the utility extensions: TimeSpan floor and ceiling, writing into JSON by path, turning
 * a jagged array into a DataTable, truncating text from the left, and extending a
 * DateTimeInterval.
 */
using System.Text.Json.Nodes;
using VELTETOR.Utils.Intervals;
using Xunit;

namespace VELTETOR.Utils.Tests;

public class ValueUtilsTests
{
    [Fact]
    public void FloorAndCeilingLookAtEveryComponentBelowTheSegment()
    {
        // -5h 0m 30s floors to -6h; 1m 0s 500ms rounds up to 2m
        Assert.Equal(TimeSpan.FromHours(-6), TimeSpan.FromSeconds(-(5 * 3600 + 30)).Floor(TimeSpanRoundSegments.Hours));
        // TimeSpan arguments are days, hours, minutes, seconds, milliseconds, so this is 1 minute
        // 500 ms.
        Assert.Equal(TimeSpan.FromMinutes(2), new TimeSpan(0, 0, 1, 0, 500).Ceiling(TimeSpanRoundSegments.Minutes));
    }

    [Fact]
    public void JsonPokeSetsAndRemovesThroughAnIndexedArraySegment()
    {
        var obj = JsonNode.Parse("""{ "a": [1, 2], "b": [{ "c": 1, "d": 2 }] }""")!.AsObject();

        // One "path: value" pair per line: the expected text shows a[1] becoming 5 and --REMOVE
        // deleting c from b[0] while d stays.
        obj.PokeValueFromString("a[1]: [5]\nb[0].c: --REMOVE");

        Assert.Equal("""{"a":[1,5],"b":[{"d":2}]}""", obj.ToJsonString());
    }

    [Fact]
    public void JaggedArrayOfNumbersGivesOneRowPerInnerArray()
    {
        // Row 1 has only the value 3, so the table has two columns (from the longer inner array)
        // and row 1's second cell is DBNull.
        var table = DataTableUtils.ConvertToDataTable(new[] { new[] { 1, 2 }, new[] { 3 } });

        Assert.Equal((2, 2, (object)3, (object)DBNull.Value), (table.Rows.Count, table.Columns.Count, table.Rows[1][0], table.Rows[1][1]));
    }

    [Fact]
    public void TruncateFromTheLeftKeepsTheEndOfTheText()
    {
        // The width 6 includes the four characters of " ...", so only the last two letters, "ij",
        // remain.
        Assert.Equal(" ...ij", "abcdefghij".Truncate(6, " ...", true));
    }

    [Fact]
    public void ExtendCoversTheOtherIntervalAndRefusesAGapWhenAsked()
    {
        var day = new DateTime(2026, 1, 1);
        var interval = new DateTimeInterval(day.AddHours(2), day.AddHours(4));

        // The other interval, 1h to 5h, contains 2h to 4h, so both ends move out to its bounds.
        interval.Extend(new DateTimeInterval(day.AddHours(1), day.AddHours(5)));

        Assert.Equal((day.AddHours(1), day.AddHours(5)), (interval.From, interval.To));
        // 6h to 7h would leave a gap after 5h; passing false makes Extend throw instead of
        // bridging it.
        Assert.Throws<ArgumentOutOfRangeException>(() => interval.Extend(new DateTimeInterval(day.AddHours(6), day.AddHours(7)), false));
    }
}
