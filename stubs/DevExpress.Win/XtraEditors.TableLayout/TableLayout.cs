// Stands in for DevExpress.XtraEditors.TableLayout (row/column definitions of tile templates), written from this
// project's callers.
namespace DevExpress.XtraEditors.TableLayout
{
    public class TableColumnDefinition
    {
        public TableDefinitionLength Length { get; set; } = new TableDefinitionLength();
    }

    public class TableRowDefinition
    {
        public TableDefinitionLength Length { get; set; } = new TableDefinitionLength();
        public int PaddingTop { get; set; }
        public int PaddingBottom { get; set; }
        public bool AutoHeight { get; set; }
    }

    /// <summary>The size of a row or column; callers set its value and type in place.</summary>
    public class TableDefinitionLength
    {
        public TableDefinitionLength() { }
        public TableDefinitionLength(double value, TableDefinitionLengthType type) { Value = value; Type = type; }
        public double Value { get; set; }
        public TableDefinitionLengthType Type { get; set; }
    }

    public class TableSpan
    {
        public int RowIndex { get; set; }
        public int ColumnIndex { get; set; }
        public int RowSpan { get; set; }
        public int ColumnSpan { get; set; }
    }

    public enum TableDefinitionLengthType { Pixel }
}
