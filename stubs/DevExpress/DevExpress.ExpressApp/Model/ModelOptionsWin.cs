// Stands in for application model interfaces of DevExpress.ExpressApp.Model, .SystemModule and .PivotGrid that 027's
// WinForms layer reads (action-to-container mapping, tool tip options, toolbar and new-item-row settings, action
// container view items, pivot settings), written from this project's callers. Their nodes are made by ModelNodeFactory.
namespace DevExpress.ExpressApp.Model
{
    /// <summary>The tool tip of a model node beyond its text.</summary>
    public interface IModelToolTipOptions : IModelNode
    {
        string ToolTipTitle { get; set; }

        /// <summary>The icon the tool tip shows beside its title.</summary>
        DevExpress.Persistent.Base.ToolTipIconType ToolTipIconType { get; set; }
    }

    /// <summary>A view item that shows the actions of an action container.</summary>
    public interface IModelActionContainerViewItem : IModelViewItem
    {
    }
}

namespace DevExpress.ExpressApp.SystemModule
{
    using DevExpress.ExpressApp.Model;

    /// <summary>The action design's mapping of action categories to containers.</summary>
    public interface IModelActionDesignContainerMapping : IModelNode
    {
        IModelActionToContainerMapping ActionToContainerMapping { get; }
    }

    /// <summary>The action containers by id, each listing the actions it shows.</summary>
    public interface IModelActionToContainerMapping : IModelNode, IModelList<IModelActionContainer>
    {
    }

    /// <summary>Whether a view's toolbar is hidden.</summary>
    public interface IModelViewHideViewToolBarSettings : IModelNode
    {
        bool HideToolBar { get; set; }
    }

    /// <summary>Where a list view shows the row for a new object.</summary>
    public interface IModelListViewNewItemRow : IModelNode
    {
        NewItemRowPosition NewItemRowPosition { get; set; }
    }
}

namespace DevExpress.ExpressApp.PivotGrid
{
    using DevExpress.ExpressApp.Model;

    /// <summary>A list view shown as a pivot grid, with the grid's saved layout.</summary>
    public interface IModelPivotListView : IModelListView
    {
        IModelPivotSettings PivotSettings { get; }
    }

    /// <summary>The saved layout of a pivot grid and whether its chart is shown.</summary>
    public interface IModelPivotSettings : IModelNode
    {
        string Settings { get; set; }

        bool ShowChart { get; set; }
    }
}
