/*
 * View tag that also carries the tree drag-and-drop handler for its view.
 */
using VELTETOR.Utils.Metadata;
using VELTETOR.Enterprise.Xaf.Code.Tree;

namespace VELTETOR.Enterprise.Xaf.Code.Tags;

public interface ITreeDragAndDropViewTag : IViewTag
{
    public ITreeDragAndDropHandler DragAndDropHandler { get; }
}
