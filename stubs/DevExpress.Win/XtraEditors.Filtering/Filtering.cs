// Stands in for DevExpress.XtraEditors.Filtering (the filter editor's events), written from this project's callers.
using System;

namespace DevExpress.XtraEditors.Filtering
{
    public class CustomValueEditorArgs : EventArgs
    {
        public CustomValueEditorArgs(Type propertyType) { PropertyType = propertyType; }
        public Type PropertyType { get; }
        public DevExpress.XtraEditors.Repository.RepositoryItem RepositoryItem { get; set; }
    }

    /// <summary>The node of a condition in the filter editor.</summary>
    public class ClauseNode { }
    public class ClauseNodeEx : ClauseNode
    {
        /// <summary>The property the condition is on.</summary>
        public DevExpress.Data.Filtering.IBoundProperty Property { get; set; }
    }

    public class PopupMenuShowingEventArgs : System.ComponentModel.CancelEventArgs
    {
        public PopupMenuShowingEventArgs(DevExpress.Utils.Menu.DXPopupMenu menu, FilterControlMenuType menuType, ClauseNode currentNode) { Menu = menu; MenuType = menuType; CurrentNode = currentNode; }
        public DevExpress.Utils.Menu.DXPopupMenu Menu { get; }
        public DevExpress.Utils.Menu.DXPopupMenu PopupMenu => Menu;
        public FilterControlMenuType MenuType { get; }
        public ClauseNode CurrentNode { get; }
    }

    public enum FilterControlMenuType { Group, Value }

    /// <summary>The columns the filter editor offers.</summary>
    public class FilterColumnCollection : System.Collections.ObjectModel.Collection<FilterColumn>
    {
        /// <summary>The column of the field, or null.</summary>
        public FilterColumn this[string fieldName] => System.Linq.Enumerable.FirstOrDefault(this, c => c.FieldName == fieldName);
    }

    public class FilterColumn
    {
        public string FieldName { get; set; }
        public Type ColumnType { get; set; }
    }

    /// <summary>Which comparisons the filter editor offers for a column.</summary>
    public enum FilterColumnClauseClass { Generic, DateTime }

    /// <summary>A filter column for a grid column that has no property behind it.</summary>
    public class UnboundFilterColumn : FilterColumn
    {
        public UnboundFilterColumn(string caption, string fieldName, Type columnType, DevExpress.XtraEditors.Repository.RepositoryItem columnEditor, FilterColumnClauseClass clauseClass)
        {
            ColumnCaption = caption; FieldName = fieldName; ColumnType = columnType; ColumnEditor = columnEditor; ClauseClass = clauseClass;
        }
        public string ColumnCaption { get; }
        public DevExpress.XtraEditors.Repository.RepositoryItem ColumnEditor { get; }
        public FilterColumnClauseClass ClauseClass { get; }
    }
}

namespace DevExpress.XtraEditors.Filtering.Controls
{
    /// <summary>The checked list of values in the Excel-style filter popup.</summary>
    public class FilterValuesControl : System.Windows.Forms.Control
    {
        public System.Collections.Generic.List<DevExpress.XtraEditors.Controls.CheckedListBoxItem> Items { get; } = new System.Collections.Generic.List<DevExpress.XtraEditors.Controls.CheckedListBoxItem>();
        public void SetItemChecked(int index, bool value) => Items[index].CheckState = value ? System.Windows.Forms.CheckState.Checked : System.Windows.Forms.CheckState.Unchecked;
        public event EventHandler ResetItemsCheck;
    }
}

namespace DevExpress.Utils.Filtering.Internal
{
    public class ExcelFilterDataItem
    {
        public ExcelFilterDataItem(object value, string text) { Value = value; Text = text; }
        public object Value { get; }
        public string Text { get; }
    }

    public enum CustomUIFilterType { None, NullOrBlankValues }

    /// <summary>The values chosen in a filter popup, handed on as one value.</summary>
    public class CollectionValueBox<T>
    {
        public CollectionValueBox(System.Collections.Generic.IEnumerable<T> values) { Values = new System.Collections.Generic.List<T>(values); }
        public System.Collections.Generic.IReadOnlyCollection<T> Values { get; }
    }
}
