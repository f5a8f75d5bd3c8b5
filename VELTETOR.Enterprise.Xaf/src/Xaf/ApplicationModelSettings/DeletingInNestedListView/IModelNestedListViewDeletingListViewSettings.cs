/*
 * Per-list-view switch that allows deleting inside a nested list view. Unless the view sets it,
 * the value is calculated from AllowDeleteInNestedListView on the Application.Options node, where
 * it defaults to false.
 */
using System.ComponentModel;
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.DeletingInNestedListView
{
    public interface IModelNestedListViewDeletingListViewSettings : IModelNode
    {
        /// <summary>
        ///     AllowDelete in nested LV setting
        /// </summary>
        [Category("NestedListViewSetting")]
        [ModelValueCalculator("Application.Options", typeof(IModelNestedListViewDeletingOptions),
            "AllowDeleteInNestedListView")]
        bool AllowDeleteInNestedListView { get; set; }
    }
}
