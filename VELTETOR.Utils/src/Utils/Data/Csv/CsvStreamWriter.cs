/*
 * Writes CsvRow lines to a stream or file through StreamWriter, using this writer's Separator, and
 * provides the field escaping that CsvRow relies on.
 */
using System.Text;

namespace VELTETOR.Utils.Data.Csv
{
  public class CsvStreamWriter : StreamWriter, ICsvWriter
  {
    public const char STANDARD_SEPARATOR = ',';

    private char separator;

    public CsvStreamWriter(Stream stream) : base(stream)
    {
    }

    public CsvStreamWriter(string filename) : base(filename)
    {

    }

    public CsvStreamWriter(Stream stream, Encoding encoding) : base(stream, encoding)
    {
    }

    public char Separator
    {
      get
      {
        if (separator == '\0')
        {
          separator = STANDARD_SEPARATOR;
        }
        return separator;
      }
      set
      {
        separator = value;
      }
    }

    public void WriteRow(CsvRow row)
    {
      WriteLine(row.GetLineText(Separator));
    }

    /// <summary>
    /// Returns the input unchanged unless it holds a double quote, the standard comma, CR or LF. In
    /// that case every quote is doubled and the whole is wrapped in quotes, so say "hi" becomes
    /// "say ""hi""". A null input throws at IndexOfAny.
    /// </summary>
    public static string ConvertToCsvSafeText(string inputText)
    {
      if (inputText.IndexOfAny(new char[] { (char)34, CsvStreamWriter.STANDARD_SEPARATOR, '\n', '\r' }) == -1)
      {
        return inputText;
      }

      return string.Format("\"{0}\"", inputText.Replace("\"", "\"\""));
    }
  }
}
