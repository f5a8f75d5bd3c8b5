// Stands in for DevExpress.Export.Xl (the streaming spreadsheet exporter: documents, sheets, rows, cells and their
// formatting), written from this project's callers. It hands the work on to ClosedXML: the document is built in a
// ClosedXML workbook and written to the stream as xlsx when the document is disposed. The stand-in writes xlsx only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ClosedXML.Excel;

namespace DevExpress.Export.Xl
{
    public enum XlDocumentFormat
    {
        Xlsx,
        Xls
    }

    public enum XlHorizontalAlignment
    {
        Left,
        Center,
        Right
    }

    public enum XlVerticalAlignment
    {
        Top,
        Center,
        Bottom
    }

    public enum XlBorderLineStyle
    {
        None,
        Thin,
        Medium,
        Thick
    }

    /// <summary>A color as ARGB.</summary>
    public sealed class XlColor
    {
        private XlColor(int argb)
        {
            Argb = argb;
        }

        public int Argb { get; }

        public static XlColor FromArgb(int argb) => new XlColor(argb);

        public static XlColor FromArgb(int red, int green, int blue) => new XlColor(unchecked((int)0xFF000000) | ((red & 0xFF) << 16) | ((green & 0xFF) << 8) | (blue & 0xFF));

        internal XLColor ToXLColor() => XLColor.FromArgb(Argb);
    }

    public class XlFont
    {
        public bool Bold { get; set; }
    }

    public class XlFill
    {
        private XlFill(XlColor color)
        {
            BackColor = color;
        }

        public XlColor BackColor { get; }

        public static XlFill SolidFill(XlColor color) => new XlFill(color);
    }

    public class XlCellAlignment
    {
        public XlHorizontalAlignment HorizontalAlignment { get; set; }

        public XlVerticalAlignment VerticalAlignment { get; set; }

        public int Indent { get; set; }

        public static XlCellAlignment FromHV(XlHorizontalAlignment horizontalAlignment, XlVerticalAlignment verticalAlignment)
        {
            return new XlCellAlignment { HorizontalAlignment = horizontalAlignment, VerticalAlignment = verticalAlignment };
        }
    }

    /// <summary>Borders of a cell: the outline of each cell, or the lines between cells.</summary>
    public class XlBorder
    {
        public XlColor Color { get; private set; }

        public XlBorderLineStyle LineStyle { get; private set; }

        internal bool Inside { get; private set; }

        public static XlBorder OutlineBorders(XlColor color) => OutlineBorders(color, XlBorderLineStyle.Thin);

        public static XlBorder OutlineBorders(XlColor color, XlBorderLineStyle lineStyle) => new XlBorder { Color = color, LineStyle = lineStyle };

        public static XlBorder InsideBorders(XlColor color, XlBorderLineStyle lineStyle) => new XlBorder { Color = color, LineStyle = lineStyle, Inside = true };
    }

    /// <summary>The formatting a cell, row or column gets: alignment, font, fill, borders and number format.</summary>
    public class XlCellFormatting
    {
        public XlCellAlignment Alignment { get; set; }

        public XlFont Font { get; set; }

        public XlFill Fill { get; set; }

        public XlBorder Border { get; set; }

        /// <summary>An Excel number format.</summary>
        public string NumberFormat { get; set; }

        /// <summary>Takes over what the other formatting sets.</summary>
        public void MergeWith(XlCellFormatting other)
        {
            if (other == null)
            {
                return;
            }

            Alignment = other.Alignment ?? Alignment;
            Font = other.Font ?? Font;
            Fill = other.Fill ?? Fill;
            Border = other.Border ?? Border;
            NumberFormat = other.NumberFormat ?? NumberFormat;
        }

        /// <summary>The formatting of a .NET format string ("N2", "d", "dd.MM.yyyy" ...), as an Excel number format.</summary>
        public static XlCellFormatting FromNetFormat(string formatString, bool isDateTimeFormat)
        {
            return new XlCellFormatting { NumberFormat = NetFormatConverter.ToExcel(formatString, isDateTimeFormat) };
        }

        public static implicit operator XlCellFormatting(XlCellAlignment alignment) => new XlCellFormatting { Alignment = alignment };

