namespace VELTETOR.Enterprise.UI.Dialogs
{
    /// <summary>
    /// Layout choice for the folder picker window.
    /// </summary>
    public enum FolderBrowserDialogStyle
    {
        Compact = 0,
        Wide = 1,
        /// <summary>
        /// The default style is the compact one.
        /// </summary>
        Default = Compact
    }
}
