/*
 * Tree-node contract for the object cache: each node carries type info, a settable parent, child
 * nodes, an object set and a clone operation.
 */
using System.Collections.Generic;

namespace VELTETOR.Enterprise.Xpo.Cache
{
    internal interface IObjectCacheTreeNode
    {
        ElrivioTypeInfo TypeInfo { get; }

        IObjectCacheTreeNode Parent { get; set; }

        List<IObjectCacheTreeNode> Nodes { get; }

        bool HasObjects { get; set; }

        ObjectCacheSet ObjectSet { get; }

        void Add(VELTETOR.Enterprise.BusinessModelling.ElrivioBaseObject obj);

        IObjectCacheTreeNode Clone();
    }
}
