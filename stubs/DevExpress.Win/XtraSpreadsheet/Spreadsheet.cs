// Stands in for DevExpress.XtraSpreadsheet (the spreadsheet control), written from this project's callers: it holds a
// workbook of the DevExpress stand-in and raises CellValueChanged; no grid drawing.
using System;
using System.Windows.Forms;

namespace DevExpress.XtraSpreadsheet
{
    public class SpreadsheetControl : Control
    {
        public DevExpress.Spreadsheet.Workbook Document { get; } = new DevExpress.Spreadsheet.Workbook();
        public event EventHandler<SpreadsheetCellEventArgs> CellValueChanged;
    }

    public class SpreadsheetCellEventArgs : EventArgs
    {
        public SpreadsheetCellEventArgs(string sheetName, int rowIndex, int columnIndex) { SheetName = sheetName; RowIndex = rowIndex; ColumnIndex = columnIndex; }
        public string SheetName { get; }
        public int RowIndex { get; }
        public int ColumnIndex { get; }
    }
}
