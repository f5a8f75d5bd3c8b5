/*
 * Adds a business object to a hash set only when it is neither null nor deleted, reporting whether
 * it was newly added.
 */
using System.Collections.Generic;
using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise {
    public static class HashSetExtensions {
        public static bool AddIfNotNullOrDeleted<T>(this HashSet<T> hashset, T obj) where T: ElrivioBaseObject {
            return !obj.IsNullOrDeleted() && hashset.Add(obj);
        }
    }
}
