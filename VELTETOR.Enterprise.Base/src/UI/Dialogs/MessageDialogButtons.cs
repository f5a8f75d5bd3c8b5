/*
 * Button sets for message dialogs. IMessageDialogSupported.ShowQuestion defaults to YesNo, which
 * is 3.
 */
namespace VELTETOR.Enterprise.UI.Dialogs
{
    public enum MessageDialogButtons
    {
        OK = 0,
        OKCancel = 1,
        YesNoCancel = 2,
        YesNo = 3
    }
}
