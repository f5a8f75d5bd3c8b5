namespace VELTETOR.Enterprise.Persistent.Impl.Editors.Kanban.Events;

using System;
using DevExpress.ExpressApp;

/// <summary>
/// Represents the Kanban drag event args.
/// </summary>
public class KanbanDragArgs : EventArgs
{
    /// <summary>
    /// Gets or sets a value indicating whether drag is allowed.
    /// </summary>
    public bool AllowDrop { get; set; }

    /// <summary>
    /// Gets or sets the object instance corresponding to a dragged Kanban card.
    /// </summary>
    public object DraggedObject { get; set; }

    /// <summary>
    /// Gets or sets the Kanban group where a dragged card is initially located.
    /// </summary>
    public object SourceGroupValue { get; set; }

    /// <summary>
    /// Gets or sets the Kanban group where a dragged card will be dropped.
    /// </summary>
    public object TargetGroupValue { get; set; }

    /// <summary>
    /// gets or sets the owner frame.
    /// </summary>
    public Frame Frame { get; set; }
}
