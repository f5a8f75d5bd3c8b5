/*
 * Adapts an Action to IEcdacFileHandler; a null action makes HandleFile do nothing.
 */
namespace VELTETOR.Ecdac.Internal;

internal sealed class ActionFileHandler : IEcdacFileHandler
{
    public Action<EcdacFile> Action { get; }

    public ActionFileHandler(Action<EcdacFile> action)
    {
        Action = action;
    }

    public void HandleFile(EcdacFile file)
    {
        Action?.Invoke(file);
    }
}
