/*
 * Icon choices for message dialogs. None, 0, is the default value, and the other values run from 1
 * to 8.
 */
namespace VELTETOR.Enterprise.UI.Dialogs
{
    public enum MessageDialogIcon
    {
        None = 0,
        Hand = 1,
        Stop = 2,
        Error = 3,
        Question = 4,
        Exclamation = 5,
        Warning = 6,
        Asterisk = 7,
        Information = 8,
    }
}
