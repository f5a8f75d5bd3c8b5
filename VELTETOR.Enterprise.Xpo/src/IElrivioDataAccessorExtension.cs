/*
 * Looks up Elrivio business objects by predicate or identifier, first in the accessor's in-memory
 * object cache and then, when needed, in the data store. The transaction lookups build a text key
 * from the object type, the predicate body and optional query context values. They record that key
 * with SetMetadataValue after the first store query, so later calls with the same key only filter
 * the cache. Guid lookups scan the cache first and fall back to the session behind
 * IElrivioDataAccesorInternal for whatever is still missing. Integer keys go straight to
 * GetObjectByKey, and the UnitOfWork, Session and IObjectSpace conversions produce the accessor
 * all of these work on.
 */
using DevExpress.Xpo.Metadata;
using VELTETOR.Utils;
using VELTETOR.Utils.Metadata;
using System.Linq.Expressions;
using System.Text;
using DevExpress.Data.Filtering;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Base.Extenders;
using System.Collections.Generic;
using VELTETOR.Enterprise.BusinessModelling;
using DevExpress.Xpo;
using DevExpress.ExpressApp.Xpo;
using DevExpress.ExpressApp;

namespace VELTETOR.Enterprise
{
    public static class IElrivioDataAccessorExtension
    {
        #region FindObjectInTransaction

        /// <summary>
        /// Returns the predicate's matches from the in-memory cache, deleted objects excluded, and
        /// queries the store only while the accessor lacks the key. Both the predicate and its body
        /// must be non-null.
        /// </summary>
        public static T[] FindObjectsInTransaction<T>(this IElrivioDataAccessor dataAccessor, Expression<Func<T, bool>> predicate, params object[] queryContext) where T : ElrivioBaseObject
        {
            ElrivioArgumentException.ThrowIfNull(predicate, nameof(predicate));
            ElrivioArgumentException.ThrowIfNull(predicate.Body, nameof(predicate.Body));
            string contextString = ComposeNullQueryContextString<T>(NullQueryContext.Objects, predicate, queryContext);

            if (!dataAccessor.HasMetadataValue(contextString))
            {
                // The store query is run and materialized with ToArray, but its result is not what
                // the method returns.
                var result = dataAccessor.Query<T>().Where(predicate).ToArray();
                // Only the key's presence matters to HasMetadataValue, so a null value is enough
                // to make later calls with the same type, predicate text and context skip the
                // store query.
                dataAccessor.SetMetadataValue(contextString, null);
            }

            // The answer always comes from filtering the cache, so it reflects objects in their
            // current in-memory state.
            return dataAccessor.FindObjectsInMemory<T>(false).AsQueryable().Where(predicate).ToArray();
        }

        /// <summary>
        /// Checks the cache first and builds the key only on a miss. An object found in the cache
        /// never causes a store query.
        /// </summary>
        public static T FindObjectInTransaction<T>(this IElrivioDataAccessor dataAccessor, Expression<Func<T, bool>> predicate, params object[] queryContext) where T : ElrivioBaseObject
        {
            ElrivioArgumentException.ThrowIfNull(predicate, nameof(predicate));
            ElrivioArgumentException.ThrowIfNull(predicate.Body, nameof(predicate.Body));
            var result = dataAccessor.FindObjectsInMemory<T>(false).AsQueryable().FirstOrDefault(predicate);

            if (result == null)
            {
                string contextString = ComposeNullQueryContextString<T>(NullQueryContext.Object, predicate, queryContext);

                // When this key was already recorded, a cache miss returns null without another
                // store query.
                if (!dataAccessor.HasMetadataValue(contextString))
                {
                    result = dataAccessor.Query<T>().FirstOrDefault(predicate);
                    if (result != null)
                    {
                        // Re-applies the compiled predicate in memory to the one loaded object, so
                        // an object whose current in-memory values no longer match yields null.
                        result = result.ToEnumerable().AsQueryable().FirstOrDefault(predicate);
                    }

                    // The key is recorded whether or not an object was found.
                    dataAccessor.SetMetadataValue(contextString, null);
                }
            }

            return result;
        }

