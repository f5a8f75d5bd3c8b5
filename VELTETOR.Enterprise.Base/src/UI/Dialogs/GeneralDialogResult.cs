namespace VELTETOR.Enterprise.UI.Dialogs
{
    /// <summary>
    /// Specifies identifiers to indicate the return value of a dialog box.
    /// </summary>
    /// <see cref="https://docs.microsoft.com/en-us/dotnet/api/system.windows.forms.dialogresult"/> 
    public enum GeneralDialogResult
    {
        /// <summary>
        /// None is the default value, meaning no result was chosen.
        /// </summary>
        None = 0,
        OK = 1,
        Cancel = 2,
        Abort = 3,
        Retry = 4,
        Ignore = 5,
        Yes = 6,
        No = 7,
        Ok = OK
    }
}
