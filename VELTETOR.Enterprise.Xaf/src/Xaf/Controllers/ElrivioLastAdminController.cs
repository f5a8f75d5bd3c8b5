/*
 * Wraps the last-admin security controller, flagged as sysadmin-only and excluded from the
 * application.
 */
using DevExpress.ExpressApp.Security;

namespace VELTETOR.Enterprise.Xaf.Controllers;

public class ElrivioLastAdminController : LastAdminController, IElrivioController
{
	public bool OnlyForSysAdmin => true;

	public bool IsExcludedFromApplication => true;
}
