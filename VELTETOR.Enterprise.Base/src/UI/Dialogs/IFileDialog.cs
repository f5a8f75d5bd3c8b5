/*
 * Shared file-dialog settings: title, filter, initial directory, and flags for extensions and path
 * checks. FileName and the read-only FileNames hold the chosen path or paths. Open and save
 * dialogs extend it.
 */
namespace VELTETOR.Enterprise.UI.Dialogs
{
    public interface IFileDialog : ICommonDialog, IDisposable
    {
        string Title { get; set; }
        string Filter { get; set; }
        string FileName { get; set; }
        string[] FileNames { get; }
        bool AddExtension { get; set; }
        bool CheckPathExists { get; set; }
        string InitialDirectory { get; set; }
        bool RestoreDirectory { get; set; }
        bool SupportMultiDottedExtensions { get; set; }
    }
}