        public static implicit operator XlCellFormatting(XlFont font) => new XlCellFormatting { Font = font };

        public static implicit operator XlCellFormatting(XlFill fill) => new XlCellFormatting { Fill = fill };

        public static implicit operator XlCellFormatting(XlBorder border) => new XlCellFormatting { Border = border };

        internal void ApplyTo(IXLStyle style)
        {
            if (Alignment != null)
            {
                style.Alignment.Horizontal = Alignment.HorizontalAlignment switch
                {
                    XlHorizontalAlignment.Left => XLAlignmentHorizontalValues.Left,
                    XlHorizontalAlignment.Center => XLAlignmentHorizontalValues.Center,
                    _ => XLAlignmentHorizontalValues.Right,
                };
                style.Alignment.Vertical = Alignment.VerticalAlignment switch
                {
                    XlVerticalAlignment.Top => XLAlignmentVerticalValues.Top,
                    XlVerticalAlignment.Center => XLAlignmentVerticalValues.Center,
                    _ => XLAlignmentVerticalValues.Bottom,
                };
                if (Alignment.Indent > 0)
                {
                    style.Alignment.Indent = Alignment.Indent;
                }
            }

            if (Font != null)
            {
                style.Font.Bold = Font.Bold;
            }

            if (Fill?.BackColor != null)
            {
                style.Fill.PatternType = XLFillPatternValues.Solid;
                style.Fill.BackgroundColor = Fill.BackColor.ToXLColor();
            }

            if (Border != null)
            {
                var lineStyle = Border.LineStyle switch
                {
                    XlBorderLineStyle.Thin => XLBorderStyleValues.Thin,
                    XlBorderLineStyle.Medium => XLBorderStyleValues.Medium,
                    XlBorderLineStyle.Thick => XLBorderStyleValues.Thick,
                    _ => XLBorderStyleValues.None,
                };
                var color = Border.Color?.ToXLColor() ?? XLColor.Black;

                // Each cell gets its own lines, so outline and inside borders look the same on single cells.
                style.Border.OutsideBorder = lineStyle;
                style.Border.OutsideBorderColor = color;
            }

            if (!string.IsNullOrEmpty(NumberFormat))
            {
                style.NumberFormat.Format = NumberFormat;
            }
        }
    }

    /// <summary>A cell value: a number, text, boolean, date or nothing.</summary>
    public struct XlVariantValue
    {
        private readonly object value;

        private XlVariantValue(object value)
        {
            this.value = value;
        }

        public static readonly XlVariantValue Empty = default;

        /// <summary>Numbers stay numbers, dates dates, booleans booleans; anything else becomes its text.</summary>
        public static XlVariantValue FromObject(object value)
        {
            switch (value)
            {
                case null:
                case DBNull _:
                    return Empty;
                case string text:
                    return new XlVariantValue(text);
                case bool boolean:
                    return new XlVariantValue(boolean);
                case DateTime dateTime:
                    return new XlVariantValue(dateTime);
                case DateTimeOffset dateTimeOffset:
                    return new XlVariantValue(dateTimeOffset.DateTime);
                case TimeSpan timeSpan:
                    return new XlVariantValue(timeSpan);
                case Enum enumValue:
                    return new XlVariantValue(enumValue.ToString());
                case IConvertible convertible when IsNumber(value):
                    return new XlVariantValue(convertible.ToDouble(CultureInfo.InvariantCulture));
                default:
                    return new XlVariantValue(Convert.ToString(value, CultureInfo.CurrentCulture));
            }
        }

        private static bool IsNumber(object value)
        {
            return value is byte || value is sbyte || value is short || value is ushort || value is int || value is uint
                || value is long || value is ulong || value is float || value is double || value is decimal;
        }

        public static implicit operator XlVariantValue(string value) => FromObject(value);

        internal XLCellValue ToXLCellValue()
        {
            switch (value)
            {
                case null:
                    return Blank.Value;
                case string text:
                    return text;
                case bool boolean:
                    return boolean;
                case DateTime dateTime:
                    return dateTime;
                case TimeSpan timeSpan:
                    return timeSpan;
                case double number:
                    return number;
                default:
                    return value.ToString();
            }
        }

