// Stands in for DevExpress.Xpo.DB.Helpers (StringListHelper), written from this project's callers.
using System.Collections;
using System.Linq;

namespace DevExpress.Xpo.DB.Helpers
{
    public static class StringListHelper
    {
        /// <summary>The strings joined with the delimiter.</summary>
        public static string DelimitedText(IEnumerable list, string delimiter)
        {
            return list == null ? string.Empty : string.Join(delimiter, list.Cast<object>().Select(o => o?.ToString()));
        }
    }
}
