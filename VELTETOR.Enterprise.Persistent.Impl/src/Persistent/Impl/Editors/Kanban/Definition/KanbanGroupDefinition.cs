namespace VELTETOR.Enterprise.Persistent.Impl.Editors.Kanban.Definition;

/// <summary>
/// Represents the Kanban group definition.
/// </summary>
public class KanbanGroupDefinition
{
    /// <summary>
    /// Gets or sets a value indicating whether item drag is allowed.
    /// </summary>
    public bool AllowItemDrag { get; set; }

    /// <summary>
    /// Gets or sets the optional group caption. If it is not set then a <see cref="GroupValue"/> string representation is used.
    /// </summary>
    public string Caption { get; set; }

    /// <summary>
    /// Gets or sets the group value. You can set it manually or use the data source's group field name and the manual group input.
    /// </summary>
    public object GroupValue { get; set; }

    /// <summary>
    /// Gets the order index.
    /// </summary>
    public int OrderIndex { get; }

    /// <summary>
    /// Created with the group and never replaced. Callers set its Text and Action in place.
    /// </summary>
    public FooterButtonDefinition FooterButton { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="KanbanGroupDefinition"/> class.
    /// </summary>
    internal KanbanGroupDefinition(int groupIndex)
    {
        FooterButton = new();
        AllowItemDrag = true;
        // The group's position in KanbanGroups when it was added through AddKanbanGroup.
        OrderIndex = groupIndex;
    }
}
