// Stands in for DevExpress.Persistent.Base (the editor and visibility attributes business classes declare for XAF
// views: ImmediatePostData, EditorAlias, VisibleInReports/Dashboards, DataSourceProperty, ExpandObjectMembers,
// ToolTip, SecurityPermissionState), written from this project's callers.
using System;

namespace DevExpress.Persistent.Base
{
    /// <summary>A change of the property is posted to the object at once, so dependent members refresh.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class ImmediatePostDataAttribute : Attribute
    {
        public ImmediatePostDataAttribute()
            : this(true)
        {
        }

        public ImmediatePostDataAttribute(bool value)
        {
            Value = value;
        }

        public bool Value { get; }
    }

    /// <summary>The editor a property is shown with, by its alias.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Class, Inherited = true)]
    public class EditorAliasAttribute : Attribute
    {
        public EditorAliasAttribute(string alias)
        {
            Alias = alias;
        }

        public string Alias { get; }
    }

    /// <summary>The aliases of the editors the framework offers.</summary>
    public static class EditorAliases
    {
        public const string PopupCriteriaPropertyEditor = "PopupCriteriaPropertyEditor";

        public const string CriteriaPropertyEditor = "CriteriaPropertyEditor";

        public const string StringPropertyEditor = "StringPropertyEditor";

        public const string ObjectProperty = "ObjectProperty";
    }

    /// <summary>Whether a type or member is offered in reports.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class VisibleInReportsAttribute : Attribute
    {
        public VisibleInReportsAttribute(bool value)
        {
            Value = value;
        }

        public bool Value { get; }
    }

    /// <summary>Whether a type or member is offered in dashboards.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class VisibleInDashboardsAttribute : Attribute
    {
        public VisibleInDashboardsAttribute(bool value)
        {
            Value = value;
        }

        public bool Value { get; }
    }

    /// <summary>What a lookup offers while its data source property gives null.</summary>
    public enum DataSourcePropertyIsNullMode
    {
        SelectAll,
        CustomCriteria
    }

    /// <summary>The member (a path) whose value is the list of objects a lookup of the property offers.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class DataSourcePropertyAttribute : Attribute
    {
        public DataSourcePropertyAttribute(string dataSourceProperty)
        {
            DataSourceProperty = dataSourceProperty;
        }

        public string DataSourceProperty { get; }

        public DataSourcePropertyIsNullMode DataSourcePropertyIsNullMode { get; set; }
    }

    /// <summary>Whether the members of a reference property are shown in its place.</summary>
    public enum ExpandObjectMembers
    {
        Never,
        Always,
        InListView,
        InDetailView
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class ExpandObjectMembersAttribute : Attribute
    {
        public ExpandObjectMembersAttribute(ExpandObjectMembers expandingMode)
        {
            ExpandingMode = expandingMode;
        }

        public ExpandObjectMembers ExpandingMode { get; }
    }

    /// <summary>The tool tip a member or class is shown with.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class ToolTipAttribute : Attribute
    {
        public ToolTipAttribute(string toolTip)
        {
            ToolTip = toolTip;
        }

        public string ToolTip { get; }
    }

    /// <summary>Whether a permission grants or denies an operation (the numbers of the project's ElrivioPermissionState, which its roles cast).</summary>
    public enum SecurityPermissionState
    {
        Deny = 0,
        Allow = 1
    }
}
