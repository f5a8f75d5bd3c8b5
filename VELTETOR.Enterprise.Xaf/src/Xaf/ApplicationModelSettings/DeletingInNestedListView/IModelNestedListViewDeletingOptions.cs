using System.ComponentModel;
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.DeletingInNestedListView
{
    /// <summary>
    /// Application-wide default for deleting in nested list views. Views inherit it unless they set
    /// their own value.
    /// </summary>
    public interface IModelNestedListViewDeletingOptions : IModelNode
    {
        /// <summary>
        ///     Gets or sets a value indicating whether the NestedListViewDeletingController are enabled.
        /// </summary>
        [Category("NestedListViewSetting")]
        [DefaultValue(false)]
        bool AllowDeleteInNestedListView { get; set; }
    }
}
