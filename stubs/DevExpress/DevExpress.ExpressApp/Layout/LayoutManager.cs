// Stands in for DevExpress.ExpressApp.Layout.LayoutManager, written from this project's callers (the WinForms layout
// manager of detail views and the list/detail split): it makes the container the view's items are laid out in.
namespace DevExpress.ExpressApp.Layout
{
    /// <summary>Lays out a view's items in a container it makes once.</summary>
    public abstract class LayoutManager
    {
        private object container;

        /// <summary>The container of the layout, made when first asked for.</summary>
        public object Container => container ??= CreateContainerCore();

        protected abstract object CreateContainerCore();

        /// <summary>Places the items' controls in the container and gives it.</summary>
        public virtual object LayoutControls(DevExpress.ExpressApp.Model.IModelNode layoutInfo, System.Collections.Generic.IEnumerable<DevExpress.ExpressApp.Editors.ViewItem> items) => Container;

        /// <summary>Places a list's control and its detail view's control beside it in the container and gives it.</summary>
        public virtual object LayoutControls(DevExpress.ExpressApp.Model.IModelNode splitLayout, object listControl, object detailControl) => Container;
    }
}