        public override string ToString() => value?.ToString() ?? string.Empty;
    }

    /// <summary>A block of cells; a row interval spans all written columns.</summary>
    public sealed class XlCellRange
    {
        internal XlCellRange(int firstRow, int firstColumn, int lastRow, int lastColumn, bool isRowInterval)
        {
            FirstRow = firstRow;
            FirstColumn = firstColumn;
            LastRow = lastRow;
            LastColumn = lastColumn;
            IsRowInterval = isRowInterval;
        }

        public int FirstRow { get; }

        public int FirstColumn { get; }

        public int LastRow { get; }

        public int LastColumn { get; }

        internal bool IsRowInterval { get; }

        public static XlCellRange RowInterval(int firstRow, int lastRow) => new XlCellRange(firstRow, 0, lastRow, 0, true);
    }

    public class XlDocumentProperties
    {
        public string Title { get; set; }
    }

    public class XlDocumentOptions
    {
        internal XlDocumentOptions(XlDocumentFormat format)
        {
            MaxRowCount = format == XlDocumentFormat.Xls ? 65536 : 1048576;
        }

        public CultureInfo Culture { get; set; } = CultureInfo.CurrentCulture;

        public int MaxRowCount { get; }
    }

    public class XlOutlineProperties
    {
        public bool SummaryBelow { get; set; } = true;
    }

    public interface IXlExporter
    {
        IXlDocument CreateDocument(Stream stream);
    }

    public interface IXlDocument : IDisposable
    {
        XlDocumentProperties Properties { get; }

        XlDocumentOptions Options { get; }

        IXlSheet CreateSheet();
    }

    public interface IXlSheet : IDisposable
    {
        string Name { get; set; }

        XlOutlineProperties OutlineProperties { get; }

        IList<XlCellRange> MergedCells { get; }

        XlCellRange AutoFilterRange { get; set; }

        /// <summary>The cells written so far.</summary>
        XlCellRange DataRange { get; }

        IXlColumn CreateColumn();

        IXlRow CreateRow();

        void BeginGroup(bool collapsed);

        void EndGroup();
    }

    public interface IXlColumn : IDisposable
    {
        int WidthInCharacters { get; set; }

        void ApplyFormatting(XlCellFormatting formatting);
    }

    public interface IXlRow : IDisposable
    {
        int RowIndex { get; }

        IXlCell CreateCell();
    }

    public interface IXlCell : IDisposable
    {
        XlVariantValue Value { get; set; }

        void ApplyFormatting(XlCellFormatting formatting);
    }

    public static class XlExport
    {
        /// <summary>An exporter of the format; only xlsx is written.</summary>
        public static IXlExporter CreateExporter(XlDocumentFormat documentFormat)
        {
            // This stub throws NotSupportedException for Xls, unlike DevExpress, whose exporter
            // also writes Xls files.
            if (documentFormat != XlDocumentFormat.Xlsx)
            {
                throw new NotSupportedException($"The stand-in exporter writes xlsx only, not {documentFormat}.");
            }

            return new ClosedXmlExporter(documentFormat);
        }

        private sealed class ClosedXmlExporter : IXlExporter
        {
            private readonly XlDocumentFormat format;

            public ClosedXmlExporter(XlDocumentFormat format)
            {
                this.format = format;
            }

            public IXlDocument CreateDocument(Stream stream) => new Document(stream ?? throw new ArgumentNullException(nameof(stream)), format);
        }

        private sealed class Document : IXlDocument
        {
            private readonly Stream stream;
            private readonly XLWorkbook workbook = new XLWorkbook();
            private bool disposed;

            public Document(Stream stream, XlDocumentFormat format)
            {
                this.stream = stream;
                Options = new XlDocumentOptions(format);
            }

            public XlDocumentProperties Properties { get; } = new XlDocumentProperties();

            public XlDocumentOptions Options { get; }

            public IXlSheet CreateSheet() => new Sheet(workbook.AddWorksheet("Sheet" + (workbook.Worksheets.Count + 1).ToString(CultureInfo.InvariantCulture)));

