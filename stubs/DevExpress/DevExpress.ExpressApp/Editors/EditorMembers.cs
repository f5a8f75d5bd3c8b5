// Stands in for members of DevExpress.ExpressApp.Editors' PropertyEditor (the validation error text and icon it shows)
// and ListEditor (the data source handed to its control, processing of the selected item, disposal), written from this
// project's callers: 027's property and list editors override them.
using System;
using DevExpress.ExpressApp.Utils;

namespace DevExpress.ExpressApp.Editors
{
    public abstract partial class PropertyEditor
    {
        /// <summary>The message of the validation rules the edited member breaks; empty when none.</summary>
        public virtual string ErrorMessage { get; set; }

        /// <summary>The icon shown beside the editor while it has an error.</summary>
        public virtual ImageInfo ErrorIcon { get; set; }
    }

    public abstract partial class ListEditor : IDisposable
    {
        /// <summary>Raised when the user asks to open the focused object (double click, Enter).</summary>
        public event EventHandler ProcessSelectedItem;

        /// <summary>Gives the control the objects to show.</summary>
        protected virtual void AssignDataSourceToControl(object dataSource)
        {
        }

        protected virtual void OnProcessSelectedItem() => ProcessSelectedItem?.Invoke(this, EventArgs.Empty);

        public virtual void Dispose()
        {
            (Control as IDisposable)?.Dispose();
        }
    }
}

namespace DevExpress.ExpressApp.Editors
{
    /// <summary>A list editor whose control filters its rows by a criteria string.</summary>
    public interface ISupportFilter
    {
        string Filter { get; set; }

        bool FilterEnabled { get; set; }
    }

    /// <summary>A view item that shows a list editor of its own (not bound to a member of the view's object).</summary>
    public class ListEditorViewItem : ViewItem
    {
        public ListEditorViewItem(Type objectType, string id, ListEditor listEditor)
            : base(objectType, id)
        {
            ListEditor = listEditor;
        }

        public ListEditor ListEditor { get; }

        protected override object CreateControlCore() => ListEditor?.CreateControls();
    }
}
