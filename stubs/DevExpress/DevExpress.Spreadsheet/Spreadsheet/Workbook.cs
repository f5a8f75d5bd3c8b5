// Stands in for DevExpress.Spreadsheet (the workbook API: worksheets, cells, ranges, rows, columns and styles) and
// DevExpress.Office.DocumentUnit, written from this project's callers. It hands the work on to ClosedXML: a Workbook
// wraps a ClosedXML workbook, which reads and writes the xlsx files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ClosedXML.Excel;

namespace DevExpress.Office
{
    /// <summary>The unit sizes (column widths) are given in.</summary>
    public enum DocumentUnit
    {
        /// <summary>1/300 inch.</summary>
        Document,
        Inch,
        Millimeter,
        Centimeter,
        Point
    }
}

namespace DevExpress.Spreadsheet
{
    public enum DocumentFormat
    {
        Xlsx
    }

    public enum BuiltInStyleId
    {
        Output,
        Explanatory
    }

    /// <summary>A named cell style.</summary>
    public class Style
    {
        internal Style(string name, Action<IXLStyle> apply)
        {
            Name = name;
            Apply = apply;
        }

        public string Name { get; }

        internal Action<IXLStyle> Apply { get; }
    }

    public class StyleCollection
    {
        private readonly Dictionary<BuiltInStyleId, Style> builtIn = new Dictionary<BuiltInStyleId, Style>
        {
            [BuiltInStyleId.Output] = new Style("Output", s =>
            {
                s.Font.Bold = true;
                s.Font.FontColor = XLColor.FromArgb(0x3F, 0x3F, 0x3F);
                s.Fill.PatternType = XLFillPatternValues.Solid;
                s.Fill.BackgroundColor = XLColor.FromArgb(0xF2, 0xF2, 0xF2);
                s.Border.OutsideBorder = XLBorderStyleValues.Thin;
                s.Border.OutsideBorderColor = XLColor.FromArgb(0x3F, 0x3F, 0x3F);
            }),
            [BuiltInStyleId.Explanatory] = new Style("Explanatory Text", s =>
            {
                s.Font.Italic = true;
                s.Font.FontColor = XLColor.FromArgb(0x7F, 0x7F, 0x7F);
            }),
        };

        public Style this[BuiltInStyleId id] => builtIn[id];
    }

    /// <summary>A cell value: text, a number, a boolean, a date or nothing.</summary>
    /// <summary>The kind of value a cell holds.</summary>
    public enum CellValueType
    {
        None,
        Boolean,
        Numeric,
        DateTime,
        Text,
        Error,
        Unknown
    }

    /// <summary>An error value of a cell (of a formula): its text, "#DIV/0!" say.</summary>
    public class ErrorValueInfo
    {
        internal ErrorValueInfo(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public string Description => Name;

        public override string ToString() => Name;
    }

    public class CellValue
    {
        private readonly object value;

        private CellValue(object value)
        {
            this.value = value;
        }

        public static readonly CellValue Empty = new CellValue(null);

        /// <summary>The text of a text value; null for other values.</summary>
        public string TextValue => value as string;

        public bool IsEmpty => value == null;

        public bool IsText => value is string;

        public bool IsBoolean => value is bool;

        public bool IsNumeric => value is double;

        public bool IsDateTime => value is DateTime;

        public bool IsError => value is ErrorValueInfo;

        public bool BooleanValue => value is bool b && b;

        public double NumericValue => value is double d ? d : 0;

        public DateTime DateTimeValue => value is DateTime dt ? dt : default;

        public ErrorValueInfo ErrorValue => value as ErrorValueInfo;

        public CellValueType Type
        {
            get
            {
                switch (value)
                {
                    case null: return CellValueType.None;
                    case bool _: return CellValueType.Boolean;
                    case double _: return CellValueType.Numeric;
                    case DateTime _: return CellValueType.DateTime;
                    case string _: return CellValueType.Text;
                    case ErrorValueInfo _: return CellValueType.Error;
                    default: return CellValueType.Unknown;
                }
            }
        }

        /// <summary>The value as a .NET value: text, number, bool, date, time span; null for an empty cell or an error.</summary>
        internal object ObjectValue => value is ErrorValueInfo ? null : value;

        public static implicit operator CellValue(string text) => text == null ? Empty : new CellValue(text);

        public static implicit operator CellValue(double number) => new CellValue(number);

