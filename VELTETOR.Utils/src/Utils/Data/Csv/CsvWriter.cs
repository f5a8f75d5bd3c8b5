/*
 * Collects rows in memory, one AppendLine per WriteRow. ExportCsv returns everything written so
 * far and does not clear the buffer.
 */
using System.Text;

namespace VELTETOR.Utils.Data.Csv
{
  public class CsvWriter : ICsvWriter
  {
    public CsvWriter()
    {
      CsvStringBuilder = new StringBuilder();
    }

    protected StringBuilder CsvStringBuilder { get; set; }

    public string ExportCsv()
    {
      return CsvStringBuilder.ToString();
    }

    public void WriteRow(CsvRow row)
    {
      this.CsvStringBuilder.AppendLine(row.GetLineText(Separator));
    }

    private char separator;

    public char Separator
    {
      get
      {
        // An unset separator ('\0') reads as the standard comma and is stored.
        if (separator == '\0')
        {
          separator = CsvStreamWriter.STANDARD_SEPARATOR;
        }
        return separator;
      }
      set
      {
        separator = value;
      }
    }
  }
}
