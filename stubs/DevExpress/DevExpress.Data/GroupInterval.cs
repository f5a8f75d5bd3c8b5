// Stands in for DevExpress.Data.GroupInterval (how the values of a column are grouped), written from this project's
// callers.
namespace DevExpress.Data
{
    public enum GroupInterval
    {
        Default,
        Value,
        Date,
        DateMonth,
        DateYear,
        DateRange,
        DateHour,
        DateHourMinute,
        DateHourMinuteSecond,
        Alphabetical,
        DisplayText
    }
}