        public static implicit operator CellValue(float number) => new CellValue((double)number);

        public static implicit operator CellValue(decimal number) => new CellValue((double)number);

        public static implicit operator CellValue(int number) => new CellValue((double)number);

        public static implicit operator CellValue(long number) => new CellValue((double)number);

        public static implicit operator CellValue(bool boolean) => new CellValue(boolean);

        public static implicit operator CellValue(DateTime dateTime) => new CellValue(dateTime);

        /// <summary>The cell value of a .NET value: text, a number, a boolean, a date or a time span; the text of any other value.</summary>
        internal static CellValue FromObject(object value)
        {
            switch (value)
            {
                case null:
                case DBNull _:
                    return Empty;
                case string _:
                case bool _:
                case DateTime _:
                case TimeSpan _:
                    return new CellValue(value);
                case IConvertible convertible when convertible.GetTypeCode() >= TypeCode.SByte && convertible.GetTypeCode() <= TypeCode.Decimal:
                    return new CellValue(convertible.ToDouble(CultureInfo.InvariantCulture));
                default:
                    return new CellValue(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }

        internal static CellValue FromXL(XLCellValue xlValue)
        {
            switch (xlValue.Type)
            {
                case XLDataType.Text:
                    return new CellValue(xlValue.GetText());
                case XLDataType.Number:
                    return new CellValue(xlValue.GetNumber());
                case XLDataType.Boolean:
                    return new CellValue(xlValue.GetBoolean());
                case XLDataType.DateTime:
                    return new CellValue(xlValue.GetDateTime());
                case XLDataType.TimeSpan:
                    return new CellValue(xlValue.GetTimeSpan());
                case XLDataType.Error:
                    return new CellValue(new ErrorValueInfo(ErrorText(xlValue.GetError())));
                default:
                    return Empty;
            }
        }

        private static string ErrorText(XLError error)
        {
            switch (error)
            {
                case XLError.CellReference: return "#REF!";
                case XLError.DivisionByZero: return "#DIV/0!";
                case XLError.IncompatibleValue: return "#VALUE!";
                case XLError.NameNotRecognized: return "#NAME?";
                case XLError.NoValueAvailable: return "#N/A";
                case XLError.NullValue: return "#NULL!";
                case XLError.NumberInvalid: return "#NUM!";
                default: return "#" + error.ToString().ToUpperInvariant();
            }
        }

        internal XLCellValue ToXL()
        {
            switch (value)
            {
                case string text:
                    return text;
                case double number:
                    return number;
                case bool boolean:
                    return boolean;
                case DateTime dateTime:
                    return dateTime;
                case TimeSpan timeSpan:
                    return timeSpan;
                default:
                    return Blank.Value;
            }
        }

        /// <summary>The value as text; numbers and dates in the invariant culture; empty for no value.</summary>
        public override string ToString()
        {
            switch (value)
            {
                case null:
                    return string.Empty;
                case double number:
                    return number.ToString("R", CultureInfo.InvariantCulture);
                case IFormattable formattable:
                    return formattable.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }
    }

    /// <summary>A block of cells; cells are addressed relative to its top left cell, also beyond its bounds.</summary>
    public class CellRange
    {
        private readonly IXLWorksheet worksheet;
        private readonly int firstRow;
        private readonly int firstColumn;

        internal CellRange(IXLWorksheet worksheet, int firstRow, int firstColumn, int rowCount, int columnCount)
        {
            this.worksheet = worksheet;
            this.firstRow = firstRow;
            this.firstColumn = firstColumn;
            RowCount = rowCount;
            ColumnCount = columnCount;
        }

        public int RowCount { get; }

        public int ColumnCount { get; }

        /// <summary>The formula of the top left cell ("=A1+1", say); empty when it has none.</summary>
        public string Formula => worksheet.Cell(firstRow, firstColumn).HasFormula ? "=" + worksheet.Cell(firstRow, firstColumn).FormulaA1 : string.Empty;

        public Cell this[int rowOffset, int columnOffset] => new Cell(worksheet.Cell(firstRow + rowOffset, firstColumn + columnOffset));

        /// <summary>The range as a ClosedXML range (null for a range of no cells).</summary>
        internal IXLRange XLRange() =>
            RowCount < 1 || ColumnCount < 1 ? null : worksheet.Range(firstRow, firstColumn, firstRow + RowCount - 1, firstColumn + ColumnCount - 1);
    }

    /// <summary>A single cell (a range of one cell).</summary>
    public class Cell : CellRange
    {
        private readonly IXLCell cell;

        internal Cell(IXLCell cell)
            : base(cell.Worksheet, cell.Address.RowNumber, cell.Address.ColumnNumber, 1, 1)
        {
            this.cell = cell;
        }

        public int RowIndex => cell.Address.RowNumber - 1;

        public int ColumnIndex => cell.Address.ColumnNumber - 1;

        public CellValue Value
        {
            get => CellValue.FromXL(cell.Value);
            set => cell.Value = (value ?? CellValue.Empty).ToXL();
        }

        public Style Style
        {
            set => value?.Apply(cell.Style);
        }

        public SpreadsheetFont Font => new SpreadsheetFont(() => cell.Style);

        /// <summary>The width of the cell's column in characters of the default font.</summary>
        public double ColumnWidthInCharacters
        {
            get => cell.WorksheetColumn().Width;
            set => cell.WorksheetColumn().Width = value;
        }
    }

    public class Protection
    {
        private readonly Func<IXLStyle> style;

        internal Protection(Func<IXLStyle> style)
        {
            this.style = style;
        }

        public bool Locked
        {
            get => style().Protection.Locked;
            set => style().Protection.Locked = value;
        }
    }

    [Flags]
    public enum SpreadsheetFontStyle
    {
        Regular = 0,
        Bold = 1,
        Italic = 2,
        BoldItalic = Bold | Italic
    }

    public class SpreadsheetFont
    {
        private readonly Func<IXLStyle> style;

        internal SpreadsheetFont(Func<IXLStyle> style)
        {
            this.style = style;
        }

        public bool Bold
        {
            get => style().Font.Bold;
            set => style().Font.Bold = value;
        }

        public SpreadsheetFontStyle FontStyle
        {
            get => (style().Font.Bold ? SpreadsheetFontStyle.Bold : 0) | (style().Font.Italic ? SpreadsheetFontStyle.Italic : 0);
            set
            {
                style().Font.Bold = (value & SpreadsheetFontStyle.Bold) != 0;
                style().Font.Italic = (value & SpreadsheetFontStyle.Italic) != 0;
            }
        }
    }

    public class Column
    {
        private readonly Worksheet worksheet;
        private readonly IXLColumn column;

        internal Column(Worksheet worksheet, IXLColumn column)
        {
            this.worksheet = worksheet;
            this.column = column;
            Protection = new Protection(() => column.Style);
        }

        /// <summary>The width in the workbook's <see cref="Workbook.Unit"/>.</summary>
        public double Width
        {
            get => worksheet.Workbook.CharactersToUnit(column.Width);
            set => column.Width = worksheet.Workbook.UnitToCharacters(value);
        }

        public Protection Protection { get; }
    }

    public class Row
    {
        private readonly IXLRow row;

        internal Row(IXLRow row)
        {
            this.row = row;
            Protection = new Protection(() => row.Style);
            Font = new SpreadsheetFont(() => row.Style);
        }

        public Protection Protection { get; }

        public SpreadsheetFont Font { get; }

        public Style Style
        {
            set => value?.Apply(row.Style);
        }
    }

    public class ColumnCollection
    {
        private readonly Worksheet worksheet;

        internal ColumnCollection(Worksheet worksheet)
        {
            this.worksheet = worksheet;
        }

        public Column this[int index] => new Column(worksheet, worksheet.XLWorksheet.Column(index + 1));
    }

    public class RowCollection
    {
        private readonly Worksheet worksheet;

        internal RowCollection(Worksheet worksheet)
        {
            this.worksheet = worksheet;
        }

        public Row this[int index] => new Row(worksheet.XLWorksheet.Row(index + 1));
    }

    public class Worksheet
    {
        private int frozenRows;
        private int frozenColumns;

        internal Worksheet(Workbook workbook, IXLWorksheet worksheet)
        {
            Workbook = workbook;
            XLWorksheet = worksheet;
            Columns = new ColumnCollection(this);
            Rows = new RowCollection(this);
            Range = new RangeProvider(worksheet);
        }

        /// <summary>Gives the ranges of the sheet by their bounds.</summary>
        public RangeProvider Range { get; }

        /// <summary>
        /// Writes the rows of the table into the sheet from the cell at the zero-based row and column, the column names
        /// first when <paramref name="addHeader"/> is set.
        /// </summary>
        public void Import(System.Data.DataTable dataTable, bool addHeader, int firstRowIndex, int firstColumnIndex)
        {
            if (dataTable == null)
            {
                throw new ArgumentNullException(nameof(dataTable));
            }

            int row = firstRowIndex + 1;
            if (addHeader)
            {
                for (int column = 0; column < dataTable.Columns.Count; column++)
                {
                    XLWorksheet.Cell(row, firstColumnIndex + 1 + column).Value = dataTable.Columns[column].ColumnName;
                }

                row++;
            }

            foreach (System.Data.DataRow dataRow in dataTable.Rows)
            {
                for (int column = 0; column < dataTable.Columns.Count; column++)
                {
                    XLWorksheet.Cell(row, firstColumnIndex + 1 + column).Value = CellValue.FromObject(dataRow[column]).ToXL();
                }

                row++;
            }
        }

        /// <summary>Clears the values and formats of the cells of the range.</summary>
        public void Clear(CellRange range) => range?.XLRange()?.Clear();

        /// <summary>Makes the row (zero-based) the first one in view.</summary>
        public void ScrollToRow(int rowIndex) => XLWorksheet.SheetView.TopLeftCellAddress = XLWorksheet.Cell(rowIndex + 1, 1).Address;

        internal Workbook Workbook { get; }

        internal IXLWorksheet XLWorksheet { get; }

        public string Name
        {
            get => XLWorksheet.Name;
            set => XLWorksheet.Name = value;
        }

        public ColumnCollection Columns { get; }

        public RowCollection Rows { get; }

        /// <summary>A cell by its A1 reference.</summary>
        public Cell this[string reference] => new Cell(XLWorksheet.Cell(reference));

        /// <summary>A cell by zero-based row and column.</summary>
        public Cell this[int rowIndex, int columnIndex] => new Cell(XLWorksheet.Cell(rowIndex + 1, columnIndex + 1));

        /// <summary>The block from the first to the last used cell; the first cell alone for an empty sheet.</summary>
        public CellRange GetUsedRange()
        {
            var used = XLWorksheet.RangeUsed();
            if (used == null)
            {
                return new CellRange(XLWorksheet, 1, 1, 1, 1);
            }

            var first = used.FirstCell().Address;
            return new CellRange(XLWorksheet, first.RowNumber, first.ColumnNumber, used.RowCount(), used.ColumnCount());
        }

        /// <summary>The block from the first to the last cell that holds a value; no cells for a sheet without values.</summary>
        public CellRange GetDataRange()
        {
            var used = XLWorksheet.RangeUsed();
            if (used == null)
            {
                return new CellRange(XLWorksheet, 1, 1, 0, 0);
            }

            var first = used.FirstCell().Address;
            return new CellRange(XLWorksheet, first.RowNumber, first.ColumnNumber, used.RowCount(), used.ColumnCount());
        }

        /// <summary>The zero-based position of the sheet in the workbook.</summary>
        public int Index => XLWorksheet.Position - 1;

        /// <summary>Computes the formulas of the sheet.</summary>
        public void Calculate() => XLWorksheet.RecalculateAllFormulas();

        /// <summary>Keeps the rows up to and including <paramref name="rowOffset"/> in view.</summary>
        public void FreezeRows(int rowOffset)
        {
            frozenRows = rowOffset + 1;
            XLWorksheet.SheetView.Freeze(frozenRows, frozenColumns);
        }

        /// <summary>Keeps the columns up to and including <paramref name="columnOffset"/> in view.</summary>
        public void FreezeColumns(int columnOffset)
        {
            frozenColumns = columnOffset + 1;
            XLWorksheet.SheetView.Freeze(frozenRows, frozenColumns);
        }
    }

    /// <summary>Gives ranges of a sheet.</summary>
    public class RangeProvider
    {
        private readonly IXLWorksheet worksheet;

        internal RangeProvider(IXLWorksheet worksheet)
        {
            this.worksheet = worksheet;
        }

        /// <summary>The range from the left, top to the right, bottom cell (zero-based column and row indexes, bounds included).</summary>
        public CellRange FromLTRB(int leftColumnIndex, int topRowIndex, int rightColumnIndex, int bottomRowIndex) =>
            new CellRange(worksheet, topRowIndex + 1, leftColumnIndex + 1, Math.Max(0, bottomRowIndex - topRowIndex + 1), Math.Max(0, rightColumnIndex - leftColumnIndex + 1));
    }

    public class WorksheetCollection : IEnumerable<Worksheet>
    {
        private readonly Workbook workbook;

        internal WorksheetCollection(Workbook workbook)
        {
            this.workbook = workbook;
        }

        public int Count => workbook.XLWorkbook.Worksheets.Count;

        public Worksheet this[int index] => new Worksheet(workbook, workbook.XLWorkbook.Worksheet(index + 1));

        /// <summary>Adds a sheet at the end, named "SheetN" by the first free number.</summary>
        public Worksheet Add()
        {
            var number = Count + 1;
            while (workbook.XLWorkbook.Worksheets.Contains("Sheet" + number.ToString(CultureInfo.InvariantCulture)))
            {
                number++;
            }

            return new Worksheet(workbook, workbook.XLWorkbook.AddWorksheet("Sheet" + number.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>Adds a sheet of the name at the end.</summary>
        public Worksheet Add(string name) => new Worksheet(workbook, workbook.XLWorkbook.AddWorksheet(name));

        public IEnumerator<Worksheet> GetEnumerator() => workbook.XLWorkbook.Worksheets.Select(w => new Worksheet(workbook, w)).ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A workbook; a new one has one empty sheet.</summary>
    /// <summary>A workbook that documents are loaded into.</summary>
    public interface IWorkbook : IDisposable
    {
        void LoadDocument(Stream stream, DocumentFormat format);

        void LoadDocument(byte[] content, DocumentFormat format);

        /// <summary>The document in the format, as bytes.</summary>
        byte[] SaveDocument(DocumentFormat format);
    }

    public class Workbook : IWorkbook
    {
        public Workbook()
        {
            XLWorkbook = new XLWorkbook();
            XLWorkbook.AddWorksheet("Sheet1");
            Worksheets = new WorksheetCollection(this);
        }

        internal XLWorkbook XLWorkbook { get; private set; }

        public WorksheetCollection Worksheets { get; }

        public StyleCollection Styles { get; } = new StyleCollection();

        /// <summary>The unit of sizes such as column widths.</summary>
        public Office.DocumentUnit Unit { get; set; } = Office.DocumentUnit.Document;

        /// <summary>Replaces the content with the document read from the stream.</summary>
        public void LoadDocument(Stream stream, DocumentFormat format)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            var loaded = new XLWorkbook(stream);
            XLWorkbook.Dispose();
            XLWorkbook = loaded;
        }

        public void LoadDocument(string fileName, DocumentFormat format)
        {
            using (var stream = File.OpenRead(fileName))
            {
                LoadDocument(stream, format);
            }
        }

        /// <summary>Computes the formulas of all sheets.</summary>
        public void CalculateFull() => XLWorkbook.RecalculateAllFormulas();

        public void LoadDocument(byte[] content, DocumentFormat format)
        {
            if (content == null)
            {
                throw new ArgumentNullException(nameof(content));
            }

            using (var stream = new MemoryStream(content))
            {
                LoadDocument(stream, format);
            }
        }

        public void SaveDocument(string fileName, DocumentFormat format)
        {
            XLWorkbook.SaveAs(fileName);
        }

        public byte[] SaveDocument(DocumentFormat format)
        {
            using (var stream = new MemoryStream())
            {
                XLWorkbook.SaveAs(stream);
                return stream.ToArray();
            }
        }

        /// <summary>Replaces the content with the document of the bytes (xlsx, the one format read).</summary>
        public void LoadDocument(byte[] content) => LoadDocument(content, DocumentFormat.Xlsx);

        // Column widths are kept in characters of the default font (about 7 pixels plus 5 pixels of padding at 96 dpi).
        private double UnitToPixels(double value)
        {
            switch (Unit)
            {
                case Office.DocumentUnit.Inch:
                    return value * 96;
                case Office.DocumentUnit.Millimeter:
                    return value * 96 / 25.4;
                case Office.DocumentUnit.Centimeter:
                    return value * 96 / 2.54;
                case Office.DocumentUnit.Point:
                    return value * 96 / 72;
                default:
                    return value * 96 / 300;
            }
        }

        internal double UnitToCharacters(double value) => Math.Max(0, (UnitToPixels(value) - 5) / 7);

        internal double CharactersToUnit(double characters) => (characters * 7 + 5) / UnitToPixels(1);

        public void Dispose()
        {
            XLWorkbook?.Dispose();
        }
    }
}
