#nullable enable

using System.Diagnostics;

using DevExpress.Xpo.Metadata;

using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.Hierarchy
{
    /// <summary>
    /// Represents a manager class responsible for updating parent-child tree relationships
    /// in an object-oriented hierarchy within a unit of work (UOW) context.
    /// </summary>
    /// <typeparam name="TreeNodeType">
    /// The type of objects that can participate in the hierarchical relationship,
    /// which must inherit from <see cref="ElrivioBaseObject"/> and implement
    /// <see cref="IHierarchySupported"/> for hierarchical management.
    /// </typeparam>
    /// <typeparam name="TreeReferenceType">
    /// The type of tree reference object that links parent-child relationships,
    /// which must inherit from <see cref="ElrivioBaseObject"/> and implement <see cref="ITreeReference"/>
    /// for referencing and managing relationships.
    /// </typeparam>
    public class TreeReferenceManager<TreeNodeType, TreeReferenceType> : ITreeReferenceManager
        where TreeNodeType : ElrivioBaseObject, IHierarchySupported
        where TreeReferenceType : ElrivioBaseObject, ITreeReference
    {


        public string ParentPropertyName { get; }

        public TreeReferenceManager(string parentPropertyName)
        {
            this.ParentPropertyName = parentPropertyName;
        }

        /// <summary>
        /// Rebuilds the stored ancestor links for every node whose parent changed, and for all its
        /// descendants.
        /// </summary>
        public void UpdateTreeReferences(IElrivioUnitOfWork uow)
        {
            var itemsToUpdate = new Queue<TreeNodeType>(10);

            // Serialize all new tree objects
            uow.GetChangedObjects<TreeNodeType>()
                .Where(x => x.Changes.IsPropertyChangedIncludingNestedSessions(this.ParentPropertyName))
                .ForEach(itemsToUpdate.Enqueue);

            var updatedTreeNodes = new HashSet<Guid>(itemsToUpdate.Count);

            // New tree references still in memory are removed first, so references from an earlier
            // pass in this unit of work are not doubled.
            ClearTreeReferencesExistingInMemory(uow);

            if (itemsToUpdate.Count > 0)
            {
                var treeReferenceClassInfo = uow.GetClassInfo<TreeReferenceType>();

                // Process all objects and their children in breadth-first search pattern
                while (itemsToUpdate.Count > 0)
                {
                    // Prefetch runs over the whole queue each pass, so newly queued children are
                    // loaded together.
                    uow.PreFetch(itemsToUpdate, "AllParentReferences");

                    var treeNode = itemsToUpdate.Dequeue();
                    // A node reached twice is processed only once; the assert flags that case in
                    // debug builds.
                    var isItemAdded = updatedTreeNodes.Add(treeNode.Guid);

                    Debug.Assert(isItemAdded, "isItemAdded");

                    if (isItemAdded)
                    {
                        UpdateTreeReferencesForTreeNode(uow, treeReferenceClassInfo, treeNode, itemsToUpdate, updatedTreeNodes);
                    }
                }
            }
        }

        private void UpdateTreeReferencesForTreeNode(IElrivioUnitOfWork uow, XPClassInfo treeReferenceClassInfo, TreeNodeType treeNode, Queue<TreeNodeType> queue, HashSet<Guid> updatedTreeNodes)
        {
            // The node's parent references are deleted, and one new reference is made for each
            // ancestor that is not deleted.
            var allParents = treeNode.GetAllParents(false).OfType<TreeNodeType>().ToArray();

            // Make sure the object is prefetched
            uow.PreFetch(allParents, "AllParentReferences");

            var treeReferencesToDelete = treeNode.GetAllParentTreeReferences().ToArray();
            if (treeReferencesToDelete.Length > 0)
            {
                uow.Delete(treeReferencesToDelete);
            }

            foreach (var parent in allParents)
            {
                if (!parent.IsDeleted)
                {
                    var treeReference = treeReferenceClassInfo.CreateNewObject(uow.Session) as TreeReferenceType;
                    treeReference!.Parent = parent;
                    treeReference.Child = treeNode;
                }
            }

            // Children are queued because their ancestor chains contain this node and must be
            // rebuilt too.
            foreach (var child in treeNode.Children)
            {
                if (!updatedTreeNodes.Contains(child.Guid))
                {
                    queue.Enqueue((child as TreeNodeType)!);
                }
            }
        }

        private void ClearTreeReferencesExistingInMemory(IElrivioUnitOfWork uow)
        {
            var treeReferencesInMemory = uow.GetChangedObjects<TreeReferenceType>();

            foreach (var treeReference in treeReferencesInMemory)
            {
                if (treeReference.IsNewObject)
                {
                    uow.Delete(treeReference);
                }
            }
        }
    }
}
