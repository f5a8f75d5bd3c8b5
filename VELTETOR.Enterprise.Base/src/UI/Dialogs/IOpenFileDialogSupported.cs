/*
 * A host implements this when it can create open-file dialogs.
 */
namespace VELTETOR.Enterprise.UI.Dialogs
{
    public interface IOpenFileDialogSupported
    {
        IOpenFileDialog CreateOpenFileDialog();
    }
}
