namespace VELTETOR.Enterprise.Persistent.Impl.Editors.Kanban.Definition;

using System.ComponentModel;

/// <summary>
/// Represents the Kanban row.
/// </summary>
public class TileRow
{
    /// <summary>
    /// Gets the index;
    /// </summary>
    public int Index { get; }

    /// <summary>
    /// Gets the element at the specified <paramref name="columnIndex"/>.
    /// </summary>
    /// <param name="columnIndex"></param>
    /// <returns></returns>
    public TileElement this[int columnIndex]
    {
        get
        {
            return Elements[columnIndex];
        }
        set
        {
            Elements[columnIndex] = value;
        }
    }

    /// <summary>
    /// Gets the row elements.
    /// </summary>
    private TileElement[] Elements { get; }

    /// <summary>
    /// Gets the row owner.
    /// </summary>
    public TileDefinition Owner { get; }

    /// <summary>
    /// Gets or sets whether the row'z height will be calculated according to its elements' heights. Overrides the <see cref="Height"/> property value.
    /// </summary>
    [DefaultValue(true)]
    public bool AutoHeight { get; set; }

    /// <summary>
    /// Gets or sets the top padding.
    /// </summary>
    public int PaddingTop { get; set; }

    /// <summary>
    /// Gets or sets the bottom padding.
    /// </summary>
    public int PaddingBottom { get; set; }

    /// <summary>
    /// Gets the row height.
    /// </summary>
    [DefaultValue(1)]
    public int Height { get; private set; }


    /// <summary>
    /// Internal: created only by TileDefinition, with one element slot per column.
    /// </summary>
    internal TileRow(int rowIndex, int columnCount, TileDefinition owner)
    {
        // The starting Height is 1, and AutoHeight starts true, so the height comes from the
        // elements unless AutoHeight is turned off.
        Height = 1;
        AutoHeight = true;
        Index = rowIndex;
        Elements = new TileElement[columnCount];
        Owner = owner;
    }
}
