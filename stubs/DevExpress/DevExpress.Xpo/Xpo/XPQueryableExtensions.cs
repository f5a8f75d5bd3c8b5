// Stands in for DevExpress.Xpo (the XPQuery extensions WithDeleted, CountAsync and ToDictionaryAsync with an element
// selector), written from this project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DevExpress.Xpo
{
    /// <summary>Further LINQ extensions of <see cref="XPQuery{T}"/>.</summary>
    public static class XPQueryableExtensions
    {
        /// <summary>The query over the objects of the class including the deleted ones (those with a GCRecord).</summary>
        public static IQueryable<T> WithDeleted<T>(this IQueryable<T> query)
        {
            if (!(query is XPQuery<T> xpQuery))
            {
                throw new NotSupportedException("WithDeleted applies to an XPQuery<T> itself.");
            }

            return ReadWithDeleted(xpQuery).AsQueryable();
        }

        // An iterator, so that every enumeration reads the session anew.
        private static IEnumerable<T> ReadWithDeleted<T>(XPQuery<T> query)
        {
            var classInfo = query.Session.GetClassInfo(typeof(T));
            foreach (var obj in query.Session.QueryObjects(classInfo, null, null, 0, 0, true, false, query.InTransaction, null).OfType<T>())
            {
                yield return obj;
            }
        }

        public static Task<int> CountAsync<T>(this IQueryable<T> query, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return Task.FromResult(query.Count());
        }

        public static Task<Dictionary<TKey, TElement>> ToDictionaryAsync<T, TKey, TElement>(this IQueryable<T> query, Func<T, TKey> keySelector, Func<T, TElement> elementSelector, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return Task.FromResult(query.ToDictionary(keySelector, elementSelector));
        }
    }
}
