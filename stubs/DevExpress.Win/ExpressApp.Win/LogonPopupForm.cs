// Stands in for DevExpress.ExpressApp.Win.Templates.LogonPopupForm, written from this project's callers: the popup
// window template the logon view is shown in (027's logon controller sets its caption).
namespace DevExpress.ExpressApp.Win.Templates
{
    public class LogonPopupForm : PopupForm
    {
    }
}
