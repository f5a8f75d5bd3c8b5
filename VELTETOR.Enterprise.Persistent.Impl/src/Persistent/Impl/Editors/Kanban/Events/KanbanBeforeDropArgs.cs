namespace VELTETOR.Enterprise.Persistent.Impl.Editors.Kanban.Events;

using System;
using DevExpress.ExpressApp;

/// <summary>
/// Represents the Kanban before drop event args.
/// </summary>
public class KanbanBeforeDropArgs : EventArgs
{
    /// <summary>
    /// Gets or sets the application.
    /// </summary>
    public XafApplication Application { get; set; }

    /// <summary>
    /// Gets or sets the object space.
    /// </summary>
    public IObjectSpace ObjectSpace { get; set; }

    /// <summary>
    /// Gets or sets the object instance corresponding to a dragged Kanban card.
    /// </summary>
    public object DraggedObject { get; set; }

    /// <summary>
    /// Gets or sets the View corresponding to Kanban.
    /// </summary>
    public View View { get; set; }

    /// <summary>
    /// The frame in which the drop happens, alongside View and Application.
    /// </summary>
    public Frame Frame { get; set; }

    /// <summary>
    /// Gets or sets the Kanban group where a dragged card was initially located.
    /// </summary>
    public object SourceGroupValue { get; set; }

    /// <summary>
    /// Gets or sets the Kanban group where a card has been dropped.
    /// </summary>
    public object TargetGroupValue { get; set; }
}
