/*
 * Adapts an Action<EcdacFile> delegate to IEcdacFileHandler, rejecting a null delegate at
 * construction.
 */
namespace VELTETOR.Ecdac.Internal;

internal partial class ActionFileHandler : IEcdacFileHandler
{
    public ActionFileHandler(Action<EcdacFile> fileHandler)
    {
        ElrivioArgumentException.ThrowIfNull(fileHandler);
        _fileHandler = fileHandler;
    }

    public void HandleFile(EcdacFile file)
    {
        _fileHandler.Invoke(file);
    }
}
