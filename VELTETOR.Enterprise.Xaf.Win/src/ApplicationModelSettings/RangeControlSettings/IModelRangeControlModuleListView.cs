/*
 * Attaches a RangeControlModuleSettings child node, holding per-view range control settings, to
 * extending nodes.
 */
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings.RangeControlSettings
{
    public interface IModelRangeControlModuleListView:IModelNode
    {
        IModelRangeControlModuleListViewSettings RangeControlModuleSettings { get; }
    }
}