            public void Dispose()
            {
                if (disposed)
                {
                    return;
                }

                disposed = true;
                if (workbook.Worksheets.Count == 0)
                {
                    workbook.AddWorksheet("Sheet1");
                }

                workbook.Properties.Title = Properties.Title;
                workbook.SaveAs(stream);
                workbook.Dispose();
            }
        }

        private sealed class Sheet : IXlSheet
        {
            private readonly IXLWorksheet worksheet;
            private readonly Stack<int> groupStarts = new Stack<int>();
            private int nextRow;
            private int nextColumn;
            private int lastColumn = -1;

            public Sheet(IXLWorksheet worksheet)
            {
                this.worksheet = worksheet;
            }

            public string Name
            {
                get => worksheet.Name;
                set => worksheet.Name = value;
            }

            public XlOutlineProperties OutlineProperties { get; } = new XlOutlineProperties();

            public IList<XlCellRange> MergedCells { get; } = new List<XlCellRange>();

            public XlCellRange AutoFilterRange { get; set; }

            public XlCellRange DataRange => new XlCellRange(0, 0, Math.Max(nextRow - 1, 0), Math.Max(lastColumn, 0), false);

            internal IXLWorksheet Worksheet => worksheet;

            internal void NoteColumn(int column) => lastColumn = Math.Max(lastColumn, column);

            public IXlColumn CreateColumn() => new Column(this, nextColumn++);

            public IXlRow CreateRow() => new Row(this, nextRow++);

            /// <summary>The rows written from now on until <see cref="EndGroup"/> form an outline group.</summary>
            public void BeginGroup(bool collapsed)
            {
                groupStarts.Push(collapsed ? -nextRow - 1 : nextRow);
            }

            public void EndGroup()
            {
                if (groupStarts.Count == 0)
                {
                    return;
                }

                var start = groupStarts.Pop();
                var collapsed = start < 0;
                if (collapsed)
                {
                    start = -start - 1;
                }

                if (nextRow > start)
                {
                    worksheet.Rows(start + 1, nextRow).Group(collapsed);
                }
            }

            public void Dispose()
            {
                while (groupStarts.Count > 0)
                {
                    EndGroup();
                }

                worksheet.Outline.SummaryVLocation = OutlineProperties.SummaryBelow ? XLOutlineSummaryVLocation.Bottom : XLOutlineSummaryVLocation.Top;
                var columnCount = Math.Max(Math.Max(lastColumn, nextColumn - 1), 0);
                foreach (var merged in MergedCells)
                {
                    var lastMergedColumn = merged.IsRowInterval ? columnCount : merged.LastColumn;
                    if (merged.LastRow > merged.FirstRow || lastMergedColumn > merged.FirstColumn)
                    {
                        worksheet.Range(merged.FirstRow + 1, merged.FirstColumn + 1, merged.LastRow + 1, lastMergedColumn + 1).Merge();
                    }
                }

                if (AutoFilterRange != null && nextRow > 0)
                {
                    var lastFilterColumn = AutoFilterRange.IsRowInterval ? columnCount : AutoFilterRange.LastColumn;
                    worksheet.Range(AutoFilterRange.FirstRow + 1, AutoFilterRange.FirstColumn + 1, AutoFilterRange.LastRow + 1, lastFilterColumn + 1).SetAutoFilter();
                }
            }
        }

        private sealed class Column : IXlColumn
        {
            private readonly Sheet sheet;

            public Column(Sheet sheet, int columnIndex)
            {
                this.sheet = sheet;
                ColumnIndex = columnIndex;
            }

            public int ColumnIndex { get; }

            public int WidthInCharacters
            {
                get => (int)Math.Round(sheet.Worksheet.Column(ColumnIndex + 1).Width);
                set => sheet.Worksheet.Column(ColumnIndex + 1).Width = value;
            }

            public void ApplyFormatting(XlCellFormatting formatting) => formatting?.ApplyTo(sheet.Worksheet.Column(ColumnIndex + 1).Style);

            public void Dispose()
            {
            }
        }

        private sealed class Row : IXlRow
        {
            private readonly Sheet sheet;
            private int nextCell;

