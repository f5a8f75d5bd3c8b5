namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Object placed in a tree, with its calculated position in the hierarchy.
    /// </summary>
    public interface IHierarchicalObject : IGuidIdentifiedObject
    {
        /// <summary>
        /// Path of names from the root to this object.
        /// </summary>
        string FullHierarchy { get; }

        /// <summary>
        /// Path of Guids from the root to this object.
        /// </summary>
        string HierarchicalGuid { get; }

        /// <summary>
        /// Depth of the object in the tree.
        /// </summary>
        byte HierarchyLevel { get; }

        /// <summary>
        /// Path of names from the nearest short-hierarchy root to this object.
        /// </summary>
        string ShortHierarchy { get; }
    }
}
