// Stands in for the DevExpress.Data events and column descriptions the grid views raise and search (selection changed,
// the filter substituted before it applies, the columns a find panel searches), written from this project's callers
// (027 XafActionViewController, GridViewFullTextFilterWinViewLogic, DmsGridView, DmsWinExplorerView, KanbanListPropertyEditor).
using System;
using System.ComponentModel;
using DevExpress.Data.Filtering;

namespace DevExpress.Data
{
    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs() : this(CollectionChangeAction.Refresh, -1) { }

        public SelectionChangedEventArgs(CollectionChangeAction action, int controllerRow)
        {
            Action = action;
            ControllerRow = controllerRow;
        }

        public CollectionChangeAction Action { get; }

        /// <summary>The row selected or unselected; -1 when the whole selection changed.</summary>
        public int ControllerRow { get; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    /// <summary>The filter a view is about to apply; a handler may put another in its place.</summary>
    public class SubstituteFilterEventArgs : EventArgs
    {
        public SubstituteFilterEventArgs(CriteriaOperator filter) { Filter = filter; }
        public CriteriaOperator Filter { get; set; }
    }

    /// <summary>A column as data: its field, caption and type.</summary>
    public interface IDataColumnInfo
    {
        string FieldName { get; }
        string Caption { get; }
        Type FieldType { get; }
    }
}
