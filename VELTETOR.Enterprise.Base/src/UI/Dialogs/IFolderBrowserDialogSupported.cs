/*
 * A host implements this when it can create folder browser dialogs.
 */
namespace VELTETOR.Enterprise.UI.Dialogs
{
    public interface IFolderBrowserDialogSupported
    {
        IFolderBrowserDialog CreateFolderBrowserDialog();
    }
}
