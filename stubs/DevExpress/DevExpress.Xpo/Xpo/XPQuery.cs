// Stands in for DevExpress.Xpo.XPQuery<T> and XPQueryExtensions (LINQ over a session's objects, and running such queries
// as tasks), written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Xpo.Helpers;

namespace DevExpress.Xpo
{
    /// <summary>
    /// LINQ over the persistent objects of a class in a session. Queries run as LINQ to objects over the session's
    /// objects, read when the query is enumerated (in transaction mode including the session's unsaved changes).
    /// </summary>
    public class XPQuery<T> : IOrderedQueryable<T>, ISessionProvider
    {
        private readonly IQueryable<T> inner;

        public XPQuery(Session session) : this(session, false)
        {
        }

        public XPQuery(Session session, bool inTransaction)
        {
            Session = session ?? XpoDefault.GetSession();
            InTransaction = inTransaction;
            inner = new SessionObjects(this).AsQueryable();
        }

        public Session Session { get; }

        public bool InTransaction { get; }

        public Type ElementType => typeof(T);

        public Expression Expression => inner.Expression;

        public IQueryProvider Provider => new NullSafeQueryProvider(inner.Provider);

        public IEnumerator<T> GetEnumerator() => inner.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private IEnumerable<T> ReadObjects()
        {
            var classInfo = Session.GetClassInfo(typeof(T));
            return Session.QueryObjects(classInfo, null, null, 0, 0, false, false, InTransaction, null).OfType<T>();
        }

        /// <summary>Enumerates the session's objects anew on every enumeration.</summary>
        private sealed class SessionObjects : IEnumerable<T>
        {
            private readonly XPQuery<T> owner;

            public SessionObjects(XPQuery<T> owner)
            {
                this.owner = owner;
            }

            public IEnumerator<T> GetEnumerator() => owner.ReadObjects().GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }

    /// <summary>Starts LINQ queries on a session; runs them as tasks.</summary>
    public static class XPQueryExtensions
    {
        public static XPQuery<T> Query<T>(this Session session) => new XPQuery<T>(session);

        public static XPQuery<T> QueryInTransaction<T>(this Session session) => new XPQuery<T>(session, true);

        // The queries run in memory, so the tasks complete at once.
        public static Task<T[]> ToArrayAsync<T>(this IQueryable<T> query, CancellationToken cancellationToken = default) =>
            Run(() => query.ToArray(), cancellationToken);

        public static Task<List<T>> ToListAsync<T>(this IQueryable<T> query, CancellationToken cancellationToken = default) =>
            Run(() => query.ToList(), cancellationToken);

        public static Task<T> FirstOrDefaultAsync<T>(this IQueryable<T> query, CancellationToken cancellationToken = default) =>
            Run(() => query.FirstOrDefault(), cancellationToken);

        public static Task<T> FirstOrDefaultAsync<T>(this IQueryable<T> query, Expression<Func<T, bool>> predicate, CancellationToken cancellationToken = default) =>
            Run(() => query.FirstOrDefault(predicate), cancellationToken);

        public static Task<bool> AnyAsync<T>(this IQueryable<T> query, CancellationToken cancellationToken = default) =>
            Run(() => query.Any(), cancellationToken);

        public static Task<int> CountAsync<T>(this IQueryable<T> query, Expression<Func<T, bool>> predicate, CancellationToken cancellationToken = default) =>
            Run(() => query.Count(predicate), cancellationToken);

        public static Task<Dictionary<TKey, T>> ToDictionaryAsync<T, TKey>(this IQueryable<T> query, Func<T, TKey> keySelector, CancellationToken cancellationToken = default) =>
            Run(() => query.ToDictionary(keySelector), cancellationToken);

        /// <summary>The results, read when the task runs.</summary>
        public static Task<IEnumerable<T>> EnumerateAsync<T>(this IQueryable<T> query, CancellationToken cancellationToken = default) =>
            Run(() => (IEnumerable<T>)query.ToList(), cancellationToken);

        private static Task<TResult> Run<TResult>(Func<TResult> query, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return Task.FromCanceled<TResult>(cancellationToken);
            }

            try
            {
                return Task.FromResult(query());
            }
            catch (Exception exception)
            {
                return Task.FromException<TResult>(exception);
            }
        }
    }
}
