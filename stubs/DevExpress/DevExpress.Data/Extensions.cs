// Stands in for DevExpress.Data.Extensions (list helpers), written from this project's callers (027
// XafActionViewController finds an action's index in its collection).
using System;
using System.Collections.Generic;

namespace DevExpress.Data.Extensions
{
    public static class ListExtensions
    {
        /// <summary>The index of the first item that matches; -1 when none does.</summary>
        public static int FindIndex<T>(this IList<T> list, Predicate<T> match)
        {
            for (var i = 0; i < list.Count; i++)
            {
                if (match(list[i])) return i;
            }

            return -1;
        }
    }
}
