// Stands in for XAF's WinForms grid list editor (DevExpress.ExpressApp.Win.Editors: GridListEditor over a GridControl
// and XafGridView, its column wrappers and model synchronizers), written from this project's callers: the editor
// builds a grid whose view shows the list view's collection, with a column per model column.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.ExpressApp.Win.Editors
{
    public class XafGridView : GridView, ICustomizeFilterColumns
    {
        public XafGridView() { }
        public XafGridView(GridControl grid) { GridControl = grid; }

        /// <summary>Raised when the filter editor opens and when it has closed.</summary>
        public event EventHandler FilterEditorPopup;
        public event EventHandler FilterEditorClosed;
    }

    /// <summary>A grid view that tells when its filter editor opens and closes.</summary>
    public interface ICustomizeFilterColumns
    {
        event EventHandler FilterEditorPopup;
        event EventHandler FilterEditorClosed;
    }

    /// <summary>The grid view whose columns stand in bands; the stand-in shows the columns without band headers.</summary>
    public class XafBandedGridView : GridView { }

    /// <summary>A list editor that shows its columns in a grid-like control.</summary>
    public abstract class WinColumnsListEditor : ColumnsListEditor, IComplexListEditor
    {
        protected WinColumnsListEditor(IModelListView model) : base(model) { }

        /// <summary>The collection the list view shows and the application it runs in, given by Setup.</summary>
        public CollectionSourceBase CollectionSource { get; private set; }
        public WinApplication Application { get; private set; }
        public ITypeInfo ObjectTypeInfo => CollectionSource?.ObjectTypeInfo;

        public virtual void Setup(CollectionSourceBase collectionSource, XafApplication application)
        {
            CollectionSource = collectionSource;
            Application = application as WinApplication;
        }
        public GridControl Grid { get; private set; }
        public ColumnView GridView => Grid?.MainView as ColumnView;

        protected virtual ColumnView CreateGridViewCore() => new XafGridView();

        protected virtual GridControl CreateGridControl() => new GridControl();

        /// <summary>Creates the grid with its view and a column per visible model column; the rows are the list's objects.</summary>
        protected override object CreateControlsCore()
        {
            Grid = CreateGridControl();
            var view = CreateGridViewCore() ?? new XafGridView();
            Grid.MainView = view;
            // the focused row is the list view's object; a double click opens it
            view.FocusedRowChanged += (sender, e) => { OnFocusedObjectChanged(); OnSelectionChanged(); };
            view.SelectionChanged += (sender, e) => OnSelectionChanged();
            view.DoubleClick += (sender, e) => OnProcessSelectedItem();
            if (Model?.Columns != null)
                foreach (var column in Model.Columns.Where(c => c.Index == null || c.Index >= 0)) AddColumn(column);
            Grid.DataSource = List;
            return Grid;
        }

        protected override ColumnWrapper AddColumnCore(IModelColumn columnInfo)
        {
            var column = new GridColumn { FieldName = columnInfo.PropertyName, Caption = columnInfo.Caption };
            (GridView as ColumnView)?.Columns.Add(column);
            column.Visible = true; // in the view first: it takes the next visible index
            var wrapper = new XafGridColumnWrapper(column) { GridColumnInfo = new XafGridColumnInfo(columnInfo, ObjectTypeInfo?.FindMember(columnInfo.PropertyName)) };
            ColumnCreated?.Invoke(this, new ColumnCreatedEventArgs(column, columnInfo));
            ColumnAdded?.Invoke(this, EventArgs.Empty);
            return wrapper;
        }

        protected override void AssignDataSourceToControls(IList dataSource)
        {
            if (Grid != null) Grid.DataSource = dataSource;
        }

        public override IList GetSelectedObjects() => GridView == null ? new object[0] : GridView.GetSelectedRows().Select(GridView.GetRow).Where(o => o != null).ToList();

        public override object FocusedObject
        {
            get => GridView?.GetFocusedRow();
            set { if (GridView != null && List != null) GridView.FocusedRowHandle = GridView.GetRowHandle(List.IndexOf(value)); }
        }

        public int GetIndexByObject(object obj) => GridView?.GetRowHandle(List?.IndexOf(obj) ?? -1) ?? -1;
        public string Filter { get => GridView?.ActiveFilterString; set { if (GridView != null) GridView.ActiveFilterString = value; } }
        public void BeginUpdate() => GridView?.BeginUpdate();
        public void EndUpdate() => GridView?.EndUpdate();

        /// <summary>Caption, order, width and visibility of each column from its model column.</summary>
        public override void ApplyModel()
        {
            if (Model?.Columns == null) return;
            foreach (var column in Columns.OfType<XafGridColumnWrapper>())
            {
                var model = Model.Columns.FirstOrDefault(c => c.PropertyName == column.PropertyName);
                if (model == null) continue;
                column.Caption = model.Caption;
                column.Visible = model.Index == null || model.Index >= 0;
                if (model.Index >= 0) column.VisibleIndex = model.Index.Value;
                if (model.Width > 0) column.Width = model.Width;
            }
        }

        /// <summary>Order, width and visibility of each column back to its model column.</summary>
        public override void SaveModel()
        {
            if (Model?.Columns == null) return;
            foreach (var column in Columns.OfType<XafGridColumnWrapper>())
            {
                var model = Model.Columns.FirstOrDefault(c => c.PropertyName == column.PropertyName);
                if (model == null) continue;
                model.Index = column.Visible ? column.VisibleIndex : -1;
                model.Width = column.Width;
            }
        }

        public event EventHandler<ColumnCreatedEventArgs> ColumnCreated;
        public event EventHandler ColumnAdded;
    }

    public class GridListEditor : WinColumnsListEditor
    {
        public GridListEditor(IModelListView model) : base(model) { }
        public new XafGridView GridView => base.GridView as XafGridView;
    }

    public class ColumnCreatedEventArgs : EventArgs
    {
        public ColumnCreatedEventArgs(GridColumn column, IModelColumn columnInfo) { Column = column; ColumnInfo = columnInfo; }
        public GridColumn Column { get; }
        public IModelColumn ColumnInfo { get; }
    }

    /// <summary>A grid column seen as a list editor column.</summary>
    public class XafGridColumnWrapper : ColumnWrapper
    {
        public XafGridColumnWrapper(GridColumn column) { Column = column; }
        public GridColumn Column { get; }
        public override string PropertyName => Column.FieldName;
        public override string Caption { get => Column.Caption; set => Column.Caption = value; }
        public override string ToolTip { get => Column.ToolTip; set => Column.ToolTip = value; }
        public override int VisibleIndex { get => Column.VisibleIndex; set => Column.VisibleIndex = value; }
        public override int Width { get => Column.Width; set => Column.Width = value; }
        public override bool Visible { get => Column.Visible; set => Column.Visible = value; }
        public XafGridColumnInfo GridColumnInfo { get; set; }
    }

    /// <summary>What a grid column shows: its model column and the member of the list's objects.</summary>
    public class XafGridColumnInfo
    {
        public XafGridColumnInfo(IModelColumn model, IMemberInfo memberInfo) { Model = model; MemberInfo = memberInfo; }
        public IModelColumn Model { get; }
        public IMemberInfo MemberInfo { get; }
    }

    /// <summary>What a column's synchronizer works on: the grid column, its model and the view's data access mode.</summary>
    public class GridColumnModelSynchronizerParameters
    {
        public GridColumnModelSynchronizerParameters(GridColumn column, IModelColumn model, CollectionSourceDataAccessMode dataAccessMode) { Column = column; Model = model; DataAccessMode = dataAccessMode; }
        public GridColumn Column { get; }
        public IModelColumn Model { get; }
        public CollectionSourceDataAccessMode DataAccessMode { get; }
    }

    /// <summary>Writes the model's settings of a column to the grid column and reads them back, through the
    /// synchronizer CreateModelSynchronizer makes for the column.</summary>
    public class GridColumnModelSynchronizer : ModelSynchronizer
    {
        readonly GridColumnModelSynchronizerParameters parameters;
        protected IModelColumn Model => parameters.Model;
        protected CollectionSourceDataAccessMode DataAccessMode => parameters.DataAccessMode;
        protected bool IsProtectedContentColumn => false;
        protected XafGridColumnWrapper CreateColumnWrapper(GridColumn column) => new XafGridColumnWrapper(column);
        public GridColumnModelSynchronizer(GridColumnModelSynchronizerParameters parameters) : base(parameters.Column, parameters.Model) { this.parameters = parameters; }
        protected virtual ModelSynchronizer CreateModelSynchronizer(GridColumn column) => new ColumnWrapperModelSynchronizer(CreateColumnWrapper(column), Model, DataAccessMode, IsProtectedContentColumn);
        protected override void ApplyModelCore() => CreateModelSynchronizer(parameters.Column)?.ApplyModel();
        public override void SynchronizeModel() => CreateModelSynchronizer(parameters.Column)?.SynchronizeModel();
    }

    public class ColumnWrapperModelSynchronizer : ModelSynchronizer<XafGridColumnWrapper, IModelColumn>
    {
        public ColumnWrapperModelSynchronizer(XafGridColumnWrapper gridColumn, IModelColumn model, CollectionSourceDataAccessMode viewDataAccessMode, bool isProtectedContentColumn)
            : base(gridColumn, model) { }
        protected override void ApplyModelCore()
        {
            Control.Caption = Model.Caption;
            Control.Column.Visible = Model.Index == null || Model.Index >= 0;
            if (Model.Index >= 0) Control.Column.VisibleIndex = Model.Index.Value;
            if (Model.Width > 0) Control.Column.Width = Model.Width;
        }
        public override void SynchronizeModel()
        {
            Model.Width = Control.Column.Width;
            Model.Index = Control.Column.Visible ? Control.Column.VisibleIndex : -1;
        }
    }

    public class ModelBrowserCreatedEventArgs : EventArgs
    {
        public ModelBrowserCreatedEventArgs(ModelBrowser modelBrowser) { ModelBrowser = modelBrowser; }
        public ModelBrowser ModelBrowser { get; }
    }

    /// <summary>The tree of the model's members the column chooser offers.</summary>
    public class ModelBrowser
    {
        public DevExpress.XtraTreeList.TreeList FieldsTreeList { get; } = new DevExpress.XtraTreeList.TreeList();
    }

    /// <summary>Lets the user add and remove grid columns from the model's members.</summary>
    public class GridListEditorColumnChooserExtender : IDisposable
    {
        public GridListEditorColumnChooserExtender(IModelListView listViewModel, WinColumnsListEditor listEditor, ITypeInfo objectTypeInfo, GridView gridView)
        {
            ListViewModel = listViewModel; ListEditor = listEditor; ObjectTypeInfo = objectTypeInfo; GridView = gridView;
        }
        public IModelListView ListViewModel { get; }
        public WinColumnsListEditor ListEditor { get; }
        public ITypeInfo ObjectTypeInfo { get; }
        public GridView GridView { get; }
        protected virtual void DisposeCore() { }
        public event EventHandler<ModelBrowserCreatedEventArgs> ModelBrowserCreated;
        public void Dispose() => DisposeCore();
    }
}

namespace DevExpress.ExpressApp.Win.Editors
{
    /// <summary>A synchronizer of a grid view's component (a column) with its model node.</summary>
    public interface IModelSynchronizer : IModelSynchronizable { }

    /// <summary>A grid view that keeps a model synchronizer per component (column).</summary>
    public interface IModelSynchronizersHolder
    {
        IModelSynchronizer GetSynchronizer(System.ComponentModel.Component component);
        void RegisterSynchronizer(System.ComponentModel.Component component, IModelSynchronizer modelSynchronizer);
        void RemoveSynchronizer(System.ComponentModel.Component component);
        void AssignSynchronizers(ColumnView sourceView);
        event EventHandler<CustomModelSynchronizerEventArgs> CustomModelSynchronizer;
    }

    public class CustomModelSynchronizerEventArgs : EventArgs
    {
        public CustomModelSynchronizerEventArgs(System.ComponentModel.Component component) { Component = component; }
        public System.ComponentModel.Component Component { get; }
        public IModelSynchronizer ModelSynchronizer { get; set; }
    }
}
