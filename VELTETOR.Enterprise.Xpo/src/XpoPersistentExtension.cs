/*
 * Gives a sortable object an OrderIndex one step past the collection's largest index, unless it
 * already has a positive one.
 */
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Utils;
using System.Linq;
using VELTETOR.Enterprise.BusinessModelling.ObjectLocking;

namespace VELTETOR.Enterprise;

public static class XpoPersistentExtension
{
    public static void TryAssignOrderIndex<T>(this XPCollection<T> collection, T obj, int step = 10)
        where T : ISortable
    {
        if (obj.OrderIndex > 0)
        {
            return;
        }

        var maxIndex = 0;
        if (collection.Count > 0)
        {
            maxIndex = collection.Max(x => x.OrderIndex);
        }

        // Example: with indices 10, 20 and 40 and a step of 10, the result is 50; an empty
        // collection gives the step itself, 10.
        obj.OrderIndex = maxIndex + step;
    }
}
