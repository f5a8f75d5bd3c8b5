/*
 * Registers RangeControlModuleSettings under Options, the node list view range settings compute
 * their defaults from.
 */
namespace VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings.RangeControlSettings
{
    public interface IModelRangeControlModuleOptions:DevExpress.ExpressApp.Model.IModelOptions, DevExpress.ExpressApp.Model.IModelNode
    {
        IModelRangeControlModuleSettings RangeControlModuleSettings { get; }
    }
}
