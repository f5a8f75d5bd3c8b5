using DevExpress.ExpressApp.Win.Templates;

namespace VELTETOR.Enterprise.Xaf.Win.Templates.Forms
{
    /// <summary>
    /// The logon window of the application; the logon window controller gives it the application's name and brings it to the front.
    /// </summary>
    public class ElrivioLogonPopupForm : LogonPopupForm
    {
    }
}
