/*
 * Wraps the predefined-reports copy controller, flagged as sysadmin-only and excluded from the
 * application, and switches itself off as soon as a frame is assigned.
 */
using DevExpress.ExpressApp.ReportsV2;

namespace VELTETOR.Enterprise.Xaf.Controllers;

public sealed class ElrivioCopyPredefinedReportsController : CopyPredefinedReportsController, IElrivioController
{
	public bool OnlyForSysAdmin => true;

	public bool IsExcludedFromApplication => true;

	protected override void OnFrameAssigned()
	{
		base.OnFrameAssigned();
		base.Active["CopyPredefinedReportAction je zakazana z duvodu poziti vlastniho reseni."] = false;
	}
}
