namespace VELTETOR.Enterprise.Persistent.Impl.Editors.Kanban.Definition;

using System;
using DevExpress.ExpressApp;

/// <summary>
/// Represents the footer button definition.
/// </summary>
public class FooterButtonDefinition
{
    /// <summary>
    /// Gets or sets the button text.
    /// </summary>
    public string Text { get; set; }

    /// <summary>
    /// Gets or sets the button action.
    /// </summary>
    public Action<XafApplication, KanbanGroupDefinition> Action { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="FooterButtonDefinition"/> class.
    /// </summary>
    internal FooterButtonDefinition() { }
}
