/*
 * Keeps the calculated path values of tree-structured persistent objects in step with their parent
 * links. When a node's parent property changes, OnIHierarchySupportedChangedCore checks the new
 * parent for a loop. It also registers a per-session tree reference manager that rebuilds tree
 * references at the outermost unit-of-work commit, and queues recalculation of the node's and all
 * descendants' path, hierarchical id, level and short path, plus the child counts of the old and
 * new parent. InitializeIHierarchySupportedPropertyCalculation binds those properties to the
 * Calculate methods, which build a node's value from its parent's value. Metadata flags and sets
 * of visited Guids turn loops in the tree into CircularTreeReferenceException.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Hierarchy;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Metadata;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;

namespace VELTETOR.Enterprise;

public static class IHierarchySupportedExtension
{
    /// <summary>
    /// Joins the segments of FullHierarchy, ShortHierarchy and HierarchicalGuid;
    /// CalculateHierarchyLevel counts it, so a root's id has no separator and level 0.
    /// </summary>
    public const char SEPARATOR_CHAR = '/';
    public const string SEPARATOR_STRING = "/";
    /// <summary>
    /// Metadata key set on a node while its HierarchicalGuid is computed; finding it already set
    /// means the calculation came back to the same node.
    /// </summary>
    public const string CALCULATING_HIERARCHICAL_GUID = "IHierarchySupported.CalculatingHierarchicalGuid";
    public const string CALCULATING_FULL_HIERARCHY = "IHierarchySupported.CalculatingFullHierarchy";

    /// <summary>
    /// Stores one manager per node type in the session metadata under a key built from the type
    /// name, so repeated parent changes in one session add no second manager or handler. The
    /// handler runs once, then unsubscribes and drops the key, so the next change after a commit
    /// registers afresh.
    /// </summary>
    private static void RegisterTreeReferenceManager<T, TreeReferenceType>(IElrivioSession session, string parentPropertyName)
        where T : ElrivioBaseObject, IHierarchySupported
        where TreeReferenceType : ElrivioBaseObject, ITreeReference
    {
        var treeReferenceKey = $"ITreeReferenceManager_{typeof(T).Name}";
        if (!session.HasMetadataValue(treeReferenceKey))
        {
            var treeReferenceManager = new TreeReferenceManager<T, TreeReferenceType>(parentPropertyName);
            session.SetMetadataValue(treeReferenceKey, treeReferenceManager);
            // Declared as null first so the lambda can refer to itself when unsubscribing below.
            SessionManipulationEventHandler? beforeCommitTransaction = null;
            beforeCommitTransaction = (sender, e) =>
            {
                if (sender is IElrivioSession session)
                {
                    // A nested unit of work passes the job up to its parent unit of work, so the
                    // rebuild runs only when the outermost unit of work commits.
                    if (session.IsNestedUnitOfWork(out var nestedUnitOfWork))
                    {
                        RegisterTreeReferenceManager<T, TreeReferenceType>(nestedUnitOfWork.ParentUnitOfWork, parentPropertyName);
                        session.RemoveMetadataValue(treeReferenceKey);
                    }
                    else if (session.IsUnitOfWork(out var unitOfWork) && session.TryGetMetadataValue<ITreeReferenceManager>(treeReferenceKey, out var treeReferenceManager))
                    {
                        treeReferenceManager.UpdateTreeReferences(unitOfWork);
                        session.RemoveMetadataValue(treeReferenceKey);
                    }
                    session.BeforeCommitTransaction -= beforeCommitTransaction;
                }
            };
            session.BeforeCommitTransaction += beforeCommitTransaction;
        }
    }

    /// <summary>
    /// Throws CircularTreeReferenceException when making newObject the parent of obj would close a
    /// loop. The walk starts at newObject with obj already marked visited. It is skipped while obj
    /// is loading, so stored data is not checked during load.
    /// </summary>
    public static void OnIHierarchySupportedParentCircularTreeCheck<T>(this T obj, T newObject)
        where T : IHierarchySupported
    {
        if (obj.IsLoading)
        {
            return;
        }
        // The result is ignored because throwException defaults to true, so a loop surfaces as an
        // exception.
        IsCircularTreeCore(obj, newObject);
    }

    /// <summary>
    /// Bookkeeping after a property of a tree node changed: when it is the parent, the new parent is checked for a
    /// cycle, the tree references are rebuilt at the next commit, and the calculated hierarchy values of the node
    /// and its descendants and the child counts of the old and new parent are queued for recalculation.
    /// </summary>
    public static void OnIHierarchySupportedChangedCore<T, TreeReferenceType>(this T obj, string propertyName, string parentPropertyName, string childrenPropertyName, object? oldValue, T? newParent)
        where T : ElrivioBaseObject, IHierarchySupported
        where TreeReferenceType : ElrivioBaseObject, ITreeReference
    {
        // Only changes to the parent property need this bookkeeping, and not while the object is
        // being loaded.
        if (propertyName != parentPropertyName || obj.IsLoading)
        {
            return;
        }

        if (newParent is not null)
        {
            obj.OnIHierarchySupportedParentCircularTreeCheck(newParent);
        }

        RegisterTreeReferenceManager<T, TreeReferenceType>(obj.ElrivioSession, parentPropertyName);
        // The node comes first, then every descendant, because each of these values is built from
        // the parent's value: moving B (with child C) under A changes both "…/B" and "…/B/C".
        foreach (var node in new[] { obj }.Concat(obj.GetAllChildrenWithPrefetch(childrenPropertyName)))
        {
            node.RegisterPropertyUpdateRequest(nameof(IHierarchySupported.FullHierarchy));
            node.RegisterPropertyUpdateRequest(nameof(IHierarchySupported.HierarchicalGuid));
            node.RegisterPropertyUpdateRequest(nameof(IHierarchySupported.HierarchyLevel));
            node.RegisterPropertyUpdateRequest(nameof(IHierarchySupported.ShortHierarchy));
        }

        // oldValue is untyped; "as T" gives null for a null or non-T value, and both parents are
        // skipped when null. The old parent loses a child and the new one gains one.
        foreach (var parent in new[] { oldValue as T, newParent })
        {
            if (parent is not null)
            {
                parent.RegisterPropertyUpdateRequest(nameof(IHierarchySupported.ChildrenCount));
                parent.RegisterPropertyUpdateRequest(nameof(IHierarchySupported.HasChildren));
            }
        }
    }

    /// <summary>
    /// Connects the calculated hierarchy properties of a tree node (paths, hierarchical id, level, child count) to
    /// their calculations.
    /// </summary>
    public static void InitializeIHierarchySupportedPropertyCalculation(this IHierarchySupported obj, CalculatedProperty property)
    {
        // Property names not listed here leave UpdateAction unchanged.
        switch (property.PropertyName)
        {
            case nameof(IHierarchySupported.FullHierarchy):
                property.UpdateAction = () => obj.CalculateFullHierarchy();
                break;
            case nameof(IHierarchySupported.HierarchicalGuid):
                property.UpdateAction = () => obj.CalculateHierarchicalGuid();
                break;
            case nameof(IHierarchySupported.HierarchyLevel):
                property.UpdateAction = () => obj.CalculateHierarchyLevel();
                break;
            case nameof(IHierarchySupported.ShortHierarchy):
                property.UpdateAction = () => obj.CalculateShortHierarchy();
                break;
            case nameof(IHierarchySupported.ChildrenCount):
                property.UpdateAction = () => (uint)obj.Children.Count();
                break;
            case nameof(IHierarchySupported.HasChildren):
                property.UpdateAction = () => obj.Children.Any();
                break;
        }
    }

    /// <summary>
    /// Lazily yields all descendants of obj, not obj itself, level by level. Each level is loaded
    /// with one PreFetch call on the children property before its nodes are yielded, and their
    /// children form the next level. A Guid seen twice throws CircularTreeReferenceException. As an
    /// iterator it does nothing until enumerated, and exceptions arise during enumeration.
    /// </summary>
    public static IEnumerable<T> GetAllChildrenWithPrefetch<T>(this T obj, string childrenPropertyName)
        where T : ElrivioBaseObject, IHierarchySupported
    {
        if (obj.Children.Any())
        {
            var handled = new HashSet<Guid>(5);
            var childrenToPrefetch = obj.Children.Cast<T>().ToList();
            var childrenToPrefetchCore = new List<T>(childrenToPrefetch.Count);
            while (childrenToPrefetch.Count > 0)
            {
                //PreFetch loads the next level as properties, too
                obj.ElrivioSession.PreFetch(childrenToPrefetch, childrenPropertyName);
                foreach (var child in childrenToPrefetch)
                {
                    //Check on circular if needed
                    if (!handled.Add(child.Guid))
                    {
                        throw CreateCircularException(child);
                    }
                    yield return child;

                    // Gathered after the yield, so a caller that stops early avoids loading deeper
                    // levels.
                    childrenToPrefetchCore.AddRange(child.Children.Cast<T>());
                }
                //swap the lists
                childrenToPrefetch.Clear();
                // The two lists are reused across levels; the loop ends when a level has no
                // children.
                if (childrenToPrefetchCore.Count > 0)
                {
                    childrenToPrefetch.AddRange(childrenToPrefetchCore);
                    childrenToPrefetchCore.Clear();
                }
            }
        }
    }

    /// <summary>
    /// Find the first parent that meets the specified condition.
    /// </summary>
    /// <param name="treeNode">The descendant object to start searching from. Must not be null.</param>
    /// <param name="condition">The predicate function that defines the condition to match against each parent.</param>
    /// <returns>The first parent object that matches the condition, or null if no parent meets the condition.</returns>
    public static IHierarchySupported? FindFirstParent(this IHierarchySupported treeNode, Func<IHierarchySupported, bool> condition)
    {
        ElrivioArgumentException.ThrowIfNull(treeNode, nameof(treeNode));
        ElrivioArgumentException.ThrowIfNull(condition, nameof(condition));

        // The start node itself is never tested; the walk goes up from the direct parent and ends
        // when Parent is null.
        if (treeNode.Parent != null)
        {
            do
            {
                treeNode = treeNode.Parent;
                if (treeNode != null && condition(treeNode))
                {
                    return treeNode;
                }
            }
            while (treeNode != null);
        }

        return null;
    }

    /// <summary>
    /// Depth is the number of separators in HierarchicalGuid: "g1" gives 0 and "g1/g2/g3" gives 2.
    /// An empty or whitespace id gives 0.
    /// </summary>
    public static byte CalculateHierarchyLevel(this IHierarchySupported obj)
    {
        if (!string.IsNullOrWhiteSpace(obj.HierarchicalGuid))
        {
            return (byte)obj.HierarchicalGuid.Count(x => x == SEPARATOR_CHAR);
        }
        return default;
    }

    /// <summary>
    /// A root gives its own short name. Otherwise the nearest ancestor with
    /// IsShortHierarchyRootProvider set is prefixed: "X" under provider "P" gives "P/X". With no
    /// such ancestor the result is just "X". Only one ancestor is ever included.
    /// </summary>
    public static string CalculateShortHierarchy(this IHierarchySupported obj)
    {
        // Extension methods can be called on null; a null node gives an empty string.
        if (obj is not null)
        {
            if (obj.Parent is null)
            {
                return obj.GetShortName(false);
            }
            var root = obj.GetAllParents(false).FirstOrDefault(x => x.IsShortHierarchyRootProvider);
            if (root is null)
            {
                return obj.GetShortName(false);
            }
            return $"{root.GetShortName(false)}{SEPARATOR_CHAR}{obj.GetShortName(false)}";
        }
        return string.Empty;
    }

    /// <summary>
    /// Prefixes the parent's FullHierarchy, so root "Sales", child "EU" and grandchild "DE" give
    /// "Sales/EU/DE". If computing the parent's value comes back to this node, the flag is still
    /// set and an exception is thrown instead of endless recursion.
    /// </summary>
    public static string CalculateFullHierarchy(this IHierarchySupported obj)
    {
        if (obj is not null)
        {
            if (obj.HasMetadataValue(CALCULATING_FULL_HIERARCHY))
            {
                throw CreateCircularException(obj);
            }
            if (obj.Parent is null)
            {
                return obj.GetShortName(false);
            }
            try
            {
                // Set before reading the parent's value and removed in finally, so the flag is
                // cleared even when that read throws.
                obj.SetMetadataValue(CALCULATING_FULL_HIERARCHY, null);
                return $"{obj.Parent.FullHierarchy}{SEPARATOR_CHAR}{obj.GetShortName(false)}";
            }
            finally
            {
                obj.RemoveMetadataValue(CALCULATING_FULL_HIERARCHY);
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// A root's id is its own Guid text; a child's is the parent's id, the separator and its own
    /// Guid. So root R, child C and grandchild D give "R/C/D". It is guarded against loops like
    /// FullHierarchy.
    /// </summary>
    public static string CalculateHierarchicalGuid(this IHierarchySupported obj)
    {
        if (obj is not null)
        {
            if (obj.HasMetadataValue(CALCULATING_HIERARCHICAL_GUID))
            {
                throw CreateCircularException(obj);
            }
            if (obj.Parent is not null)
            {
                try
                {
                    obj.SetMetadataValue(CALCULATING_HIERARCHICAL_GUID, null);
                    return $"{obj.Parent.HierarchicalGuid}{SEPARATOR_CHAR}{obj.Guid}";
                }
                finally
                {
                    obj.RemoveMetadataValue(CALCULATING_HIERARCHICAL_GUID);
                }
            }
            return obj.Guid.ToString();
        }
        return string.Empty;
    }

    /// <summary>
    /// Uses ShortName when it is not null or whitespace; otherwise Name, passed through
    /// Truncate(20) unless truncateAlternativeName is false. The hierarchy methods pass false, so
    /// paths hold the full Name.
    /// </summary>
    public static string GetShortName(this IShortNameProvider obj, bool truncateAlternativeName = true)
    {
        if (!string.IsNullOrWhiteSpace(obj.ShortName))
        {
            return obj.ShortName;
        }
        if (truncateAlternativeName)
        {
            return obj.Name.Truncate(20);
        }
        return obj.Name;
    }

    public static CriteriaOperator CreateCriteriaToLoadAllChildren(string hierarchicalGuid)
    {
        // We have to use the parameterized method, because the generic method injection (with a GUID) like this .StartWith(\"{objectGuid}/\") will cause problems, because of the {...}, these characters force DevExpress to treat the text in the braces as a GUID literal, which results in incorrect SQL statements.
        return CriteriaOperator.Parse("StartsWith([HierarchicalGuid], ?)", hierarchicalGuid ?? string.Empty);
    }

    /// <summary>
    /// Get the root node of the object
    /// </summary>
    public static IHierarchySupported? GetRootNode(this IHierarchySupported obj)
    {
        // GetAllParents(true) always yields obj first, so a node without a parent is its own root
        // and Last() never sees an empty sequence.
        return obj.GetAllParents(true).Last();
    }

    /// <summary>
    /// Find all the parents of the object
    /// </summary>
    /// <param name="includeCurrentObject">if true, return the object instance as the first entry</param>
    public static IEnumerable<IHierarchySupported> GetAllParents(this IHierarchySupported obj, bool includeCurrentObject = false)
    {
        // Being an iterator, this check runs on the first MoveNext, not when GetAllParents is
        // called.
        ElrivioArgumentException.ThrowIfNull(obj, nameof(obj));

        // The start node is pre-marked, so a chain leading back to it throws.
        var handledObjects = new HashSet<Guid>(4) { obj.Guid };
        if (includeCurrentObject)
        {
            yield return obj;
        }
        if (obj.Parent is not null)
        {
            var parent = obj.Parent;
            while (parent != null)
            {
                //Circular reference check
                if (!handledObjects.Add(parent.Guid))
                {
                    throw CreateCircularException(parent);
                }
                yield return parent;
                parent = parent.Parent;
            }
        }
    }

    private static CircularTreeReferenceException CreateCircularException(IHierarchySupported obj)
    {
        return new CircularTreeReferenceException(string.Format(Persistent.Impl.Localization.LocalizationResource.ACircularReferenceWasFoundWhenCheckingAtTheObjectLevel0, obj.GetShortName(false)));
    }

    /// <summary>
    /// Checks the chain of parents of the object for a circular reference
    /// </summary>
    /// <returns>True if a circular reference was detected</returns>
    public static bool IsCircularTree(this IHierarchySupported obj, bool throwException = true)
    {
        ElrivioArgumentException.ThrowIfNull(obj, nameof(obj));

        return IsCircularTreeCore(obj, obj.Parent, throwException);
    }

    /// <summary>
    /// Walks upward from parent with obj's Guid pre-marked; meeting obj or any repeated node means
    /// a loop. For example, A with parent B whose parent is A stops at A. The walk returns false
    /// when the chain ends at null.
    /// </summary>
    private static bool IsCircularTreeCore(IHierarchySupported obj, IHierarchySupported? parent, bool throwException = true)
    {
        ElrivioArgumentException.ThrowIfNull(obj, nameof(obj));

        if (parent != null)
        {
            var handled = new HashSet<Guid>(4) { obj.Guid };
            while (parent != null)
            {
                if (!handled.Add(parent.Guid))
                {
                    if (throwException)
                    {
                        throw new CircularTreeReferenceException(string.Format(Persistent.Impl.Localization.LocalizationResource.ACircularReferenceWasFoundWhenCheckingAtTheObjectLevel0, parent.GetShortName(false)));
                    }
                    return true;
                }
                parent = parent.Parent;
            }
        }
        return false;
    }

    /// <summary>
    /// Relies on the HasChildren property rather than enumerating Children.
    /// </summary>
    public static bool IsInHierarchy(this IHierarchySupported obj)
    {
        return obj.Parent != null || obj.HasChildren;
    }
}
