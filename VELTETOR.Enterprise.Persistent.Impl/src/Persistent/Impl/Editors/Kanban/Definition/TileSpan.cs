namespace VELTETOR.Enterprise.Persistent.Impl.Editors.Kanban.Definition;

using System.ComponentModel;

/// <summary>
/// Represents the span that is used to merge cells.
/// </summary>
public class TileSpan
{
    /// <summary>
    /// Gets or sets the row index from which to merge cells.
    /// </summary>
    [DefaultValue(0)]
    public int RowIndex { get; set; }

    /// <summary>
    /// Gets or sets the column index from which to merge cells.
    /// </summary>
    [DefaultValue(0)]
    public int ColumnIndex { get; set; }

    /// <summary>
    /// Gets or sets the count of columns to merge.
    /// </summary>
    [DefaultValue(1)]
    public int ColumnSpan { get; set; }

    /// <summary>
    /// Gets or sets the count of rows to merge.
    /// </summary>
    [DefaultValue(1)]
    public int RowSpan { get; set; }

    /// <summary>
    /// A span covers one cell by default. AddTileSpan overwrites all four values.
    /// </summary>
    internal TileSpan()
    {
        ColumnSpan = 1;
        RowSpan = 1;
    }
}
