/*
 * Cache tree node for a type that has both its own objects and child type nodes. Objects go into
 * an ObjectCacheSet created on the first add. Adding flags this node and any unflagged ancestors,
 * and Clone gives an empty node with the same type.
 */
using System;
using System.Collections.Generic;
using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise.Xpo.Cache
{
	internal sealed class ObjectCacheParentPersistentType : IObjectCacheTreeNode
	{
		private IObjectCacheTreeNode parent;

		public ObjectCacheParentPersistentType(ElrivioTypeInfo typeInfo, int nodeCapacity)
		{
			TypeInfo = typeInfo;
			Nodes = new List<IObjectCacheTreeNode>(nodeCapacity);
		}

		public ElrivioTypeInfo TypeInfo { get; }

		public IObjectCacheTreeNode Parent
		{
			get => parent;
			set
			{
				// Assigning also appends this node to the new parent's child list, which must not
				// be null.
				parent = value;
				parent.Nodes!.Add(this);
			}
		}

		public bool HasObjects { get; set; }

		public ObjectCacheSet ObjectSet { get; private set; }

		public List<IObjectCacheTreeNode> Nodes { get; }

		public void Add(ElrivioBaseObject obj)
		{
			ObjectSet ??= new ObjectCacheSet();
			ObjectSet.Add(obj);

			// Ancestors are flagged upward until one is found already flagged. For example, adding
			// the first object to a child of an unflagged root flags both.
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
		/// Objects, parent and flag are not copied; only the type and the child-list capacity are.
		/// </summary>
		public IObjectCacheTreeNode Clone()
		{
			return new ObjectCacheParentPersistentType(TypeInfo, Nodes.Count);
		}

		public override string ToString()
		{
			return TypeInfo.ToString();
		}
	}
}
