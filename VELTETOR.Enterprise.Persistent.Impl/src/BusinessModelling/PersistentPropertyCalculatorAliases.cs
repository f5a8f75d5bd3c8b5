/*
 * Exposes, as compile-time constants, the names of the calculated comment and hierarchy members of
 * ICommentsSupported and IHierarchySupported. Because each value comes from nameof, renaming one
 * of those members changes its constant along with it.
 */
namespace VELTETOR.Enterprise.BusinessModelling;

/// <summary>
/// Names of the metadata fields calculated persistent properties are evaluated with.
/// </summary>
public static class PersistentPropertyCalculatorAliases
{
    public const string CommentsCalculatedPropertyName = nameof(ICommentsSupported.HasComments);
    public const string FullHierarchyCalculatedPropertyName = nameof(IHierarchySupported.FullHierarchy);
    public const string HierarchicalGuidCalculatedPropertyName = nameof(IHierarchySupported.HierarchicalGuid);
    public const string HierarchyLevelCalculatedPropertyName = nameof(IHierarchySupported.HierarchyLevel);
    public const string ShortHierarchyCalculatedPropertyName = nameof(IHierarchySupported.ShortHierarchy);
}
