/*
 * Caches the business model types stored as TypeObject rows and looks them up by key, by full name
 * or by runtime type. The three maps are built together on first use under a lock, from rows that
 * are not obsolete and have a full name. They are frozen, so reads need no locking afterwards.
 * ClearCache drops the key map, so the next lookup rebuilds everything from a fresh session.
 */
using System.Collections.Frozen;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Impl.BusinessModelling.Types
{
	public class BusinessModelTypeRepository : IBusinessModelTypeRepository
	{
		/// <summary>
		/// Guards only the rebuild; readers go lock-free against the frozen maps.
		/// </summary>
		private readonly object _lockObject = new object();
		private readonly ISessionFactory _sessionFactory;
		/// <summary>
		/// Null means not loaded; LoadIfNeeded tests only this map.
		/// </summary>
		private FrozenDictionary<int, BusinessModelType> _typesByKey;
		private FrozenDictionary<string, BusinessModelType> _typesByFullName;
		private FrozenDictionary<RuntimeTypeHandle, BusinessModelType> _typesByRuntimeHandle;

		public BusinessModelTypeRepository(ISessionFactory sessionFactory)
		{
			ElrivioArgumentException.ThrowIfNull(sessionFactory, nameof(sessionFactory));
			_sessionFactory = sessionFactory;
		}

		private void LoadIfNeeded()
		{
			// Double-checked: the outer test skips the lock once loaded, and the inner test stops
			// a thread that waited on the lock from loading a second time.
			if (this._typesByKey == null)
				lock (this._lockObject)
					if (this._typesByKey == null)
						using (IElrivioSession session = this._sessionFactory.CreateSession())
							this.CreateCacheCore(session);
		}

		public void ClearCache()
		{
			this._typesByKey = null;
			this._typesByFullName = null;
		}

        private void CreateCacheCore(IElrivioSession session)
		{
						var types =
				session.Query<TypeObject>()
					.Where<TypeObject>(x => !x.IsObsolete && !string.IsNullOrEmpty(x.FullName))
					.Select(x=> new {x.FullName, x.AssemblyName, x.Id })
					.ToArray();


			var byKey = new Dictionary<int, BusinessModelType>(types.Length);
			var byFullName = new Dictionary<string, BusinessModelType>(types.Length);
            var byRuntimeHandle = new Dictionary<RuntimeTypeHandle, BusinessModelType>(types.Length);

            foreach (var item in types)
			{
				// Resolution first tries the type cache by full name. If that fails and an
				// assembly name is stored, the assembly-qualified name is loaded and looked up as
				// a Type. Rows that still do not resolve are left out of every map.
				ElrivioTypeInfo? ti = XpoCache.FindTypeInfo(item.FullName, false);

				if (ti is null && string.IsNullOrWhiteSpace(item.AssemblyName) == false)
				{
					Type? systemFormatType = Type.GetType($"{item.FullName}, {item.AssemblyName}", false);

					if (systemFormatType is not null)
						ti = XpoCache.FindTypeInfo(systemFormatType);
				}

				if (ti is not null)
				{
					BusinessModelType bt = BusinessModelType.CreateNew(item.Id, ti);
					// Indexer assignment lets a later row with the same key or type replace an
					// earlier one instead of throwing.
					byKey[bt.Key] = bt;
					// Keyed by the resolved type's FullName, which is the string GetType(string)
					// must be given.
					byFullName[bt.SystemType.FullName] = bt;
					byRuntimeHandle[bt.SystemType.TypeHandle] = bt;
                }
			}

            // The key map is assigned last, since LoadIfNeeded checks only that map, so the
            // other two maps are set before another thread can see it.
            _typesByFullName = byFullName.ToFrozenDictionary();
            _typesByRuntimeHandle = byRuntimeHandle.ToFrozenDictionary();
            Volatile.Write(ref _typesByKey, byKey.ToFrozenDictionary());
		}

		public BusinessModelType GetType(Type type, bool throwExceptionIfNotFound = true)
		{
			// Null input returns null without loading or throwing, whatever
			// throwExceptionIfNotFound says.
			if (type is null)
				return null;
			this.LoadIfNeeded();
			if (_typesByRuntimeHandle.TryGetValue(type.TypeHandle, out BusinessModelType value))
				return value;
			if (throwExceptionIfNotFound)
				throw new InvalidOperationException("Type '" + type.FullName + "' was not found in the business object repository!");
			return null;
		}

		public BusinessModelType GetType(string fullName, bool throwExceptionIfNotFound = true)
		{
			if (string.IsNullOrWhiteSpace(fullName))
				return null;
			this.LoadIfNeeded();
			if (this._typesByFullName.TryGetValue(fullName, out BusinessModelType value))
				return value;
			if (throwExceptionIfNotFound)
				throw new InvalidOperationException("Type '" + fullName + "' was not found in the business object repository!");
			return null;
		}

		public BusinessModelType GetType(int key)
		{
			this.LoadIfNeeded();
			if (this._typesByKey.TryGetValue(key, out BusinessModelType value))
				return value;
			// Unknown keys never throw; a placeholder built by CreateInvalid for that key is
			// returned instead.
			return BusinessModelType.CreateInvalid(key);
		}

		public IEnumerable<BusinessModelType> GetAll()
		{
			this.LoadIfNeeded();
			return this._typesByKey.Values;
		}
	}
}
