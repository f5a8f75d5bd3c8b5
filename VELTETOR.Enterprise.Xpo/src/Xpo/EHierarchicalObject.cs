namespace VELTETOR.Enterprise.Xpo;

/// <summary>
/// Object in a tree that knows its children.
/// </summary>
public abstract class EHierarchicalObject
{
    public abstract bool HasChildren { get; }

    public abstract uint ChildrenCount { get; }
}
