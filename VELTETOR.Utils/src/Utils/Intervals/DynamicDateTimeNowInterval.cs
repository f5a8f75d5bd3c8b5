/*
 * Describes an interval relative to now as two offsets and builds a DateTimeInterval from
 * DateTimeProvider.Now on each call. Both offsets are subtracted, so FromTime 24 hours and ToTime
 * zero cover the last day up to now.
 */
namespace VELTETOR.Utils.Intervals
{
  public class DynamicDateTimeNowInterval
  {
    public TimeSpan FromTime { get; set; }
    public TimeSpan ToTime { get; set; }

    public DynamicDateTimeNowInterval(TimeSpan fromTime, TimeSpan toTime)
    {
      this.FromTime = fromTime;
      this.ToTime = toTime;
    }

    public DateTimeInterval GetCurrentInterval()
    {
      var now = DateTimeProvider.Now;

      return new DateTimeInterval(now.Subtract(FromTime), now.Subtract(ToTime));
    }
  }
}
