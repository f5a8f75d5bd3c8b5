// Stands in for DevExpress.ExpressApp.Editors' list editors (ListEditor with its list and selection, ColumnsListEditor
// keeping its columns, ColumnWrapper), written from this project's callers (the WinForms grid, pivot and the project's
// own list editors). A list editor shows the list of its list view's collection source in the control it makes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp.Model;

namespace DevExpress.ExpressApp.Editors
{
    public abstract partial class ListEditor
    {
        protected ListEditor()
        {
        }

        protected ListEditor(IModelListView model)
        {
            Model = model;
        }

        /// <summary>The list view's node of the model.</summary>
        public IModelListView Model { get; private set; }

        /// <summary>The type of the objects the editor shows: the class of its model's list view.</summary>
        public DC.ITypeInfo ObjectTypeInfo => Model?.ModelClass?.TypeInfo;

        /// <summary>The objects the editor shows.</summary>
        public IList List { get; private set; }

        /// <summary>The control made by CreateControls.</summary>
        public object Control { get; private set; }

        public event EventHandler ControlsCreated;

        public event EventHandler SelectionChanged;

        public event EventHandler FocusedObjectChanged;

        /// <summary>Makes the editor's control (once) over its list.</summary>
        public object CreateControls()
        {
            if (Control == null)
            {
                Control = CreateControlsCore();
                if (List != null)
                    AssignDataSourceToControls(List);
                OnControlsCreated();
            }

            return Control;
        }

        /// <summary>Called when CreateControls has made the control; raises ControlsCreated.</summary>
        protected virtual void OnControlsCreated() => ControlsCreated?.Invoke(this, EventArgs.Empty);

        /// <summary>Shows the collection source's objects.</summary>
        public void SetDataSource(IList list)
        {
            List = list;
            // a control made later gets the list when it is made
            if (Control != null)
                AssignDataSourceToControls(list);
        }

        protected virtual void AssignDataSourceToControls(IList dataSource) => AssignDataSourceToControl(dataSource);

        protected virtual object CreateControlsCore() => null;

        /// <summary>The selected objects; none unless the editor knows a selection.</summary>
        public virtual IList GetSelectedObjects() => FocusedObject == null ? new object[0] : new[] { FocusedObject };

        public virtual object FocusedObject { get; set; }

        /// <summary>How many objects the editor lets the user select.</summary>
        public virtual SelectionType SelectionType => SelectionType.FocusedObject;

        public virtual void Refresh()
        {
            AssignDataSourceToControls(List);
        }

        /// <summary>Writes the model's settings (columns, order) to the control.</summary>
        public virtual void ApplyModel()
        {
        }

        /// <summary>Writes the control's settings back to the model.</summary>
        public virtual void SaveModel()
        {
        }

        protected void OnSelectionChanged() => SelectionChanged?.Invoke(this, EventArgs.Empty);

        protected void OnFocusedObjectChanged() => FocusedObjectChanged?.Invoke(this, EventArgs.Empty);
    }

    public enum SelectionType { None, FocusedObject, MultipleSelection, TemporarySelection, Full }

    /// <summary>A list editor that needs its list view's collection source and the application (set before its controls are made).</summary>
    public interface IComplexListEditor
    {
        void Setup(CollectionSourceBase collectionSource, XafApplication application);
    }

    /// <summary>A list editor that shows the list's members as columns and keeps a wrapper per column.</summary>
    public abstract class ColumnsListEditor : ListEditor
    {
        private readonly List<ColumnWrapper> columns = new List<ColumnWrapper>();

        protected ColumnsListEditor(IModelListView model)
            : base(model)
        {
        }

        public IList<ColumnWrapper> Columns => columns;

        /// <summary>Adds a column for the model column; the editor's control shows it.</summary>
        public ColumnWrapper AddColumn(IModelColumn column)
        {
            var wrapper = AddColumnCore(column);
            if (wrapper != null)
            {
                columns.Add(wrapper);
            }

            return wrapper;
        }

        public void RemoveColumn(ColumnWrapper column)
        {
            if (columns.Remove(column))
            {
                RemoveColumnCore(column);
            }
        }

        /// <summary>The column of the property; null when the editor has none.</summary>
        public ColumnWrapper FindColumn(string propertyName) => columns.FirstOrDefault(c => c.PropertyName == propertyName);

        protected abstract ColumnWrapper AddColumnCore(IModelColumn columnInfo);

        protected virtual void RemoveColumnCore(ColumnWrapper column)
        {
        }
    }

    /// <summary>A column of a columns list editor, seen apart from the control that shows it.</summary>
    public abstract class ColumnWrapper
    {
        public abstract string PropertyName { get; }

        public abstract string Caption { get; set; }

        public abstract string ToolTip { get; set; }

        public virtual int VisibleIndex { get; set; }

        public virtual int Width { get; set; }

        public virtual bool Visible { get; set; } = true;
    }
}
