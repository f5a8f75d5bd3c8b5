/*
 * Wraps the base skin-configuration controller as an IElrivioController with OnlyForSysAdmin true
 * and the other two flags false.
 */
using DevExpress.ExpressApp.Win.SystemModule;
using VELTETOR.Enterprise.Xaf.Controllers;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers;

public class ElrivioConfigureSkinController : ConfigureSkinController, IElrivioController
{
    public bool OnlyForSysAdmin => true;

    public bool IsExcludedFromApplication => false;

    public bool ShowActionsInPermissionLookup => false;
}