        /// <summary>
        /// Appends nothing when expression is null, so the key then holds only the query context
        /// part.
        /// </summary>
        public static void FillNullQueryPrefix<T>(StringBuilder builder, NullQueryContext context, LambdaExpression expression) where T : ElrivioBaseObject
        {
            if (expression != null)
            {
                builder.Append("System|NullQuery-");
                builder.Append(context);
                builder.Append("┊┊");
                builder.Append(typeof(T).Name);
                builder.Append("┊┊");
                // The body renders as text such as (x.Code == "A"). Captured variables render as
                // member accesses, not their values, so calls that differ only in a captured value
                // get the same text and are told apart only through queryContext.
                builder.Append(expression.Body);
                builder.Append("┊┊");
            }
        }

        /// <summary>
        /// For Order, NullQueryContext.Object, x =&gt; x.Code == "A" and context values (customer,
        /// 5), the result is System|NullQuery-Object┊┊Order┊┊(x.Code == "A")┊┊ followed by the
        /// customer's Guid, ┊ and 5. A null or empty queryContext adds no suffix.
        /// </summary>
        public static string ComposeNullQueryContextString<T>(NullQueryContext context, LambdaExpression expression, params object[] queryContext) where T : ElrivioBaseObject
        {
            StringBuilder builder = new StringBuilder(100);
            FillNullQueryPrefix<T>(builder, context, expression);

            if (queryContext != null)
            {
                // For a single item, the loop below would produce the same text, since it puts ┊
                // only between items.
                if (queryContext.Length == 1)
                {
                    object queryContextItem = GetIdentifiedObject(queryContext[0]);
                    builder.Append(queryContextItem);
                }
                else if (queryContext.Length > 1)
                {
                    for (int i = 0; i < queryContext.Length; i++)
                    {
                        var item = GetIdentifiedObject(queryContext[i]);
                        if (i > 0)
                        {
                            builder.Append('┊');
                        }

                        builder.Append(item);
                    }
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// A Guid-identified object contributes its Guid and any other value its ToString text.
        /// Null becomes the text NULL, so a null item and the string "NULL" yield the same key.
        /// </summary>
        private static object GetIdentifiedObject(object context)
        {
            if (context != null)
            {
                if (context is IGuidIdentifiedObject obj)
                {
                    return obj.Guid;
                }
                else
                {
                    return context.ToString();
                }
            }
            else
            {
                return "NULL";
            }
        }
        #endregion

        public static IElrivioDataAccessor ToElrivioDataAccessor(this UnitOfWork unitOfWork)
        {
            return unitOfWork.ToElrivioSession();
        }

        public static IElrivioDataAccessor ToElrivioDataAccessor(this Session session)
        {
            return session.ToElrivioSession();
        }

        public static IElrivioDataAccessor ToElrivioDataAccessor(this IObjectSpace objectSpace)
        {
            return objectSpace.ToElrivioObjectSpace();
        }

        /// <summary>
        /// Returns null when the accessor has no object cache, else the first cached object of the
        /// type matching the criteria. Deleted objects are skipped unless includeDeletedObjects is
        /// true.
        /// </summary>
        public static object FindObjectInMemory(this IElrivioDataAccessor accessor, Type type, CriteriaOperator criteria, bool includeDeletedObjects = false)
        {
            var cache = accessor.GetObjectCache(CustomMetadataRequest.FromSelf);
            if (cache == null)
            {
                return null;
            }

            return cache.GetCachedObjects(type, criteria, includeDeletedObjects).FirstOrDefault();
        }

        public static T FindObjectInMemory<T>(this IElrivioDataAccessor accessor, Func<T, bool> predicate, bool includeDeletedObjects = false) where T : ElrivioBaseObject
        {
            var cache = accessor.GetObjectCache(CustomMetadataRequest.FromSelf);
            if (cache == null)
            {
                return null;
            }

            return cache.GetCachedObjects<T>(predicate, includeDeletedObjects).FirstOrDefault();
        }

        /// <summary>
        /// These overloads return an empty sequence instead of null when there is no cache, so
        /// callers can enumerate the result directly.
        /// </summary>
        public static IEnumerable<ElrivioBaseObject> FindObjectsInMemory(this IElrivioDataAccessor elrivioSession, Type type, bool includeDeletedObjects = false)
        {
            var cache = elrivioSession.GetObjectCache(CustomMetadataRequest.FromSelf);
            if (cache == null)
            {
                return Array.Empty<ElrivioBaseObject>();
            }

            return cache.GetCachedObjects(type, includeDeletedObjects);
        }

        public static IEnumerable<T> FindObjectsInMemory<T>(this IElrivioDataAccessor elrivioSession, bool includeDeletedObjects = false) where T : ElrivioBaseObject
        {
            var cache = elrivioSession.GetObjectCache(CustomMetadataRequest.FromSelf);
            if (cache == null)
            {
                return Array.Empty<T>();
            }

            return cache.GetCachedObjects<T>(includeDeletedObjects);
        }

        public static IEnumerable<T> FindObjectsInMemory<T>(this IElrivioDataAccessor elrivioSession, Func<T, bool> predicate, bool includeDeletedObjects = false) where T : ElrivioBaseObject
        {
            var cache = elrivioSession.GetObjectCache(CustomMetadataRequest.FromSelf);
            if (cache == null)
            {
                return Array.Empty<T>();
            }

            return cache.GetCachedObjects<T>(predicate, includeDeletedObjects);
        }

        /// <summary>
        /// Integer identifiers go straight to GetObjectByKey, with no separate cache scan in this
        /// method.
        /// </summary>
        public static T GetObjectByIdentifier<T>(this IElrivioDataAccessor accesor, long identifier) where T : ElrivioBaseObject, IInt64IdentifiedObject
        {
            return accesor.GetObjectByKey<T>(identifier);
        }
        public static T GetObjectByIdentifier<T>(this IElrivioDataAccessor accesor, int identifier) where T : ElrivioBaseObject
        {
            return accesor.GetObjectByKey<T>(identifier);
        }
        public static T GetObjectByIdentifier<T>(this IElrivioDataAccessor accesor, Guid identifier) where T : ElrivioBaseObject
        {
            return accesor.GetObjectByIdentifier(typeof(T), identifier) as T;
        }
        /// <summary>
        /// Wrapper metoda, ktora prevedie Guid na objekt
        /// </summary>
        public static object GetObjectByIdentifier(this IElrivioDataAccessor accesor, Type type, object identifier)
        {
            // A Guid is looked up through the Guid member, in the cache and then in the store. Any
            // other value is passed on as the primary key.
            if (identifier is Guid guid)
            {
                return accesor.GetObjectByIdentifier(type, guid);
            }
            return accesor.GetObjectByKey(type, identifier);
        }
        /// <summary>
        /// The Guid result is cast with as, so an object of another type comes back as null.
        /// </summary>
        public static T GetObjectByIdentifier<T>(this IElrivioDataAccessor accesor, object identifier) where T : class
        {
            if (identifier is Guid guid)
            {
                return accesor.GetObjectByIdentifier(typeof(T), guid) as T;
            }
            return accesor.GetObjectByKey<T>(identifier);
        }
        /// <summary>
        /// Returns cached matches first, then store matches for the Guids still missing.
        /// Identifiers found nowhere are left out, so the list can be shorter than the input.
        /// </summary>
        public static List<ElrivioBaseObject> GetObjectsByIdentifier(this IElrivioDataAccessor accesor, XPClassInfo classInfo, IEnumerable<Guid> identifiers)
        {
            var objects = new List<ElrivioBaseObject>();
            // The HashSet drops duplicate identifiers, so each distinct Guid is searched once.
            var identifiersToSearch = new HashSet<Guid>(identifiers);
            XPMemberInfo guidMember = classInfo.GetMember("Guid");

            foreach (ElrivioBaseObject @object in accesor.FindObjectsInMemory(classInfo.ClassType).OfType<ElrivioBaseObject>())
            {
                // The class type is known only at run time, so the Guid is read through class
                // metadata. The cast needs a non-null Guid value.
                var guid = (Guid)guidMember.GetValue(@object);

                if (identifiersToSearch.Contains(guid))
                {
                    objects.Add(@object);
                    // After the cache pass, the set holds only what the cache lacked, which keeps
                    // the store query small.
                    identifiersToSearch.Remove(guid);
                }
            }

            if (identifiersToSearch.Count > 0)
            {
                // The limit applies to what remains after the cache pass. With 2000 identifiers of
                // which 600 are cached, 1400 remain and one In query runs; with 1501 remaining,
                // the method throws after the cache pass.
                if (identifiersToSearch.Count <= 1500)
                {
                    var internalAccessor = ToInternalDataAccessor(accesor);
                    var criteria = new InOperator("Guid", identifiersToSearch);
                    foreach (ElrivioBaseObject @object in internalAccessor.ElrivioSession.GetObjects(classInfo, criteria).OfType<ElrivioBaseObject>())
                    {
                        objects.Add(@object);
                    }
                }
                else
                {
                    throw new InvalidOperationException("Maximum parameters count is 1500.");
                }
            }

            return objects;
        }
        public static List<T> GetObjectsByIdentifier<T>(this IElrivioDataAccessor accesor, IEnumerable<Guid> identifiers) where T : ElrivioBaseObject, IGuidIdentifiedObject
        {
            var identifiersToSearch = new HashSet<Guid>(identifiers);
            // Capacity is the distinct identifier count, the most this list can receive.
            var objects = new List<T>(identifiersToSearch.Count);

            foreach (T @object in accesor.FindObjectsInMemory<T>())
            {
                if (identifiersToSearch.Contains(@object.Guid))
                {
                    objects.Add(@object);
                    identifiersToSearch.Remove(@object.Guid);
                }
            }

            if (identifiersToSearch.Count > 0)
            {
                if (identifiersToSearch.Count <= 1500)
                {
                    var internalAccessor = ToInternalDataAccessor(accesor);
                    // Class metadata comes from the underlying session because the In criteria
                    // query needs it.
                    var classInfo = internalAccessor.ElrivioSession.GetClassInfo<T>();
                    var criteria = new InOperator("Guid", identifiersToSearch);
                    foreach (T @object in internalAccessor.ElrivioSession.GetObjects(classInfo, criteria).OfType<T>())
                    {
                        objects.Add(@object);
                    }
                }
                else
                {
                    throw new InvalidOperationException("Maximum parameters count is 1500.");
                }
            }

            return objects;
        }
        public static object GetObjectByIdentifier(this IElrivioDataAccessor accesor, Type type, int identifier)
        {
            return accesor.GetObjectByKey(type, identifier);
        }
        public static object GetObjectByIdentifier(this IElrivioDataAccessor accesor, Type type, long identifier)
        {
            return accesor.GetObjectByKey(type, identifier);
        }
        /// <summary>
        /// Searches the cache, without deleted objects, and only on a miss runs the same Guid
        /// criteria through the underlying session's FindObject.
        /// </summary>
        public static object GetObjectByIdentifier(this IElrivioDataAccessor accesor, Type type, Guid identifier)
        {
            object obj = accesor.FindObjectInMemory(type, new BinaryOperator("Guid", identifier));
            if (obj == null)
            {
                obj = ToInternalDataAccessor(accesor).ElrivioSession.FindObject(type, new BinaryOperator("Guid", identifier));
            }

            return obj;
        }

        /// <summary>
        /// Store queries by Guid need the underlying ElrivioSession, which only accessors that also
        /// implement IElrivioDataAccesorInternal expose. Any other accessor causes an
        /// InvalidOperationException.
        /// </summary>
        private static IElrivioDataAccesorInternal ToInternalDataAccessor(IElrivioDataAccessor dataAccessor)
        {
            if (dataAccessor is IElrivioDataAccesorInternal accessorInternal)
            {
                return accessorInternal;
            }
            else
            {
                throw new InvalidOperationException("Fatal ESENT error. Every Session/ObjectSpace must implement IElrivioDataAccesorInternal!");
            }
        }
    }
}
