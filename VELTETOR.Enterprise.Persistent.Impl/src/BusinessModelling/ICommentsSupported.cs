/*
 * Lets a persistent object own comments: read them as a collection or as a query, add one from a
 * message, and check whether any exist.
 */
namespace VELTETOR.Enterprise.BusinessModelling;

public interface ICommentsSupported : IPersistentPropertyCalculatorOwner, IGuidIdentifiedEditableObject, IGuidIdentifiedObject
{
    [Aggregated, Association("PersistentObject", typeof(Comment))]
    IEnumerable<Comment> Comments { get; }

    IQueryable<Comment> CommentsQuery(bool inTransaction = false);

    Comment AddComment(string message);

    /// <summary>
    /// A read-only value filled by the property calculator through the metadata field named by the
    /// comments alias, assigned even when the object is not loaded.
    /// </summary>
    [PersistentPropertyCalculator(PersistentPropertyType.ReadOnly, PersistentObjectLoadingType.OnPropertyLoading, AssignEvenIfNotLoaded = true, CalculationWhenAllBeingSaved = true, EvaluateWithMetadataField = nameof(PersistentPropertyCalculatorAliases.CommentsCalculatedPropertyName), ProcessInRootObjectTopLevelSessionOnly = true)]
    bool HasComments { get; }
}
