/*
 * Requests a refresh of docked documents on their activation through DockingDocumentHandler and
 * wraps its answer in an ApplicationRefreshResult; the parameterless overload sends a default
 * DocumentRefreshRequest.
 */
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.Xaf.Win.Code;
using VELTETOR.Enterprise.Xaf.Win.Code.Docking;

namespace VELTETOR.Enterprise
{
    public static class XafApplicationGeneralModuleExtension
    {
        public static ApplicationRefreshResult RequestApplicationRefresh(this XafApplication application)
        {
            DocumentRefreshRequest request = new DocumentRefreshRequest();
            return RequestApplicationRefresh(application, request);
        }

        public static ApplicationRefreshResult RequestApplicationRefresh(this XafApplication application, DocumentRefreshRequest request)
        {
            return new ApplicationRefreshResult(DockingDocumentHandler.RequestDocumentRefreshOnActivation(request));
        }
    }
}
