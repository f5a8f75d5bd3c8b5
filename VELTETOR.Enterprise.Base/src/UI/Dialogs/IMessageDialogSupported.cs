namespace VELTETOR.Enterprise.UI.Dialogs
{
    /// <summary>
    /// Platform-neutral message boxes so calling code does not depend on a UI toolkit.
    /// </summary>
    public interface IMessageDialogSupported
    {
        /// <summary>
        /// Show an informational message box.
        /// </summary>
        void ShowInfo(string text, string caption);
        /// <summary>
        /// Show a warning message box.
        /// </summary>
        void ShowWarning(string text, string caption);
        /// <summary>
        /// Show a question message box.
        /// </summary>
        GeneralDialogResult ShowQuestion(string text, string caption, MessageDialogButtons buttons = MessageDialogButtons.YesNo);
    }
}
