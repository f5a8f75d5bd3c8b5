/*
 * Plain data describing one change to a named collection property.
 */
namespace VELTETOR.Enterprise.BusinessModelling.Interoperability;

public class CollectionChange
{
    public string PropertyName { get; set; }

    public CollectionChangeType ChangeType { get; set; }

    public string ObjectKey { get; set; }

    public int OrderIndex { get; set; }
}
