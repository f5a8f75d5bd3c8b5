/*
 * Cache tree node for an abstract type. It has child nodes but never objects of its own, so Add
 * throws NotSupportedException naming the object's concrete type. Its HasObjects flag is set only
 * when a descendant gets objects.
 */
using System;
using System.Collections.Generic;
using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise.Xpo.Cache
{
	internal sealed class ObjectCacheParentAbstractType : IObjectCacheTreeNode
	{
		private IObjectCacheTreeNode parent;

		public ObjectCacheParentAbstractType(ElrivioTypeInfo typeInfo, int nodeCapacity)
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
				// Assigning also appends this node to the new parent's child list.
				parent = value;
				parent.Nodes!.Add(this);
			}
		}

		public bool HasObjects { get; set; }

		public List<IObjectCacheTreeNode> Nodes { get; }

		ObjectCacheSet IObjectCacheTreeNode.ObjectSet => null;

		public void Add(ElrivioBaseObject obj)
		{
			throw new NotSupportedException(
				$"Cannot add to cache abstract type '{TypeInfo}'. It must be added to {obj.TypeInfo}");
		}

		/// <summary>
		/// The clone has an empty child list sized to the current child count; children attach
		/// themselves when their Parent is set.
		/// </summary>
		public IObjectCacheTreeNode Clone()
		{
			return new ObjectCacheParentAbstractType(TypeInfo, Nodes.Count);
		}

		public override string ToString()
		{
			return TypeInfo.ToString();
		}
	}
}
