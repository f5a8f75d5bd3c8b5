/*
 * A folder picker adds a description, a compact or wide style, an optional new-folder button, the
 * selected path and an Environment.SpecialFolder root.
 */
namespace VELTETOR.Enterprise.UI.Dialogs
{
    public interface IFolderBrowserDialog : ICommonDialog, IDisposable
    {
        string Description { get; set; }
        FolderBrowserDialogStyle DialogStyle { get; set; }
        bool ShowNewFolderButton { get; set; }
        string SelectedPath { get; set; }
        Environment.SpecialFolder RootFolder { get; set; }
    }
}
