using System;
using System.Collections.Generic;
using System.Linq;

namespace VELTETOR.Utils
{
    public static class CollectionUtils
    {
        #region list

        /// <summary>
        /// String list merge.
        /// </summary>
        /// <param name="list"></param>
        /// <param name="trimmedItems">True : Items will be trimmed before adding to String.</param>
        /// <returns></returns>
        public static string Merge(this List<string> list, bool trimmedItems)
        {
            return Merge(list, trimmedItems, DEFAULT_MERGE_SEPARATOR);
        }

        public static string Merge(this List<string> list, bool trimmedItems, string separator)
        {
            return list.ToArray().Merge(trimmedItems, separator);
        }

        public static string Merge(this List<string> list)
        {
            return list.ToArray().Merge();
        }

        /// <summary>
        /// Each number is turned into text with ToString, then the string overload merges them with
        /// the default separator.
        /// </summary>
        public static string Merge(this List<int> listParam)
        {
            List<string> list = new List<string>();

            foreach (int e in listParam)
            {
                list.Add(e.ToString());
            }

            return list.Merge();

        }

        /// <summary>
        /// This is also the default split separator for ConfigurationExtension.GetStringArray.
        /// Changing it changes how configured lists are read too.
        /// </summary>
        public const string DEFAULT_MERGE_SEPARATOR = ",";

        #endregion

        #region dictionary

        /// <summary>
        /// Gets first key by given <paramref name="val"/> of given <paramref name="dict">dictionary</paramref>.
        /// Returns the default key if required value is not in the dictionary.
        /// </summary>
        /// <typeparam name="TKey">Type of the key</typeparam>
        /// <typeparam name="TVal">Type of the value</typeparam>
        /// <param name="dict"><see cref="IDictionary{TKey,TValue}"/> object that is used to get value from</param>
        /// <param name="val">Value to get key</param>
        public static TKey GetFirstKeyByValue<TKey, TVal>(this IDictionary<TKey, TVal> dict, TVal val)
        {
            // Null is matched separately so that Equals is never called on a null value.
            if (val == null)
            {
                foreach (KeyValuePair<TKey, TVal> pair in dict)
                {
                    if (pair.Value == null)
                    {
                        return pair.Key;
                    }
                }

                return default(TKey);
            }

            // "First" follows the dictionary's enumeration order, which for Dictionary is not
            // guaranteed to be insertion order. A miss returns default(TKey), which cannot be told
            // apart from a real key equal to it, e.g. 0 for int keys.
            foreach (KeyValuePair<TKey, TVal> pair in dict)
            {
                if (pair.Value != null && pair.Value.Equals(val))
                {
                    return pair.Key;
                }
            }

            return default(TKey);
        }

        #endregion

        public static IEnumerable<string> FirstCharUpperCased(this IEnumerable<string> list, bool removeEmptyOrWhitespaceItems = false)
        {
            foreach (var item in list)
            {
                // Evaluated lazily. Null items are accepted only when removeEmptyOrWhitespaceItems
                // is true, and only leading whitespace is trimmed.
                if (!removeEmptyOrWhitespaceItems || !string.IsNullOrWhiteSpace(item))
                {
                    yield return item.TrimStart().ToFirstCharUpperCased();
                }
            }
        }
    }
}
