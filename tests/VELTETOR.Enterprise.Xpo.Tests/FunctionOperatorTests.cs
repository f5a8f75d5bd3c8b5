/*
 * Checks the criteria functions. Each parsed criterion is combined with AND with a match on the
 * code of one stored TestItem, and the test sees whether the session still finds the item.
 * _storedCode registers the two missing operators and stores the item once, lazily, on first use.
 * Fits performs the combined search. Each theory row gives the criterion and whether the item
 * should fit, or, for DateFunctions, the value that the ? placeholder must equal.
 */
using DevExpress.Data.Filtering;
using VELTETOR.Enterprise.Xpo.FunctionOperators;
using Xunit;

namespace VELTETOR.Enterprise.Xpo.Tests;

/// <summary>
/// The criteria functions that the data layer registers, each evaluated in a criteria over a
/// stored object. The row says whether the stored object fits.
/// </summary>
public class FunctionOperatorTests
{
    /// <summary>
    /// The date is fixed and long past, which the rows for IsLastMonth and IsLastYear expect. Its
    /// kind is Local, so ToUniversalTime in DateFunctions shifts it by the machine's offset.
    /// </summary>
    private static readonly DateTime Moment = new DateTime(2024, 3, 10, 12, 0, 0, DateTimeKind.Local);

    /// <summary>
    /// The Lazy runs registration and insertion once, before the first Fits. The unique code keeps
    /// every search to this one row even though the database is shared with other tests.
    /// </summary>
    private static readonly Lazy<string> _storedCode = new(() =>
    {
        // The two operators the data layer does not register are registered as a host does.
        if (CriteriaOperator.GetCustomFunction("IsLastMonth") == null)
            CriteriaOperator.RegisterCustomFunction(new IsLastMonth());
        if (CriteriaOperator.GetCustomFunction("IsLastYear") == null)
            CriteriaOperator.RegisterCustomFunction(new IsLastYear());

        string code = TestSetup.Unique("fn");
        using var unitOfWork = TestSetup.UnitOfWorkFactory.CreateUnitOfWork();
        new TestItem(unitOfWork.Session)
        {
            Name = "jane@example.com",
            Code = code,
            Moment = Moment,
            Duration = TimeSpan.FromMinutes(90),
            Json = "{\"flag\":true,\"count\":3,\"when\":\"2024-01-02T03:04:05\",\"text\":\"hi\"}",
        };
        unitOfWork.CommitChanges();
        return code;
    });

    /// <summary>
    /// The parameters fill the ? placeholders of the criterion in order. FindObject returns null
    /// when nothing matches, which Fits reports as false.
    /// </summary>
    private static bool Fits(string criteria, params object[] parameters)
    {
        using var unitOfWork = TestSetup.UnitOfWorkFactory.CreateUnitOfWork();
        var condition = CriteriaOperator.And(new BinaryOperator(nameof(TestItem.Code), _storedCode.Value), CriteriaOperator.Parse(criteria, parameters));
        return unitOfWork.Session.FindObject<TestItem>(condition) != null;
    }

    [Theory]
    [InlineData("IsValidEmail(Name)", true)]
    [InlineData("IsValidEmail('jane.example.com')", false)]
    [InlineData("IsValidIpAddress('127.0.0.1')", true)]
    [InlineData("IsValidIpAddress('300.1.1.1')", false)]
    [InlineData("IsValidUri('https://example.com/a?b=c')", true)]
    [InlineData("IsValidUrl('not a url')", false)]
    [InlineData("IsValidUserName('jane.doe')", true)]
    [InlineData("HasOnlyAlphaNumerics('Abc123')", true)]
    [InlineData("HasOnlyAlphaNumerics(Name)", false)]
    [InlineData("IsValidCronExpression('0 0 12 * * ?')", true)]
    [InlineData("IsValidCronExpression('every day')", false)]
    public void TextChecks(string criteria, bool fits) => Assert.Equal(fits, Fits(criteria));

    /// <summary>
    /// seconds is the offset added to Moment to get the expected value. For example, '02:00:00'
    /// gives Moment plus 7200 s, and SubstractSecondsFromDate with 90 gives Moment minus 90 s.
    /// </summary>
    [Theory]
    [InlineData("AddUtcTimeSpan(Moment, '02:00:00') = ?", 2 * 3600)]
    [InlineData("AddUtcTimeSpan(Moment, 3600) = ?", 3600)]
    [InlineData("SubstractSecondsFromDate(Moment, 90) = ?", -90)]
    [InlineData("DateTimeDiffInTimeSpan(Moment, AddUtcTimeSpan(Moment, '00:30:00')) = ?", 0)]
    [InlineData("ToLocalDateTime(Moment) = ?", 0)]
    [InlineData("ToUtc(Moment) = ?", 0)]
    public void DateFunctions(string criteria, int seconds)
    {
        // Picks the expected value: DateTimeDiff rows compare with a 30-minute TimeSpan, ToUtc
        // with Moment in UTC, and the rest with Moment plus seconds. For ToLocalDateTime, 0
        // seconds leaves Moment unchanged.
        object expected = criteria switch
        {
            _ when criteria.StartsWith("DateTimeDiff") => (object)TimeSpan.FromMinutes(30),
            _ when criteria.StartsWith("ToUtc") => Moment.ToUniversalTime(),
            _ => Moment.AddSeconds(seconds),
        };
        Assert.True(Fits(criteria, expected));
    }

    [Theory]
    [InlineData("IsWithinRelativeInterval(Moment, null, 1)", true)]
    [InlineData("IsWithinRelativeInterval(Moment, -1, null)", false)]
    [InlineData("IsLastMonth(Moment)", false)]
    [InlineData("IsLastYear(Moment)", false)]
    public void RelativeDateChecks(string criteria, bool fits) => Assert.Equal(fits, Fits(criteria));

    /// <summary>
    /// The stored Duration is 90 minutes, which is 90 × 60 = 5400 seconds and reads "01:30" as
    /// hours and minutes.
    /// </summary>
    [Theory]
    [InlineData("GetNumberOfSecondsInTimeSpan(Duration) = 5400.0")]
    [InlineData("ToHoursAndMinutes(Duration) = '01:30'")]
    public void TimeSpanFunctions(string criteria) => Assert.True(Fits(criteria));

    /// <summary>
    /// A key whose value does not parse as the requested type ('text' read as a date) and a missing
    /// key both give null.
    /// </summary>
    [Theory]
    [InlineData("ExtractBooleanFromJson(Json, 'flag') = True")]
    [InlineData("ExtractNumberFromJson(Json, 'count') = 3.0")]
    [InlineData("ExtractStringFromJson(Json, 'text') = 'hi'")]
    [InlineData("ExtractDateTimeFromJson(Json, 'when') = #2024-01-02 03:04:05#")]
    [InlineData("ExtractDateTimeFromJson(Json, 'text') Is Null")]
    [InlineData("ExtractStringFromJson(Json, 'missing') Is Null")]
    public void JsonExtraction(string criteria) => Assert.True(Fits(criteria));

    /// <summary>
    /// 'Blue' is expected to be found in 'red|blue', so the tag match ignores case.
    /// </summary>
    [Theory]
    [InlineData("IsLocked(This)", false)]
    [InlineData("HasTag('red|blue', 'Blue')", true)]
    [InlineData("HasTag('red|blue', 'green')", false)]
    public void ObjectChecks(string criteria, bool fits) => Assert.Equal(fits, Fits(criteria));
}
