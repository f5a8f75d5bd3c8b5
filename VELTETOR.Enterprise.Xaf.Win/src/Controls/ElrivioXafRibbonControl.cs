using DevExpress.ExpressApp.Win.Templates.Ribbon;

namespace VELTETOR.Enterprise.Xaf.Win.Controls
{
    /// <summary>
    /// The main ribbon form's ribbon: the XAF ribbon that holds the action containers of the window.
    /// </summary>
    public class ElrivioXafRibbonControl : XafRibbonControlV2
    {
    }
}
