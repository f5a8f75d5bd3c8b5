/*
 * Holds one CSV record as an ordered list of field strings and renders it as one line, escaping
 * each field with CsvStreamWriter.ConvertToCsvSafeText. The rendered text is cached in lineText,
 * and Add or a changed Separator clears the cache.
 */
using System.Text;

namespace VELTETOR.Utils.Data.Csv
{
  public class CsvRow
  {

    private List<string> Fields { get; set; }
    private char separator;
    private string lineText;

    public CsvRow() : this(separator: ',')
    {
    }
    public CsvRow(char separator)
    {
      this.separator = separator;
      lineText = null;
      Fields = new List<string>();
    }

    public void Add(string value)
    {
      lineText = null;
      Fields.Add(value);
    }

    public char Separator
    {
      get
      {
        // An unset separator ('\0') falls back to the standard comma on first read and is stored.
        if (separator == '\0')
        {
          separator = CsvStreamWriter.STANDARD_SEPARATOR;
        }
        return separator;
      }
      set
      {
        if (separator != value)
        {
          lineText = null;
          separator = value;
        }
      }
    }

    /// <summary>
    /// The argument is used only when the cache is empty; later calls return the cached line
    /// whatever separator they pass. Fields a and b"c with ';' give a;"b""c".
    /// </summary>
    public string GetLineText(char separator)
    {
      if (lineText == null)
      {
        StringBuilder sb = new StringBuilder();
        bool firstValue = true;
        foreach (string value in Fields)
        {
          if (!firstValue)
          {
            sb.Append(separator);
          }

          sb.Append(CsvStreamWriter.ConvertToCsvSafeText(value));
          firstValue = false;
        }

        lineText = sb.ToString();
      }
      return lineText;
    }
  }
}
