namespace VELTETOR.Utils
{
    public static class ArrayUtils
    {
        /// <summary>
        /// Merges the values together with a comma, similar to the javascript: [123, 456, 789].merge();
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        public static string Merge(this string[] array)
        {
            // By default items are trimmed and joined with a comma.
            return Merge(array, true);
        }

        /// <summary>
        /// Merges the values together with a comma, similar to the javascript: [123, 456, 789].merge();
        /// </summary>
        /// <param name="array"></param>
        /// <param name="trimmedItems">Whether the items should be trimmed before merged</param>
        /// <returns></returns>
        public static string Merge(this string[] array, bool trimmedItems)
        {
            return Merge(array, trimmedItems, ",");
        }

        /// <summary>
        /// Merges the values together with the given separator
        /// </summary>
        /// <param name="array"></param>
        /// <param name="trimmedItems">Whether the items should be trimmed before merged</param>
        /// <param name="separator">String to use as a separator when merging the items</param>
        /// <returns></returns>
        public static string Merge(this string[] array, bool trimmedItems, string separator)
        {
            // A null array gives an empty string rather than throwing.
            if (array == null)
                return string.Empty;

            if (trimmedItems)
            {
                // Trimming also drops null, empty and whitespace-only items: [" a ", "", null, "
                // b"] gives "a,b".
                var trimmedArray = array.Select(item => item?.Trim()).Where(item => !string.IsNullOrEmpty(item)).ToArray();
                return string.Join(separator, trimmedArray);
            }
            else
            {
                // Items are joined as given, and null and empty items still produce separators:
                // the same array gives " a ,,, b".
                return string.Join(separator, array);
            }
        }
    }
}
