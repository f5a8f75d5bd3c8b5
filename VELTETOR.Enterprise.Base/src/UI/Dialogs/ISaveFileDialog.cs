/*
 * A save-file dialog adds two prompt flags: CreatePrompt and OverwritePrompt.
 */
namespace VELTETOR.Enterprise.UI.Dialogs
{
    public interface ISaveFileDialog : IFileDialog, ICommonDialog, IDisposable
    {
        bool CreatePrompt { get; set; }
        bool OverwritePrompt { get; set; }
    }
}
