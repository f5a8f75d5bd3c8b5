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
