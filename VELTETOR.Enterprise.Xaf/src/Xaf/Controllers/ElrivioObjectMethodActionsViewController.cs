/*
 * Exclusion from the application follows the static Exclude switch, which is true by default and
 * shared by every instance.
 */
using DevExpress.ExpressApp.SystemModule;

namespace VELTETOR.Enterprise.Xaf.Controllers;

public class ElrivioObjectMethodActionsViewController : ObjectMethodActionsViewController, IElrivioController
{
	public static bool Exclude { get; set; } = true;


	public bool OnlyForSysAdmin => false;

	public bool IsExcludedFromApplication => Exclude;
}
