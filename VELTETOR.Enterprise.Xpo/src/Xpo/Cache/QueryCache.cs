/*
 * Records query strings in a hash set, so a caller can tell whether a query was already seen; only
 * code in the same assembly can create one.
 */
using System;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.Xpo.Cache
{
    public class QueryCache
    {
        HashSet<string> InternalCache { get; }

        internal QueryCache()
        {
            InternalCache = new HashSet<string>();
        }

        /// <summary>
        /// Returns false when the exact string, compared case-sensitively, was already added.
        /// </summary>
        public bool AddQuery(string query)
        {
            return InternalCache.Add(query);
        }

        public bool HasQuery(string query)
        {
            return InternalCache.Contains(query);
        }
    }
}