            public Row(Sheet sheet, int rowIndex)
            {
                this.sheet = sheet;
                RowIndex = rowIndex;
            }

            public int RowIndex { get; }

            public IXlCell CreateCell()
            {
                var column = nextCell++;
                sheet.NoteColumn(column);
                return new Cell(sheet.Worksheet.Cell(RowIndex + 1, column + 1), RowIndex, column);
            }

            /// <summary>
            /// Disposing a row does nothing in this stub: each cell value goes into the ClosedXML
            /// workbook when it is set, and the whole file is written only when the document is
            /// disposed. DevExpress instead streams each row out to the stream as the row is
            /// finished.
            /// </summary>
            public void Dispose()
            {
            }
        }

        private sealed class Cell : IXlCell
        {
            private readonly IXLCell cell;
            private XlVariantValue value;

            public Cell(IXLCell cell, int rowIndex, int columnIndex)
            {
                this.cell = cell;
                RowIndex = rowIndex;
                ColumnIndex = columnIndex;
            }

            public int RowIndex { get; }

            public int ColumnIndex { get; }

            public XlVariantValue Value
            {
                get => value;
                set
                {
                    this.value = value;
                    cell.Value = value.ToXLCellValue();
                }
            }

            public void ApplyFormatting(XlCellFormatting formatting) => formatting?.ApplyTo(cell.Style);

            public void Dispose()
            {
            }
        }
    }

    /// <summary>Turns .NET format strings into Excel number formats.</summary>
    internal static class NetFormatConverter
    {
        public static string ToExcel(string format, bool isDateTime)
        {
            if (string.IsNullOrWhiteSpace(format))
            {
                return null;
            }

            format = format.Trim();
            if (format.StartsWith("{0:", StringComparison.Ordinal) && format.EndsWith("}", StringComparison.Ordinal))
            {
                format = format.Substring(3, format.Length - 4);
            }

            var dateTimeFormat = CultureInfo.CurrentCulture.DateTimeFormat;
            if (format.Length == 1)
            {
                if (isDateTime)
                {
                    switch (format[0])
                    {
                        case 'd': return DateToExcel(dateTimeFormat.ShortDatePattern);
                        case 'D': return DateToExcel(dateTimeFormat.LongDatePattern);
                        case 't': return DateToExcel(dateTimeFormat.ShortTimePattern);
                        case 'T': return DateToExcel(dateTimeFormat.LongTimePattern);
                        case 'g': return DateToExcel(dateTimeFormat.ShortDatePattern + " " + dateTimeFormat.ShortTimePattern);
                        case 'G': return DateToExcel(dateTimeFormat.ShortDatePattern + " " + dateTimeFormat.LongTimePattern);
                        case 'f': return DateToExcel(dateTimeFormat.LongDatePattern + " " + dateTimeFormat.ShortTimePattern);
                        case 'F': return DateToExcel(dateTimeFormat.FullDateTimePattern);
                    }
                }
            }

            if (!isDateTime && format.Length >= 1 && char.IsLetter(format[0]) && (format.Length == 1 || format.Skip(1).All(char.IsDigit)))
            {
                var digits = format.Length > 1 ? int.Parse(format.Substring(1), CultureInfo.InvariantCulture) : -1;
                string Decimals(int defaultDigits) => (digits < 0 ? defaultDigits : digits) > 0 ? "." + new string('0', digits < 0 ? defaultDigits : digits) : string.Empty;
                switch (char.ToUpperInvariant(format[0]))
                {
                    case 'N': return "#,##0" + Decimals(2);
                    case 'F': return "0" + Decimals(2);
                    case 'D': return digits > 0 ? new string('0', digits) : "0";
                    case 'P': return "0" + Decimals(2) + "%";
                    case 'C': return "#,##0" + Decimals(2);
                    case 'E': return "0" + Decimals(6) + "E+00";
                }
            }

            return isDateTime ? DateToExcel(format) : format;
        }

        /// <summary>.NET date patterns mostly read the same in Excel; the differences are the AM/PM and fraction markers.</summary>
        private static string DateToExcel(string pattern)
        {
            return pattern.Replace("tt", "AM/PM").Replace("fff", "000").Replace("ff", "00");
        }
    }
}
