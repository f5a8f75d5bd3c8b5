namespace VELTETOR.Enterprise.Persistent.Impl.Editors.Kanban.DataSource;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using VELTETOR.Enterprise.Persistent.Impl.Editors.Kanban.Definition;
using VELTETOR.Enterprise.Persistent.Impl.Editors.Kanban.Events;
using VELTETOR.Enterprise.Xpo;

/// <summary>
/// Represents an abstract Kanban card data source.
/// </summary>
public abstract class BaseKanbanDataSource<T> : BindingList<T>, IKanbanDataSource where T : class
{
    /// <summary>
    /// Occurs when the kanban data source has been reloaded.
    /// </summary>
    public event EventHandler Reloaded;

    /// <summary>
    /// Gets or sets the object space.
    /// </summary>
    public IElrivioObjectSpace ObjectSpace { get; private set; }

    /// <summary>
    /// Gets or sets the delegate that allows you to customize a moment right before a card has been dropped. Use it to update back-end basing on the
    /// provided event arguments.
    /// </summary>
    public Action<KanbanBeforeDropArgs> CustomizeBeforeItemDropAction { get; set; }

    /// <summary>
    /// Gets or sets the custom drag logic.
    /// </summary>
    public Action<KanbanDragArgs> CustomizeItemDragAction { get; set; }

    /// <summary>
    /// Gets or sets the count of cards in every Kanban group is shown.
    /// </summary>
    public DevExpress.Utils.DefaultBoolean ShowCardCount { get; set; }

    /// <summary>
    /// Gets or sets the fade out group content.
    /// </summary>
    public DevExpress.Utils.DefaultBoolean FadeOutGroupContent { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether Kanban group background is shown.
    /// </summary>
    public DevExpress.Utils.DefaultBoolean ShowGroupBackground { get; set; }

    /// <summary>
    /// Gets or sets the field name showing Kanban groups.
    /// </summary>
    public string GroupFieldName { get; set; }

    /// <summary>
    /// Gets the Kanban groups.
    /// </summary>
    public List<KanbanGroupDefinition> KanbanGroups { get; set; }

    /// <summary>
    /// Gets the Kanban sorting properties.
    /// </summary>
    public List<KanbanSortProperty> Sorting { get; private set; }

    /// <summary>
    /// Gets the Kanban tile definition.
    /// </summary>
    public TileDefinition TileDefinition { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether drag and drop is allowed between Kanban cards. Disabled by default.
    /// </summary>
    public bool AllowDragAndDrop { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="BaseKanbanDataSource{T}"/> class.
    /// </summary>
    public BaseKanbanDataSource()
    {
        AllowDragAndDrop = false;
        ShowGroupBackground = DevExpress.Utils.DefaultBoolean.True;
        FadeOutGroupContent = DevExpress.Utils.DefaultBoolean.False;
        ShowCardCount = DevExpress.Utils.DefaultBoolean.True;
    }

    /// <summary>
    /// Sets up the <paramref name="objectSpace"/>.
    /// </summary>
    /// <param name="objectSpace"></param>
    public void SetupObjectSpace(IElrivioObjectSpace objectSpace) => ObjectSpace = objectSpace;

    #region KanbanDefinition

    /// <summary>
    /// Creates a Kanban definition.
    /// </summary>
    public void CreateKanbanDefinition()
    {
        // Replaces any earlier definition. The lists must exist before the overrides run, because
        // AddKanbanGroup and AddSortingProperty append to them.
        TileDefinition = CreateTileDefinition();
        KanbanGroups = new List<KanbanGroupDefinition>();
        Sorting = new List<KanbanSortProperty>();
        // Groups are created before sorting. Calling AddKanbanGroup outside this method before the
        // first run throws, because KanbanGroups is still null.
        CreateGroupDefinition();
        CreateSorting();
    }

    protected abstract TileDefinition CreateTileDefinition();

    protected virtual void CreateSorting()
    { }

    protected virtual void CreateGroupDefinition()
    { }

    /// <summary>
    /// OrderIndex takes the current count, so groups are numbered 0, 1, 2 in the order they are
    /// added.
    /// </summary>
    protected KanbanGroupDefinition AddKanbanGroup(string caption, object groupValue)
    {
        var definition = new KanbanGroupDefinition(KanbanGroups.Count)
        {
            Caption = caption,
            GroupValue = groupValue
        };
        KanbanGroups.Add(definition);
        return definition;
    }

    #endregion

    /// <summary>
    /// Loads the data, then raises Reloaded. Subscribers therefore always see data that has already
    /// been refreshed.
    /// </summary>
    public void ReloadDataSource()
    {
        ReloadDataSourceInternal();
        // The event is raised only if the internal reload returns without throwing.
        Reloaded?.Invoke(this, new EventArgs());
    }

    protected abstract void ReloadDataSourceInternal();

    /// <summary>
    /// Adds the custom sorting property.
    /// </summary>
    /// <param name="fieldName">The field name.</param>
    /// <param name="sortOrder">The sort order.</param>
    protected void AddSortingProperty(string fieldName, DevExpress.Data.ColumnSortOrder sortOrder)
    {
        // SortIndex takes the current count, so the order of the calls sets sort priority.
        var definition = new KanbanSortProperty(Sorting.Count)
        {
            FieldName = fieldName,
            SortOrer = sortOrder
        };
        Sorting.Add(definition);
    }
}
