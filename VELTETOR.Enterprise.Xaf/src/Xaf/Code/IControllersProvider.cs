/*
 * Supplies a read-only collection of XAF controllers to its callers.
 */
using System.Collections.Generic;
using DevExpress.ExpressApp;

namespace VELTETOR.Enterprise.Xaf.Code
{
    public interface IControllersProvider
    {
        IReadOnlyCollection<Controller> GetControllers();
    }
}
