/*
 * Three ShowAlert overloads: one takes loose text and two take an ElrivioAlertInfo, optionally
 * with a form id. In the text overload the caption defaults to empty, the level to Information and
 * formID to null. throwExceptionWhenTextExceed defaults to true in all three overloads.
 */
using VELTETOR.Enterprise.UI.Alert;

namespace VELTETOR.Enterprise.UI.XafTemplates
{
    public interface IAlertControlSupported
    {
        void ShowAlert(string message, string caption = "", ElrivioAlertLevel level = ElrivioAlertLevel.Information, bool throwExceptionWhenTextExceed = true, string formID = null);
        void ShowAlert(ElrivioAlertInfo alertInfo, bool throwExceptionWhenTextExceed = true);
        void ShowAlert(ElrivioAlertInfo alertInfo, string formID, bool throwExceptionWhenTextExceed = true);
    }
}
