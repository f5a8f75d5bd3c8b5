namespace VELTETOR.Utils.Intervals
{
  /// <summary>
  /// A time interval with fixed bounds.
  /// </summary>
  public class DateTimeInterval : IDateTimeInterval
  {
    public DateTime From { get; set; }
    public DateTime To { get; set; }

    public DateTimeInterval(DateTime from, DateTime to)
    {
      this.From = from;
      this.To = to;
    }
  }
}
