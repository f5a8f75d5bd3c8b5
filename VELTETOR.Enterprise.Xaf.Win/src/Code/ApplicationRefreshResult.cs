/*
 * Wraps the docking document result of an application refresh; only code in this assembly can
 * create one, through the internal constructor.
 */
using VELTETOR.Enterprise.Xaf.Win.Code.Docking;

namespace VELTETOR.Enterprise.Xaf.Win.Code
{
    public class ApplicationRefreshResult
    {
        public DocumentRefreshResult DockingRefreshResult { get; }

        internal ApplicationRefreshResult(DocumentRefreshResult dockingResult)
        {
            this.DockingRefreshResult = dockingResult;
        }
    }
}
