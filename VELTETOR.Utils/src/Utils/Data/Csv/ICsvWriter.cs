namespace VELTETOR.Utils.Data.Csv
{
  /// <summary>
  /// Writes <see cref="CsvRow"/>s with a separator.
  /// </summary>
  public interface ICsvWriter
  {
    char Separator { get; set; }

    void WriteRow(CsvRow row);
  }
}
