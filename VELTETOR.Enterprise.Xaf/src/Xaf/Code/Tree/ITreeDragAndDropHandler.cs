/*
 * Contract for drag and drop in a tree list view. Callers turn it on with a single or multiple
 * node mode and can turn it off again. Events let them adjust the drag-over and respond after a
 * drop. The handler also sets the commit mode and the auto-expand level, and it raises Disposed
 * when it is disposed.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Utils;

namespace VELTETOR.Enterprise.Xaf.Code.Tree;

public interface ITreeDragAndDropHandler
{
    public ListView ListView { get; }
    public BoolList IsDragAndDropAvailable { get; }
    public bool IsDragAndDropEnabled { get; }

    public bool IsAutoExpandAllRowsEnabled { get; }
    public int AutoExpandRowLevel { get; set; }
    public DragAndDropCommitMode CommitMode { get; set; }

    public event EventHandler<TreeDragDropEventArgs> CustomizeDragOver;
    public event EventHandler<AfterDropEventArgs> AfterDrop;
    event EventHandler Disposed;
    void EnableDragAndDrop(DraggingNodesMode mode);
    void DisableDragAndDrop();
    void Dispose();
}
