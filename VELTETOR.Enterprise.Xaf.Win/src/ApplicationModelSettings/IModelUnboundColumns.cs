using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings
{
    /// <summary>
    /// Model node holding the unbound columns of a list view.
    /// </summary>
    public interface IModelUnboundColumns : IModelNode, IModelList<IModelUnboundColumn>
    {
    }
}
