/*
 * Base dialog contract: Reset the dialog, or show it and get a GeneralDialogResult back.
 */
namespace VELTETOR.Enterprise.UI.Dialogs
{
    public interface ICommonDialog : IDisposable
    {
        void Reset();
        GeneralDialogResult ShowDialog();
    }
}
