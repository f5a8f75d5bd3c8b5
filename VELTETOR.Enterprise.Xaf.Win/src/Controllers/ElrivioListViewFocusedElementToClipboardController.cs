/*
 * Wraps the base clipboard controller with OnlyForSysAdmin and IsExcludedFromApplication both
 * true.
 */
using DevExpress.ExpressApp.Win.SystemModule;
using VELTETOR.Enterprise.Xaf.Controllers;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers;

public class ElrivioListViewFocusedElementToClipboardController : ListViewFocusedElementToClipboardController, IElrivioController
{
    public bool OnlyForSysAdmin => true;

    public bool IsExcludedFromApplication => true;
}
