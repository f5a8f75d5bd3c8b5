/*
 * Keeps the old cache and transaction lookup names on Session, XPObjectSpace and
 * IElrivioDataAccessor. Every member is marked Obsolete with the error flag set, so any call to
 * one stops compilation. Each message names the replacement, reached through
 * ToElrivioDataAccessor, ToElrivioSession or ToElrivioObjectSpace, and advises using the
 * DevExpress session as little as possible.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Base.Extenders;
using VELTETOR.Utils.Metadata;
using System.Collections;
using System.Linq.Expressions;

namespace VELTETOR.Enterprise
{
    /// <summary>
    /// These methods share the VELTETOR.Enterprise namespace with the live accessor extensions, so
    /// the replacements are in scope wherever these old names were used.
    /// </summary>
    public static class ObsoleteExtensions
    {
        /// <summary>
        /// The replacement is session.ToElrivioDataAccessor().FindObjectInMemory with the same
        /// predicate and includeDeletedObjects arguments, which returns null when the accessor has
        /// no object cache.
        /// </summary>
        [Obsolete("Pouzijte metodu session.ToElrivioDataAccessor().FindObjectInMemory(). Idealne co nejmene pouzivat DX session.", true)]
        public static T FindObjectInMemory<T>(this Session session, Func<T, bool> predicate, bool includeDeletedObjects = false) where T : ElrivioBaseObject
        {
            // Every body only throws. Because the Obsolete error stops compilation at call sites,
            // these throws can be reached only through reflection or late binding.
            throw new NotImplementedException("Obsolete metoda");
        }

        /// <summary>
        /// The replacement FindObjectInMemory takes the same type, criteria and flag parameters on
        /// the same accessor, so renaming the call is enough.
        /// </summary>
        [Obsolete("Pouzijte metodu FindObjectInMemory(). Idealne co nejmene pouzivat DX session.", true)]
        public static object FindCachedObject(this IElrivioDataAccessor session, Type type, CriteriaOperator criteria, bool includeDeletedObjects = false)
        {
            throw new NotImplementedException("Obsolete metoda");
        }

        [Obsolete("Pouzijte metodu session.ToElrivioDataAccessor().FindObjectInMemory(). Idealne co nejmene pouzivat DX session.", true)]
        public static object FindCachedObject(this Session session, Type type, CriteriaOperator criteria, bool includeDeletedObjects = false)
        {
            throw new NotImplementedException("Obsolete metoda");
        }

        [Obsolete("Pouzijte metodu FindObjectInMemory(). Idealne co nejmene pouzivat DX session.", true)]
        public static T FindCachedObject<T>(this IElrivioDataAccessor session, Func<T, bool> predicate, bool includeDeletedObjects = false) where T : ElrivioBaseObject
        {
            throw new NotImplementedException("Obsolete metoda");
        }

        /// <summary>
        /// FindObjectsInMemory takes the same parameters and returns an empty sequence, not null,
        /// when the accessor has no object cache.
        /// </summary>
        [Obsolete("Pouzijte metodu FindObjectsInMemory(). Idealne co nejmene pouzivat DX session.", true)]
        public static IEnumerable<ElrivioBaseObject> GetCachedObjects(this IElrivioDataAccessor dataAccessor, Type type, bool includeDeletedObjects = false)
        {
            throw new NotImplementedException("Obsolete metoda");
        }

        [Obsolete("Pouzijte metodu FindObjectsInMemory(). Idealne co nejmene pouzivat DX session.", true)]
        public static IEnumerable<T> GetCachedObjects<T>(this IElrivioDataAccessor elrivioSession, bool includeDeletedObjects = false) where T : ElrivioBaseObject
        {
            throw new NotImplementedException("Obsolete metoda");
        }

        /// <summary>
        /// The predicate here is a Func, not an expression, which matches the FindObjectsInMemory
        /// overload that filters the cache in memory.
        /// </summary>
        [Obsolete("Pouzijte metodu FindObjectsInMemory(). Idealne co nejmene pouzivat DX session.", true)]
        public static IEnumerable<T> GetCachedObjects<T>(this IElrivioDataAccessor elrivioSession, Func<T, bool> predicate, bool includeDeletedObjects = false) where T : ElrivioBaseObject
        {
            throw new NotImplementedException("Obsolete metoda");
        }

        /// <summary>
        /// The Session and XPObjectSpace forms send callers through ToElrivioDataAccessor, so the
        /// lookup runs on the accessor instead of the session.
        /// </summary>
        [Obsolete("Pouzijte metodu session.ToElrivioDataAccessor().FindObjectsInMemory(). Idealne co nejmene pouzivat DX session.", true)]
        public static IEnumerable<T> GetCachedObjects<T>(this Session session, bool includeDeletedObjects = false) where T : ElrivioBaseObject
        {
            throw new NotImplementedException("Obsolete metoda");
        }

        /// <summary>
        /// Converting the session first adds one call before the lookup. The predicate and
        /// includeDeletedObjects carry over unchanged.
        /// </summary>
        [Obsolete("Pouzijte metodu session.ToElrivioDataAccessor().FindObjectsInMemory(). Idealne co nejmene pouzivat DX session.", true)]
        public static IEnumerable<T> GetCachedObjects<T>(this Session session, Func<T, bool> predicate, bool includeDeletedObjects = false) where T : ElrivioBaseObject
        {
            throw new NotImplementedException("Obsolete metoda");
        }

        /// <summary>
        /// This overload returns IEnumerable of object, while the replacement returns IEnumerable
        /// of ElrivioBaseObject, so variable types at call sites may change.
        /// </summary>
        [Obsolete("Pouzijte metodu session.ToElrivioDataAccessor().FindObjectsInMemory(). Idealne co nejmene pouzivat DX session.", true)]
        public static IEnumerable<object> GetCachedObjects(this Session session, Type type, bool includeDeletedObjects = false)
        {
            throw new NotImplementedException("Obsolete metoda");
        }

        /// <summary>
        /// XPObjectSpace is an IObjectSpace, so ToElrivioDataAccessor applies to it directly.
        /// </summary>
        [Obsolete("Pouzijte metodu objectSpace.ToElrivioDataAccessor().FindObjectsInMemory(). Idealne co nejmene pouzivat DX session.", true)]
        public static IEnumerable<T> GetCachedObjects<T>(this XPObjectSpace objectSpace, bool includeDeletedObjects = false) where T : ElrivioBaseObject
        {
            throw new NotImplementedException("Obsolete metoda");
        }

        [Obsolete("Pouzijte metodu objectSpace.ToElrivioDataAccessor().FindObjectsInMemory(). Idealne co nejmene pouzivat DX session.", true)]
        public static IEnumerable<T> GetCachedObjects<T>(this XPObjectSpace objectSpace, Func<T, bool> predicate, bool includeDeletedObjects = false) where T : ElrivioBaseObject
        {
            throw new NotImplementedException("Obsolete metoda");
        }

        [Obsolete("Pouzijte metodu objectSpace.ToElrivioDataAccessor().FindObjectsInMemory(). Idealne co nejmene pouzivat DX session.", true)]
        public static IEnumerable<object> GetCachedObjects(this XPObjectSpace objectSpace, Type type, bool includeDeletedObjects = false)
        {
            throw new NotImplementedException("Obsolete metoda");
        }

        #region FindObjectInTransaction and FindObjectsInTransaction

        /// <summary>
        /// The replacement caches the fact that the store was queried, keyed by type, predicate
        /// text and queryContext. Calls that repeat the same key only filter the cache.
        /// </summary>
        [Obsolete("Pouzijte metodu objectSpace.ToElrivioObjectSpace().FindObjectInTransaction(). Idealne co nejmene pouzivat DX object space.", true)]
        public static T FindObjectInTransaction<T>(this XPObjectSpace objectSpace, Expression<Func<T, bool>> predicate, params object[] queryContext) where T : ElrivioBaseObject
        {
            throw new NotImplementedException("Obsolete metoda");
        }

        /// <summary>
        /// Every Session is accepted by the ToElrivioDataAccessor overload that calls
        /// ToElrivioSession, which yields the accessor the transaction lookups extend.
        /// </summary>
        [Obsolete("Pouzijte metodu session.ToElrivioSession().FindObjectsInTransaction(). Idealne co nejmene pouzivat DX session.", true)]
        public static T FindObjectInTransaction<T>(this Session session, Expression<Func<T, bool>> predicate, params object[] queryContext) where T : ElrivioBaseObject
        {
            throw new NotImplementedException("Obsolete metoda");
        }

        /// <summary>
        /// The replacement returns an array, which still satisfies callers that consumed this
        /// IEnumerable result.
        /// </summary>
        [Obsolete("Pouzijte metodu objectSpace.ToElrivioObjectSpace().FindObjectsInTransaction(). Idealne co nejmene pouzivat DX object space.", true)]
        public static IEnumerable<T> FindObjectsInTransaction<T>(this XPObjectSpace objectSpace, Expression<Func<T, bool>> predicate, params object[] queryContext) where T : ElrivioBaseObject
        {
            throw new NotImplementedException("Obsolete metoda");
        }

        /// <summary>
        /// queryContext passes straight through to the replacement, where each value becomes part
        /// of the cache key.
        /// </summary>
        [Obsolete("Pouzijte metodu session.ToElrivioObjectSpace().FindObjectsInTransaction(). Idealne co nejmene pouzivat DX session.", true)]
        public static T[] FindObjectsInTransaction<T>(this Session session, Expression<Func<T, bool>> predicate, params object[] queryContext) where T : ElrivioBaseObject
        {
            throw new NotImplementedException("Obsolete metoda");
        }
        #endregion
    }
}
