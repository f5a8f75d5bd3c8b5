// Stands in for the XAF application model's interfaces beyond classes and views (actions, navigation items, layout,
// localization, validation rules, member view items, modules), written from this project's callers. Their nodes are made
// by ModelNodeFactory: properties read and write the node's values.
using System;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Layout;

namespace DevExpress.ExpressApp.Model
{
    public interface IModelAction : IModelNode
    {
        string Id { get; set; }

        string Caption { get; set; }

        string ImageName { get; set; }

        string Category { get; set; }

        string ToolTip { get; set; }

        string Shortcut { get; set; }

        IModelController Controller { get; set; }
    }

    /// <summary>A controller's node: its name.</summary>
    public interface IModelController : IModelNode
    {
        string Name { get; set; }
    }

    public interface IModelActions : IModelNode, IModelList<IModelAction>
    {
    }

    public interface IModelActionDesign : IModelNode, SystemModule.IModelActionDesignContainerMapping
    {
        IModelActions Actions { get; }
    }

    public interface IModelViewLayoutElement : IModelLayoutElement
    {
    }

    public interface IModelLayoutElementWithCaption : IModelViewLayoutElement
    {
        string Caption { get; set; }

        bool ShowCaption { get; set; }
    }

    public interface IModelLayoutGroup : IModelLayoutElementWithCaption, IModelList<IModelViewLayoutElement>, IModelLayoutElementSizing, IModelLayoutCaptionOptions, IModelLayoutGroupOptions
    {
        FlowDirection Direction { get; set; }
    }

    public interface IModelTabbedGroup : IModelLayoutElementWithCaption, IModelList<IModelLayoutGroup>, IModelLayoutCaptionOptions, IModelTabbedGroupOptions
    {
    }

    /// <summary>A layout element that is an item (not a group).</summary>
    public interface IModelLayoutItem : IModelViewLayoutElement
    {
    }

    public interface IModelLayoutViewItem : IModelLayoutItem, IModelLayoutElementWithCaption, IModelLayoutElementSizing, IModelLayoutCaptionOptions
    {
        IModelViewItem ViewItem { get; set; }
    }

    public interface IModelViewLayout : IModelNode, IModelList<IModelViewLayoutElement>
    {
    }

    public interface IModelLocalizationItem : IModelNode
    {
        string Name { get; set; }

        string Value { get; set; }
    }

    public interface IModelLocalizationGroup : IModelNode, IModelList<IModelNode>
    {
        string Name { get; set; }

        string Value { get; set; }
    }

    public interface IModelLocalization : IModelNode, IModelList<IModelLocalizationGroup>
    {
    }

    /// <summary>A view item that shows a member of the view's object.</summary>
    public interface IModelCommonMemberViewItem : IModelNode
    {
        string PropertyName { get; set; }

        string Caption { get; set; }

        /// <summary>The property editor class that shows the member.</summary>
        Type PropertyEditorType { get; set; }

        IModelMember ModelMember { get; set; }
    }

    public interface IModelMemberViewItem : IModelViewItem, IModelCommonMemberViewItem, IModelMemberViewItemFormat
    {
        new string Caption { get; set; }

        IModelView View { get; set; }
    }

    public interface IModelPropertyEditor : IModelMemberViewItem, IModelPropertyEditorOptions
    {
        /// <summary>The views of the application, the choices of the editor's nested view.</summary>
        IModelViews Views { get; }
    }

    public interface IModelValidationRules : IModelNode, IModelList<IModelNode>
    {
    }

    public interface IModelValidationOptions : IModelNode
    {
    }

    public interface IModelModule : IModelNode
    {
    }

    public interface IModelBarSettings : IModelNode
    {
    }

    public interface IModelViewController : IModelNode
    {
        /// <summary>The full name of the type of objects the controller works on.</summary>
        string TargetObjectType { get; set; }
    }

    /// <summary>Gives the node's value as first set (before localization), for translation tools.</summary>
    public interface IModelNodeInternal : IModelNode
    {
        string Id { get; }
    }

    public interface IModelClassReportsVisibility : IModelNode
    {
        bool IsVisibleInReports { get; set; }
    }

    public interface IModelClassDashboardsVisibility : IModelNode
    {
        bool IsVisibleInDashboards { get; set; }
    }

    public interface IModelListViewSplitLayout : IModelNode
    {
        FlowDirection Direction { get; set; }

        int SplitterPosition { get; set; }

        /// <summary>The splitter's position in percent of the split container.</summary>
        float RelativePosition { get; set; }
    }

    /// <summary>The model node a choice action item is made from: its id, caption and image.</summary>
    public interface IModelBaseChoiceActionItem : IModelNode
    {
        string Id { get; set; }

        string Caption { get; set; }

        string ImageName { get; set; }
    }
}

namespace DevExpress.ExpressApp.SystemModule
{
    using DevExpress.ExpressApp.Model;

    /// <summary>The path of a navigation item's node (its ids from the root, joined by '/').</summary>
    public interface IModelNavigationItemPath : IModelNode
    {
        string ItemPath { get; }
    }

    public interface IModelListViewShowAutoFilterRow : IModelNode
    {
        bool ShowAutoFilterRow { get; set; }
    }

    public interface IModelListViewPreviewColumn : IModelNode
    {
        IModelColumn PreviewColumnName { get; set; }
    }

    public interface IModelNavigationItem : IModelBaseChoiceActionItem
    {
        IModelView View { get; set; }

        string ObjectKey { get; set; }

        [System.ComponentModel.DefaultValue(true)]
        bool Visible { get; set; }

        IModelNavigationItems Items { get; }
    }

    public interface IModelNavigationItems : IModelNode, IModelList<IModelNavigationItem>
    {
    }

    public interface IModelRootNavigationItems : IModelNode
    {
        IModelNavigationItems Items { get; }

        /// <summary>The items at any depth.</summary>
        IEnumerable<IModelNavigationItem> AllItems { get; }
    }

    public interface IModelApplicationNavigationItems : IModelNode
    {
        IModelRootNavigationItems NavigationItems { get; }
    }

    /// <summary>The classes whose list views appear in the navigation (their default navigation item).</summary>
    public interface IModelClassNavigation : IModelNode
    {
        bool IsNavigationItem { get; set; }
    }
}

namespace DevExpress.ExpressApp.ReportsV2
{
    using DevExpress.ExpressApp.Model;

    public interface IModelNavigationItemsForReports : IModelNode
    {
    }
}
