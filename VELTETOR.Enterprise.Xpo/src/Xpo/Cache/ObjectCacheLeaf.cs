/*
 * Cache tree node for a type with no child types. It keeps that type's objects in an
 * ObjectCacheSet created on the first add, and reports null for its children. Adding an object
 * flags this node and its ancestors as having objects, so tree walks can skip empty branches.
 */
using System.Collections.Generic;
using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise.Xpo.Cache
{
	internal sealed class ObjectCacheLeaf : IObjectCacheTreeNode
	{
		private IObjectCacheTreeNode parent;

		public ObjectCacheLeaf(ElrivioTypeInfo typeInfo)
		{
			TypeInfo = typeInfo;
		}

		public ElrivioTypeInfo TypeInfo { get; }

		public IObjectCacheTreeNode Parent
		{
			get => parent;
			// Assigning also appends this node to the new parent's child list, so the parent must
			// have a non-null Nodes list.
			set
			{
				parent = value;
				parent.Nodes!.Add(this);
			}
		}

		public bool HasObjects { get; set; }

		public ObjectCacheSet ObjectSet { get; set; }

		List<IObjectCacheTreeNode> IObjectCacheTreeNode.Nodes => null;

		public override string ToString()
		{
			return TypeInfo.ToString();
		}

		public void Add(ElrivioBaseObject obj)
		{
			ObjectSet ??= new ObjectCacheSet();
			ObjectSet.Add(obj);

			// The climb stops at the first ancestor already flagged, because that ancestor's own
			// ancestors were flagged when it was.
			if (!HasObjects)
			{
				HasObjects = true;


				var parent = Parent;
				while (parent != null)
				{
					if (!parent.HasObjects)
					{
						parent.HasObjects = true;
						parent = parent.Parent;
					}
					else parent = null;
				}
			}
		}

		/// <summary>
		/// The clone has only the type info: no objects, no parent and a false flag. The tree's
		/// Clone re-links the parents.
		/// </summary>
		public IObjectCacheTreeNode Clone()
		{
			return new ObjectCacheLeaf(TypeInfo);
		}
	}
}
