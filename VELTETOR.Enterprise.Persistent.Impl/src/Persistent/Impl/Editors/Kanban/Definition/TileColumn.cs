namespace VELTETOR.Enterprise.Persistent.Impl.Editors.Kanban.Definition;

using System.ComponentModel;

/// <summary>
/// Represents the tile column.
/// </summary>
public class TileColumn
{
    /// <summary>
    /// Gets the owner.
    /// </summary>
    public TileDefinition Owner { get; }
    
    /// <summary>
    /// Gets the column elements.
    /// </summary>
    public TileElement[] Elements { get; }

    /// <summary>
    /// Gets the column index.
    /// </summary>
    public int Index { get; }

    /// <summary>
    /// Gets or sets the column width.
    /// </summary>
    [DefaultValue(1)]
    public int Width { get; set; }

    /// <summary>
    /// Gets or sets the left padding.
    /// </summary>
    public int PaddingLeft { get; set; }

    /// <summary>
    /// Gets or sets the right padding.
    /// </summary>
    public int PaddingRight { get; set; }

    /// <summary>
    /// Internal: TileDefinition creates one column per column index and shares it across all rows.
    /// </summary>
    internal TileColumn(int index, int rowCount, TileDefinition owner)
    {
        Index = index;
        Owner = owner;
        Width = 1;
        // One slot per row. TileDefinition fills slot i with the element that row i holds at this
        // column.
        this.Elements = new TileElement[rowCount];
    }
}
