/*
 * Holder node that attaches the per-view auto-refresh settings to list view model nodes.
 */
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings.AutoRefresh
{
    public interface IModelAutoRefreshModuleListView : IModelNode
    {
        IAutoRefreshModuleListViewSettings AutoRefreshModuleListViewSettings { get; }
    }
}
