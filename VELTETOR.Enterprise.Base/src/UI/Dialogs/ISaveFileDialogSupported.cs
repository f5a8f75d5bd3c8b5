/*
 * A host implements this when it can create save-file dialogs.
 */
namespace VELTETOR.Enterprise.UI.Dialogs
{
    public interface ISaveFileDialogSupported
    {
        ISaveFileDialog CreateSaveFileDialog();
    }
}
