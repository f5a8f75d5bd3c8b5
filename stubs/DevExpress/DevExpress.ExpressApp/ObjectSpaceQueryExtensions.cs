// Stands in for DevExpress.ExpressApp's IObjectSpace.GetObjectsQuery (the objects of a type as a LINQ query), written
// from this project's callers.
using System.Linq;

namespace DevExpress.ExpressApp
{
    public static class ObjectSpaceQueryExtensions
    {
        /// <summary>The objects of the type in the object space, queried with LINQ to objects.</summary>
        public static IQueryable<T> GetObjectsQuery<T>(this IObjectSpace objectSpace, bool inTransaction = false) =>
            objectSpace.GetObjects<T>().AsQueryable();
    }
}
