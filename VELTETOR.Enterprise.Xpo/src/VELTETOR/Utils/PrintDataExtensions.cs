using System.Data;
using System.Linq;
using System.Text;

namespace VELTETOR.Utils;

/// <summary>
/// Prints data tables as plain text: a header line with the column names, a dashed line and one
/// line per row, each column padded to its widest value. The text goes to the string builder set
/// by <see cref="SetOutputStringBuilder"/>, or to the console when none is set.
/// </summary>
public static class PrintDataExtensions
{
    private const string ColumnSeparator = " | ";

    private static StringBuilder? _output;

    /// <summary>
    /// Later prints append to this builder; null sends them to the console again.
    /// </summary>
    public static void SetOutputStringBuilder(StringBuilder? builder)
    {
        _output = builder;
    }

    public static void Print(this DataTable table)
    {
        var columns = table.Columns.Cast<DataColumn>().ToArray();
        var rows = table.Rows.Cast<DataRow>().Select(row => columns.Select(column => row.IsNull(column) ? string.Empty : row[column].ToString() ?? string.Empty).ToArray()).ToArray();
        var widths = columns.Select((column, i) => rows.Select(row => row[i].Length).Prepend(column.ColumnName.Length).Max()).ToArray();

        var text = new StringBuilder();
        text.AppendLine(string.Join(ColumnSeparator, columns.Select((column, i) => column.ColumnName.PadRight(widths[i]))).TrimEnd());
        text.AppendLine(string.Join(ColumnSeparator.Replace(' ', '-'), widths.Select(width => new string('-', width))));
        foreach (var row in rows)
        {
            text.AppendLine(string.Join(ColumnSeparator, row.Select((value, i) => value.PadRight(widths[i]))).TrimEnd());
        }

        Write(text.ToString());
    }

    private static void Write(string text)
    {
        if (_output != null)
        {
            _output.Append(text);
        }
        else
        {
            System.Console.Write(text);
        }
    }
}
