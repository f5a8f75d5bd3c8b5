using VELTETOR.Enterprise.BusinessModelling;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.Xaf.Code.Tree
{
    /// <summary>
    /// Event data raised while dragging in a tree; handlers decide through Effect whether the drop
    /// is allowed.
    /// </summary>
    public class TreeDragDropEventArgs
    { 
        /// <summary>
        /// Target object for drag and drop
        /// </summary>
        public IHierarchyWithEditableParent TargetObject { get; }

        /// <summary>
        /// List of dragged objects
        /// </summary>
        public IReadOnlyList<IHierarchyWithEditableParent> DraggedObjects { get; }

        /// <summary>
        /// Needs to be set by event handler.
        ///
        /// Indicates whether the drop is allowed.
        /// </summary>
        public DragAndDropEffect Effect { get; set; }

        public TreeDragDropEventArgs(IEnumerable<IHierarchyWithEditableParent> draggedObjects, IHierarchyWithEditableParent targetObject)
        {
            // Enumerated once into a list; a null sequence throws here.
            DraggedObjects = draggedObjects.ToList();
            TargetObject = targetObject;
        }
    }
}
