/*
 * A tree node contract for hierarchical business objects. It narrows Name, Parent and Children to
 * this type, reports the child count and whether the node can be moved, and exposes read-only
 * calculated paths and the level. FullHierarchy, ShortHierarchy, HierarchicalGuid and
 * HierarchyLevel are each filled by the property calculator through their own metadata field
 * alias. They are assigned even when not loaded and are calculated when all objects are being
 * saved.
 */
namespace VELTETOR.Enterprise.BusinessModelling;

public interface IHierarchySupported : ITreeNode, IPersistentPropertyCalculatorOwner, IHierarchySupportedProvider, IHierarchicalObject
{
    /// <summary>
    /// Not persisted; it hides the base Name.
    /// </summary>
    [NonPersistent]
    new string Name { get; }

    new IHierarchySupported Parent { get; }

    new IEnumerable<IHierarchySupported> Children { get; }

    /// <summary>
    /// Returns the tree references of the node's parents.
    /// </summary>
    IEnumerable<ITreeReference> GetAllParentTreeReferences();

    bool CanBeMoved { get; set; }

    uint ChildrenCount { get; }

    [PersistentPropertyCalculator(PersistentPropertyType.ReadOnly, PersistentObjectLoadingType.OnPropertyLoading, AssignEvenIfNotLoaded = true, CalculationWhenAllBeingSaved = true, EvaluateWithMetadataField = nameof(PersistentPropertyCalculatorAliases.FullHierarchyCalculatedPropertyName))]
    string FullHierarchy { get; }

    bool HasChildren { get; }

    [PersistentPropertyCalculator(PersistentPropertyType.ReadOnly, PersistentObjectLoadingType.OnPropertyLoading, AssignEvenIfNotLoaded = true, CalculationWhenAllBeingSaved = true, EvaluateWithMetadataField = nameof(PersistentPropertyCalculatorAliases.HierarchicalGuidCalculatedPropertyName))]
    string HierarchicalGuid { get; }

    [PersistentPropertyCalculator(PersistentPropertyType.ReadOnly, PersistentObjectLoadingType.OnPropertyLoading, AssignEvenIfNotLoaded = true, CalculationWhenAllBeingSaved = true, EvaluateWithMetadataField = nameof(PersistentPropertyCalculatorAliases.HierarchyLevelCalculatedPropertyName))]
    byte HierarchyLevel { get; }

    bool IsShortHierarchyRootProvider { get; set; }

    [PersistentPropertyCalculator(PersistentPropertyType.ReadOnly, PersistentObjectLoadingType.OnPropertyLoading, AssignEvenIfNotLoaded = true, CalculationWhenAllBeingSaved = true, EvaluateWithMetadataField = nameof(PersistentPropertyCalculatorAliases.ShortHierarchyCalculatedPropertyName))]
    string ShortHierarchy { get; }

}
