/*
 * An open-file dialog adds multi-selection and the SafeFileName and SafeFileNames results.
 */
namespace VELTETOR.Enterprise.UI.Dialogs
{
    public interface IOpenFileDialog : IFileDialog, ICommonDialog, IDisposable
    {
        bool MultiSelect { get; set; }
        string SafeFileName { get; }
        string[] SafeFileNames { get; }
    }
}
