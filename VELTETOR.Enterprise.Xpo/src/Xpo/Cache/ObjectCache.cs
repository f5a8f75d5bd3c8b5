/*
 * Keeps a cache of ElrivioBaseObject instances for each session, grouped by persistent type
 * hierarchy. RebuildCacheSchema builds a shared template tree from the XPO persistent type
 * metadata, and every ObjectCache clones that template in its constructor. So the rebuild must run
 * before any instance is created, or the constructor throws a NullReferenceException. Add files an
 * object under the node for its exact type, and the GetCachedObjects overloads pass queries to the
 * cloned tree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.BusinessModelling;
namespace VELTETOR.Enterprise.Xpo.Cache;

public class ObjectCache
{
    private static readonly object _lock = new object();
    private static ObjectCacheTree TreeCacheTemplate = null;
    /// <summary>
    /// Set only while Add runs, so a second Add that starts before the first finishes is rejected.
    /// </summary>
    private bool addMethodExecuting;

    private ObjectCacheTree CacheTree { get; }

    public ObjectCache()
    {
        CacheTree = TreeCacheTemplate.Clone();
    }

    /// <exception cref="InvalidOperationException"></exception>
    public void Add(ElrivioBaseObject obj)
    {
        if (addMethodExecuting)
        {
            throw new InvalidOperationException($"Session '{obj.Session}' is not a ThreadSafe object! You cannot create or load objects in multiple threads at the same time!");
        }

        try
        {
            addMethodExecuting = true;
            // The lookup uses the exact runtime type handle, so a subclass instance goes to its
            // own node. Objects whose type has no node are ignored.
            if (CacheTree.Nodes.TryGetValue(obj.TypeInfo.Type.TypeHandle, out var node))
            {
                node.Add(obj);
            }
        }
        finally
        {
            // Reset in finally so that an exception from node.Add does not block every later Add.
            addMethodExecuting = false;
        }
    }

    public IEnumerable<ElrivioBaseObject> GetCachedObjects(Type type, bool includeDeletedObjects)
    {
        // A null criteria means no filtering beyond the deleted-objects flag.
        return CacheTree.GetObjects(type, includeDeletedObjects, null);
    }

    public IEnumerable<ElrivioBaseObject> GetCachedObjects(Type type, CriteriaOperator criteria, bool includeDeletedObjects)
    {
        return CacheTree.GetObjects(type, includeDeletedObjects, criteria);
    }

    public IEnumerable<T> GetCachedObjects<T>(bool includeDeletedObjects = false)
        where T : ElrivioBaseObject
    {
        return CacheTree.GetObjects<T>(includeDeletedObjects, null);
    }

    public IEnumerable<T> GetCachedObjects<T>(Func<T, bool> predicate, bool includeDeletedObjects)
        where T : ElrivioBaseObject
    {
        return CacheTree.GetObjects<T>(includeDeletedObjects, predicate);
    }

    /// <summary>
    /// Should be used after all the types schema is built.<br />
    /// At the time the type initialization happens when the build of the entire schema isn't done yet.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static void RebuildCacheSchema()
    {
        // Rebuilds run one at a time. The template is swapped in by a single assignment at the
        // end, so constructors running meanwhile clone the previous tree.
        lock (_lock)
        {
            var map = new Dictionary<RuntimeTypeHandle, IObjectCacheTreeNode>(XpoCache.GetPersistentTypesCount());
            var rootSet = new List<IObjectCacheTreeNode>(2);
            foreach (var type in XpoCache.GetPersistentTypes())
            {
                if (type.IsElrivioBaseObject)
                {
                    IObjectCacheTreeNode node = null;
                    // A type without descendants becomes a leaf. Otherwise abstract and concrete
                    // parents get different node kinds.
                    if (!type.HasDescendants)
                    {
                        node = new ObjectCacheLeaf(type);
                    }
                    else
                    {
                        if (type.Source.IsAbstract)
                            node = new ObjectCacheParentAbstractType(type, 0);
                        else
                            node = new ObjectCacheParentPersistentType(type, 0);
                    }

                    // Types with no ElrivioBaseObject parent are roots of the hierarchy.
                    if (type.Parent == null || !type.Parent.IsElrivioBaseObject)
                    {
                        rootSet.Add(node);
                    }

                    // The indexer is used, so a repeated type handle overwrites the earlier node
                    // instead of throwing.
                    map[type.Type.TypeHandle] = node;
                }
            }

            // Parents are linked in a second pass because a parent type may be listed after its
            // child.
            foreach (var type in XpoCache.GetPersistentTypes())
            {
                if (type.IsElrivioBaseObject && type.Parent != null && type.Parent.IsElrivioBaseObject)
                {
                    if (map.TryGetValue(type.Type.TypeHandle, out var node)
                        && map.TryGetValue(type.Parent.Type.TypeHandle, out var parentNode))
                    {
                        node.Parent = parentNode;
                    }
                }
            }

            // Existing ObjectCache instances keep their own clones. Only caches created later see
            // the new schema.
            TreeCacheTemplate = new ObjectCacheTree(map);
        }
    }
}
