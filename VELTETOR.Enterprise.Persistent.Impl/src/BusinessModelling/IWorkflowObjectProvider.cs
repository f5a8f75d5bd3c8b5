/*
 * Persistent object that supplies an IWorkflowSupported object through GetWorkflowObject. That
 * object may be a different object from the provider itself.
 */
using VELTETOR.Enterprise.Xpo;
using DevExpress.ExpressApp.Utils;
using DevExpress.Xpo;
using VELTETOR.Utils;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using DevExpress.Xpo.Metadata.Helpers;
using DevExpress.Xpo.Metadata;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public interface IWorkflowObjectProvider : IElrivioXPObject
    {
        IWorkflowSupported GetWorkflowObject();
    }
}
