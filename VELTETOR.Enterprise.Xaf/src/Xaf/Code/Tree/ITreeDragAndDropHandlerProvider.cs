using DevExpress.ExpressApp;

namespace VELTETOR.Enterprise.Xaf.Code.Tree;

/// <summary>
/// Each call returns a new handler, and the handler exposes Dispose for its holder.
/// </summary>
public interface ITreeDragAndDropHandlerProvider
{
    /// <summary>
    /// Creates a new instance of Tree DnD handler.
    /// </summary>
    /// <returns></returns>
    ITreeDragAndDropHandler CraeteDragAndDropHandler();
}
