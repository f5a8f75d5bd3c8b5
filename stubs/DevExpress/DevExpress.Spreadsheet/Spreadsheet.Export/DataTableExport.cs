// Stands in for DevExpress.Spreadsheet.Export (reading a range of a worksheet into a DataTable), written from this
// project's callers. The columns take their names from the header row and their types from the first data row; each
// cell is converted to its column's type, and a cell that cannot be (an error value, text in a number column) raises
// CellValueConversionError: the handler may give the value to store (null by default), skip the row or stop the export.
using System;
using System.Data;
using System.Globalization;

namespace DevExpress.Spreadsheet.Export
{
    /// <summary>How converting a cell value went.</summary>
    public enum ConversionResult
    {
        Success,
        InvalidValue
    }

    /// <summary>What the export does after a cell failed to convert.</summary>
    public enum DataTableExporterAction
    {
        Continue,
        SkipRecord,
        Stop
    }

    public class DataTableExportOptions
    {
        /// <summary>Whether rows whose cells are all empty are left out.</summary>
        public bool SkipEmptyRows { get; set; }
    }

    public class CellValueConversionErrorEventArgs : EventArgs
    {
        internal CellValueConversionErrorEventArgs(Cell cell, CellValue cellValue, DataColumn dataColumn, ConversionResult conversionResult)
        {
            Cell = cell;
            CellValue = cellValue;
            DataColumn = dataColumn;
            ConversionResult = conversionResult;
        }

        public ConversionResult ConversionResult { get; }

        public DataTableExporterAction Action { get; set; } = DataTableExporterAction.Continue;

        /// <summary>The value stored in the table for the cell; null (DBNull) unless the handler sets one.</summary>
        public object DataTableValue { get; set; }

        public Cell Cell { get; }

        public CellValue CellValue { get; }

        public DataColumn DataColumn { get; }
    }

    /// <summary>Fills a DataTable with the rows of a range.</summary>
    public class DataTableExporter
    {
        private readonly CellRange range;
        private readonly DataTable dataTable;
        private readonly bool rangeHasHeaders;

        internal DataTableExporter(CellRange range, DataTable dataTable, bool rangeHasHeaders)
        {
            this.range = range;
            this.dataTable = dataTable;
            this.rangeHasHeaders = rangeHasHeaders;
        }

        public DataTableExportOptions Options { get; } = new DataTableExportOptions();

        public event EventHandler<CellValueConversionErrorEventArgs> CellValueConversionError;

        public void Export()
        {
            dataTable.BeginLoadData();
            try
            {
                for (int row = rangeHasHeaders ? 1 : 0; row < range.RowCount; row++)
                {
                    var dataRow = dataTable.NewRow();
                    var action = DataTableExporterAction.Continue;
                    bool empty = true;
                    for (int column = 0; column < range.ColumnCount && column < dataTable.Columns.Count; column++)
                    {
                        var cell = range[row, column];
                        var cellValue = cell.Value;
                        empty &= cellValue.IsEmpty;
                        var dataColumn = dataTable.Columns[column];
                        if (TryConvert(cellValue, dataColumn.DataType, out var value))
                        {
                            dataRow[column] = value ?? DBNull.Value;
                            continue;
                        }

                        var args = new CellValueConversionErrorEventArgs(cell, cellValue, dataColumn, ConversionResult.InvalidValue);
                        CellValueConversionError?.Invoke(this, args);
                        dataRow[column] = args.DataTableValue ?? DBNull.Value;
                        action = args.Action;
                        if (action != DataTableExporterAction.Continue)
                        {
                            break;
                        }
                    }

                    if (action == DataTableExporterAction.Stop)
                    {
                        break;
                    }

                    if (action == DataTableExporterAction.SkipRecord || (empty && Options.SkipEmptyRows))
                    {
                        continue;
                    }

                    dataTable.Rows.Add(dataRow);
                }
            }
            finally
            {
                dataTable.EndLoadData();
            }
        }

        private static bool TryConvert(CellValue cellValue, Type type, out object value)
        {
            value = null;
            if (cellValue.IsError)
            {
                return false;
            }

            if (cellValue.IsEmpty)
            {
                return true;
            }

            if (type == typeof(string))
            {
                value = cellValue.ToString();
                return true;
            }

            try
            {
                var target = Nullable.GetUnderlyingType(type) ?? type;
                value = target == typeof(object) ? cellValue.ObjectValue : Convert.ChangeType(cellValue.ObjectValue, target, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception exception) when (exception is InvalidCastException || exception is FormatException || exception is OverflowException)
            {
                return false;
            }
        }
    }

    public static class WorksheetExtensions
    {
        /// <summary>
        /// A table with a column per column of the range: named by the header row (else "Column1", ...), typed by the
        /// value of the first data row (text for an empty cell).
        /// </summary>
        public static DataTable CreateDataTable(this Worksheet worksheet, CellRange range, bool rangeHasHeaders)
        {
            var table = new DataTable(worksheet.Name);
            int dataRow = rangeHasHeaders ? 1 : 0;
            for (int column = 0; column < range.ColumnCount; column++)
            {
                var name = rangeHasHeaders ? range[0, column].Value.ToString() : string.Empty;
                if (string.IsNullOrEmpty(name) || table.Columns.Contains(name))
                {
                    name = "Column" + (column + 1).ToString(CultureInfo.InvariantCulture);
                }

                table.Columns.Add(name, dataRow < range.RowCount ? ColumnType(range[dataRow, column].Value) : typeof(string));
            }

            return table;
        }

        public static DataTableExporter CreateDataTableExporter(this Worksheet worksheet, CellRange range, DataTable dataTable, bool rangeHasHeaders) =>
            new DataTableExporter(range, dataTable, rangeHasHeaders);

        private static Type ColumnType(CellValue value)
        {
            switch (value.Type)
            {
                case CellValueType.Numeric: return typeof(double);
                case CellValueType.Boolean: return typeof(bool);
                case CellValueType.DateTime: return typeof(DateTime);
                default: return typeof(string);
            }
        }
    }
}
