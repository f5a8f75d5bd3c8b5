namespace VELTETOR.Utils.Intervals
{
  /// <summary>
  /// A time interval given by its bounds.
  /// </summary>
  public interface IDateTimeInterval
  {
    DateTime From { get; set; }
    DateTime To { get; set; }
  }
}
