/*
 * Wraps navigation-item customization, flagged as excluded from the application and open beyond
 * system administrators.
 */
using DevExpress.ExpressApp.ReportsV2;

namespace VELTETOR.Enterprise.Xaf.Controllers;

public class ElrivioCustomizeNavigationItemsController : CustomizeNavigationItemsController, IElrivioController
{
	public bool OnlyForSysAdmin => false;

	public bool IsExcludedFromApplication => true;
}
