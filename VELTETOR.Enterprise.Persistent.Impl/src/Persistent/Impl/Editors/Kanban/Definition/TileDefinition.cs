namespace VELTETOR.Enterprise.Persistent.Impl.Editors.Kanban.Definition;

using System.Collections.Generic;

/// <summary>
/// Represents the Kanban card definition.
/// </summary>
public class TileDefinition
{
    /// <summary>
    /// Gets or sets the card height.
    /// </summary>
    public int Height { get; private set; }

    /// <summary>
    /// Gets or sets the card width.
    /// </summary>
    public int Width { get; private set; }

    /// <summary>
    /// Gets or sets the card background color field name.
    /// </summary>
    public string BackGroundColorFieldName { get; set; }

    /// <summary>
    /// Gets the rows.
    /// </summary>
    public TileRow[] Rows { get; }

    /// <summary>
    /// Gets the columns.
    /// </summary>
    public TileColumn[] Columns { get; }

    /// <summary>
    /// Gets the element at the specified <paramref name="rowIndex"/> and <paramref name="columnIndex"/>.
    /// </summary>
    /// <param name="rowIndex"></param>
    /// <param name="columnIndex"></param>
    /// <returns></returns>
    public TileElement this[int rowIndex, int columnIndex] => Rows[rowIndex][columnIndex];
    public List<TileSpan> TileSpans { get; }

    /// <summary>
    /// Builds a rowCount × columnCount grid. For example, 2 × 3 gives 6 elements, and each one is
    /// reachable from both its row and its column.
    /// </summary>
    public TileDefinition(int rowCount, int columnCount)
    {
        // Default card size is 145 by 390. The private setters mean only this constructor sets it.
        Height = 145;
        Width = 390;
        TileSpans = new();
        Rows = new TileRow[rowCount];
        Columns = new TileColumn[columnCount];
        for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)
        {
            var row = new TileRow(rowIndex, columnCount, this);
            Rows[rowIndex] = row;
            for (int columnIndex = 0; columnIndex < columnCount; columnIndex++)
            {
                // A column is created the first time its index is seen, during row 0, and reused
                // for every later row.
                var column = Columns[columnIndex];
                if (column == null)
                {
                    column = new TileColumn(columnIndex, rowCount, this);
                    Columns[columnIndex] = column;
                }
                var item = new TileElement(row, column);
                row[columnIndex] = item;
                // Both views hold the same TileElement, so a change made through a row is visible
                // through the column.
                column.Elements[rowIndex] = item;
            }
        }
    }

    /// <summary>
    /// Gets all elements in the row order
    /// </summary>
    /// <returns></returns>
    public IEnumerable<TileElement> GetAllElemetns()
    {
        // Yields the elements row by row, left to right. For example, a 2 × 2 grid gives [0,0],
        // [0,1], [1,0], [1,1].
        foreach (var row in Rows)
        {
            for (int columnIndex = 0; columnIndex < Columns.Length; columnIndex++)
            {
                yield return row[columnIndex];
            }
        }
    }

    /// <summary>
    /// Merges items starting from the specified <paramref name="rowIndex"/> and <paramref name="columnIndex"/> and spanned by the specified <paramref name="rowSpan"/> and <paramref name="columnSpan"/>.
    /// Note that the existing content is not cleared.
    /// </summary>
    public void AddTileSpan(int rowIndex, int columnIndex, int rowSpan = 1, int columnSpan = 1)
    {
        var span = new TileSpan()
        {
            RowIndex = rowIndex,
            ColumnIndex = columnIndex,
            RowSpan = rowSpan,
            ColumnSpan = columnSpan
        };
        // Spans are only recorded here. The indexes are not checked against the grid, and
        // overlapping or duplicate spans are all kept.
        TileSpans.Add(span);
    }
}
