// Stands in for the layout and list settings of the XAF application model that 027's designers and stored views read
// and write (sizes and alignment of layout items and groups, caption placement, list editor type, summaries, display
// formats...), written from this project's callers, with the enums they take (XafSizeConstraintsType,
// StaticHorizontalAlign, StaticVerticalAlign) and ClearNodes.
using System;
using System.Drawing;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Layout;
using DevExpress.Persistent.Base;
using DevExpress.Utils;

namespace DevExpress.ExpressApp.Layout
{
    /// <summary>Whether a layout item keeps its default size limits or the model's MinSize and MaxSize.</summary>
    public enum XafSizeConstraintsType { Default, Custom }
}

namespace DevExpress.ExpressApp.Editors
{
    public enum StaticHorizontalAlign { NotSet, Left, Center, Right }

    public enum StaticVerticalAlign { NotSet, Top, Middle, Bottom }
}

namespace DevExpress.ExpressApp.Model
{
    /// <summary>How a layout element is sized and aligned within its group.</summary>
    public interface IModelLayoutElementSizing
    {
        double RelativeSize { get; set; }

        XafSizeConstraintsType SizeConstraintsType { get; set; }

        Size MinSize { get; set; }

        Size MaxSize { get; set; }

        StaticHorizontalAlign HorizontalAlign { get; set; }

        StaticVerticalAlign VerticalAlign { get; set; }
    }

    /// <summary>Where and how a layout element shows its caption.</summary>
    public interface IModelLayoutCaptionOptions
    {
        Locations CaptionLocation { get; set; }

        HorzAlignment CaptionHorizontalAlignment { get; set; }

        VertAlignment CaptionVerticalAlignment { get; set; }

        WordWrap CaptionWordWrap { get; set; }
    }

    /// <summary>The settings of a layout group beyond its items.</summary>
    public interface IModelLayoutGroupOptions
    {
        string ImageName { get; set; }

        bool IsCollapsibleGroup { get; set; }
    }

    /// <summary>The settings of a tabbed group beyond its pages.</summary>
    public interface IModelTabbedGroupOptions
    {
        FlowDirection Direction { get; set; }

        double RelativeSize { get; set; }

        bool MultiLine { get; set; }
    }

    /// <summary>How a static image item shows its image.</summary>
    public interface IModelStaticImageOptions
    {
        StaticHorizontalAlign HorizontalAlign { get; set; }

        StaticVerticalAlign VerticalAlign { get; set; }

        ImageSizeMode SizeMode { get; set; }

        int SvgImageWidth { get; set; }

        int SvgImageHeight { get; set; }
    }

    public interface IModelStaticTextAlignment
    {
        StaticHorizontalAlign HorizontalAlign { get; set; }

        StaticVerticalAlign VerticalAlign { get; set; }
    }

    /// <summary>The list view settings the stored views keep.</summary>
    public interface IModelListViewOptions
    {
        /// <summary>The list editor class; null for the default editor of the list's type.</summary>
        Type EditorType { get; set; }

        int TopReturnedObjects { get; set; }

        bool FreezeColumnIndices { get; set; }

        string GroupSummary { get; set; }

        bool IsGroupPanelVisible { get; set; }

        bool UseServerMode { get; set; }

        IModelDetailView MasterDetailView { get; set; }
    }

    public interface IModelColumnOptions
    {
        IModelColumnSummary Summary { get; }

        string DisplayFormat { get; set; }

        Type PropertyEditorType { get; set; }

        string ToolTip { get; set; }

        bool AllowEdit { get; set; }

        DevExpress.Data.GroupInterval GroupInterval { get; set; }

        string LookupProperty { get; set; }

        IModelListView ParentView { get; }
    }

    /// <summary>The summaries shown under a column.</summary>
    public interface IModelColumnSummary : IModelNode, IModelList<IModelColumnSummaryItem>
    {
    }

    public interface IModelColumnSummaryItem : IModelNode
    {
        SummaryType SummaryType { get; set; }
    }

    /// <summary>The kind of a column summary of the model.</summary>
    public enum SummaryType
    {
        Sum,
        Min,
        Max,
        Count,
        Average,
        Custom,
        None
    }

    public interface IModelMemberFormat
    {
        string DisplayFormat { get; set; }

        string EditMask { get; set; }
    }

    public interface IModelMemberViewItemFormat
    {
        string DisplayFormat { get; set; }

        string CaptionForTrue { get; set; }

        string CaptionForFalse { get; set; }

        string ImageForTrue { get; set; }

        string ImageForFalse { get; set; }
    }

    public interface IModelPropertyEditorOptions
    {
        int RowCount { get; set; }

        string NullText { get; set; }
    }

    public static class ModelNodeClearExtensions
    {
        /// <summary>Removes all child nodes of the node.</summary>
        public static void ClearNodes(this IModelNode node)
        {
            for (var i = node.NodeCount - 1; i >= 0; i--)
            {
                node.GetNode(i).Remove();
            }
        }
    }
}
