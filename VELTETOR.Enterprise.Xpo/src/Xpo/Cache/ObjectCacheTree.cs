/*
 * Breadth-first walk over a tree of per-type cache nodes, keyed by runtime type handle, that
 * yields cached objects of a type and all its cached subtypes. Nodes whose HasObjects flag is
 * false are skipped with their whole branch. Deleted objects are left out unless asked for, and an
 * optional criteria or predicate filters the rest. Clone builds an empty tree with the same shape.
 */
using System;
using System.Collections.Frozen;
using System.Collections.Generic;
using System.Linq;
using VELTETOR.Utils;
using DevExpress.Data.Filtering;
using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise.Xpo.Cache
{
	internal sealed class ObjectCacheTree
	{
		public ObjectCacheTree(Dictionary<RuntimeTypeHandle, IObjectCacheTreeNode> nodes)
		{
			// The node map is frozen for fast lookups; the nodes themselves stay mutable.
			Nodes = nodes.ToFrozenDictionary();
		}

		public FrozenDictionary<RuntimeTypeHandle, IObjectCacheTreeNode> Nodes { get; }

		public IEnumerable<ElrivioBaseObject> GetObjects(Type type, bool includeDeletedObjects, CriteriaOperator criteria)
		{
			var nodesToProcess = GetRootNodes(type);
			if (nodesToProcess == null || nodesToProcess.Count == 0)
				yield break;

			while (nodesToProcess.Count > 0)
			{
				// For example, with abstract root A whose leaf children are B, holding 2 objects,
				// and empty C, asking for A dequeues A, yields nothing from it, enqueues only B,
				// then yields B's 2 objects.
				var node = nodesToProcess.Dequeue();
				if (!node.HasObjects)
					continue;

				if (node.ObjectSet != null)
				{
					ElrivioBaseObject obj = null;

					var i = 0;
					// Indexing with a live Count, rather than foreach, lets objects added while
					// the caller iterates be picked up without a modified-collection error.
					while (i < node.ObjectSet.Count)
					{
						obj = node.ObjectSet[i];

						if ((!obj.IsDeleted || includeDeletedObjects) && (criteria == null || obj.Fit(criteria)))
							yield return obj;

						i++;
					}
				}

				if (node.Nodes != null)
				{
					var childNodesToProcess = node.Nodes.Where(x => x.HasObjects);

					foreach (var childNode in childNodesToProcess)
						nodesToProcess.Enqueue(childNode);
				}
			}
		}

		private Queue<IObjectCacheTreeNode> GetRootNodes(Type type)
		{
			Queue<IObjectCacheTreeNode> nodesToProcess = null;

			// Asking for the base object type starts from every flagged root node, meaning any
			// node without a parent.
			if (type == typeof(ElrivioBaseObject))
			{
				nodesToProcess = new Queue<IObjectCacheTreeNode>(Nodes.Count);

				Nodes.Values.Where(x => x.HasObjects && x.Parent == null).ForEach(nodesToProcess.Enqueue);
			}
			else
			{
				// Any other type starts from its own node only. An unknown or empty type gives
				// null, which the callers turn into an empty result.
				if (Nodes.TryGetValue(type.TypeHandle, out var rootNode) && rootNode.HasObjects)
				{
					nodesToProcess = new Queue<IObjectCacheTreeNode>(Nodes.Count);
					nodesToProcess.Enqueue(rootNode);
				}
			}
			return nodesToProcess;
		}


		/// <summary>
		/// Use this method to receive objects with using filtering
		/// but do NOT use it if you let LINQ to handle the filtering.
		/// Using LINQ can lead to a CollectionModified exception.
		/// </summary>
		/// <returns>Filtered objects</returns>
		public IEnumerable<T> GetObjects<T>(bool includeDeletedObjects, Func<T, bool> predicate)
			where T : ElrivioBaseObject
		{
			var nodesToProcess = GetRootNodes(typeof(T));
			if (nodesToProcess == null || nodesToProcess.Count == 0)
				yield break;

			while (nodesToProcess.Count > 0)
			{
				var node = nodesToProcess.Dequeue();
				if (!node.HasObjects)
					continue;

				if (node.ObjectSet != null)
				{
					ElrivioBaseObject obj = null;

					var i = 0;
					while (i < node.ObjectSet.Count)
					{
						obj = node.ObjectSet[i];

						// The type test is needed because nodes below T's node are enqueued too,
						// and a null predicate accepts every T.
						if ((!obj.IsDeleted || includeDeletedObjects) && obj is T tObj)
						{
							if (predicate == null || predicate(tObj))
								yield return tObj;
						}

						i++;
					}
				}

				if (node.Nodes != null)
				{
					var childNodesToProcess = node.Nodes.Where(x => x.HasObjects);

					foreach (var childNode in childNodesToProcess)
						nodesToProcess.Enqueue(childNode);
				}
			}
		}

		/// <summary>
		/// The first pass clones every node unlinked; the second sets each clone's Parent, which
		/// also rebuilds the children lists in the original order.
		/// </summary>
		public ObjectCacheTree Clone()
		{
			var nodes = new Dictionary<RuntimeTypeHandle, IObjectCacheTreeNode>(Nodes.Count);

			foreach (var pair in Nodes)
			{
				var value = pair.Value.Clone();
				nodes[pair.Value.TypeInfo.Type.TypeHandle] = value;
			}

			foreach (var pair in Nodes.Where(x => x.Value.Parent != null))
				nodes[pair.Value.TypeInfo.Type.TypeHandle].Parent = nodes[pair.Value.Parent.TypeInfo.Type.TypeHandle];

			return new ObjectCacheTree(nodes);
		}
	}
}
