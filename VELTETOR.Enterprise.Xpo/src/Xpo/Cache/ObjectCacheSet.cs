/*
 * An append-only list of cached objects with index access and filtered, lazy enumeration. Each
 * object enters at most once, since its metadata records that it is stored in a session cache.
 */
using System;
using System.Collections.Generic;
using VELTETOR.Enterprise.BusinessModelling;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;

namespace VELTETOR.Enterprise.Xpo.Cache
{
	internal sealed class ObjectCacheSet
	{
		private readonly List<ElrivioBaseObject> objects = new(50);

		public ElrivioBaseObject this[int index] => objects[index];

		public int Count => objects.Count;

		public void Add(ElrivioBaseObject obj)
		{
			// The flag is kept on the object, not on this set, so an object already placed in any
			// set is skipped here as well.
			if (!obj.ElrivioObjectMetadata.IsStoredInSessionCache())
			{
				objects.Add(obj);

				obj.ElrivioObjectMetadata.MarkAsStoredInSessionCache();
			}
		}

		public IEnumerable<ElrivioBaseObject> GetObjects()
		{
			// Count is read on every step, so objects added during enumeration are also visited.
			for (var i = 0; i < objects.Count; i++)
				yield return objects[i];
		}

		public IEnumerable<ElrivioBaseObject> GetObjects(CriteriaOperator criteria)
		{
			ElrivioBaseObject obj = null;

			var i = 0;
			while (i < objects.Count)
			{
				obj = objects[i];

				if (obj.Fit(criteria))
					yield return obj;

				i++;
			}
		}

		public IEnumerable<T> GetObjects<T>()
		{
			for (var i = 0; i < objects.Count; i++)
				if (objects[i] is T obj)
					yield return obj;
		}

		public IEnumerable<T> GetObjects<T>(Func<T, bool> predicate)
		{
			for (var i = 0; i < objects.Count; i++)
				if (objects[i] is T obj)
				{
					// A null predicate yields every object of type T.
					if (predicate == null || predicate(obj))
						yield return obj;
				}
		}
	}
}
