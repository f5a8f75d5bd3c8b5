namespace VELTETOR.Enterprise.Persistent.Impl.Editors.Kanban.Definition;

using DevExpress.Data;

/// <summary>
/// Represents the Kanban sort property.
/// </summary>
public class KanbanSortProperty
{
    /// <summary>
    /// Gets or sets the field name.
    /// </summary>
    public string FieldName { get; set; }

    /// <summary>
    /// Gets or sets the sort order.
    /// </summary>
    public ColumnSortOrder SortOrer { get; set; }

    /// <summary>
    /// The property's position in Sorting when it was added, so 0 is applied first.
    /// </summary>
    public int SortIndex { get; }

    internal KanbanSortProperty(int sortIndex)
    {
        SortIndex = sortIndex;
    }
}
