/*
 * Carries a tree drop's target and dragged hierarchy objects to handlers after the drop; handlers
 * may change AfterDropCommitAction, which starts as None.
 */
using VELTETOR.Enterprise.BusinessModelling;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.Xaf.Code.Tree
{
    public class AfterDropEventArgs : EventArgs
    {
        public DragAndDropCommitMode AfterDropCommitAction { get; set; }

        public IHierarchyWithEditableParent TargetObject { get; }

        public IReadOnlyList<IHierarchyWithEditableParent> DraggedObjects { get; }

        public AfterDropEventArgs(IEnumerable<IHierarchyWithEditableParent> draggedObjects, IHierarchyWithEditableParent targetObject)
        {
            AfterDropCommitAction = DragAndDropCommitMode.None;
            // Copies the dragged sequence into a list so handlers see a fixed snapshot; a null
            // sequence throws here.
            DraggedObjects = draggedObjects.ToList();
            TargetObject = targetObject;
        }
    }
}
