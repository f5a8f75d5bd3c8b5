using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ComponentModel;
using System.Reflection;
using VELTETOR.Utils;

namespace VELTETOR.Utils
{
    /// <summary>
    /// This class provides some extension methods related with <see cref="IDictionary{TKey, TVal}"/> and <see cref="Enumerable"/>.
    /// </summary>
    public static class CollectionExtension
    {
        /// <summary>
        /// A shortcut of <see cref="IDictionary{TKey,TValue}.TryGetValue"/> method that returns
        /// directly a value in the dictionary (if found), or the default value if not found.
        /// </summary>
        /// <typeparam name="TKey">Type of the key</typeparam>
        /// <typeparam name="TValue">Type of the value</typeparam>
        /// <param name="dict"><see cref="IDictionary{TKey,TValue}"/> object that is used to get value from</param>
        /// <param name="key">Key to get the value</param>
        /// <param name="defaultValue">Value to be returned if given <paramref name="key"/> is not found in the <paramref name="dict">dictionary</paramref></param>
        public static TValue GetValue<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TValue defaultValue = default(TValue))
        {
            TValue value = default(TValue);

            // Returns defaultValue only when the key is absent. A stored value equal to default is
            // still returned as stored.
            if (!dict.TryGetValue(key, out value))
            {
                return defaultValue;
            }

            return value;
        }

        /// <summary>
        /// Gets the index of the first occurrence of the specified value of this <paramref name="enumerable"/>.
        /// </summary>
        /// <param name="enumerable">The <see cref="IEnumerable{T}"/> object</param>
        /// <param name="element">The object in the enumerable to get it's index</param>
        /// <param name="comparer">The <see cref="IEqualityComparer{T}"/> object to use when comparing elements.</param>
        /// <returns>Index of the first element in the given <paramref name="enumerable"/> or -1 if the <paramref name="element"/> is not in the enumerable</returns>
        public static int IndexOf<T>(this IEnumerable<T> enumerable, T element, IEqualityComparer<T> comparer = null)
        {
            // Enumerates only up to the first match. For an unordered source the index reflects
            // the current enumeration order.
            int index = 0;
            comparer = comparer ?? EqualityComparer<T>.Default;

            foreach (var item in enumerable)
            {
                if (comparer.Equals(item, element))
                {
                    return index;
                }

                index++;
            }

            return -1;
        }

        /// <summary>
        /// Adds range of given <paramref name="items"/> to <paramref name="source"/>.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="items"></param>
        public static void AddRange<T>(this ICollection<T> source, IEnumerable<T> items)
        {
            // Items are added one by one, so if Add throws partway the items already added remain.
            foreach (T item in items)
            {
                source.Add(item);
            }
        }

        /// <summary>
        /// Adds a new item to a dictionary that's TValue are collections.
        /// </summary>
        /// <typeparam name="TKey">Key typeof dictionary</typeparam>
        /// <typeparam name="TCollection">Collection typeof dictionary</typeparam>
        /// <typeparam name="TCollectionValue">Collection item typeof</typeparam>
        /// <param name="dictionary">Dictionary</param>
        /// <param name="key">The key of the dictionary that this item will be added to its collection</param>
        /// <param name="newValue">Value of item to be added to the collection</param>
        public static void AddToValueCollection<TKey, TCollection, TCollectionValue>(this IDictionary<TKey, TCollection> dictionary, 
            TKey key, TCollectionValue newValue)
            where TCollection : ICollection<TCollectionValue>, new()
        {
            // The collection is created lazily. Adding "a" then "b" under key 1 first creates a
            // one-item collection, then gives [a, b].
            if (!dictionary.TryGetValue(key, out var collection))
            {
                collection = new TCollection();
                dictionary[key] = collection;
            }
            collection.Add(newValue);
        }

        /// <summary>
        /// Converts a typed generic enumerable instance to <see cref="DataTable"/> instance.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
        public static DataTable ConvertToDataTable<T>(this IEnumerable<T> enumerable)
        {
            // Columns come from the same TypeDescriptor properties used for the rows below, so
            // every prop.Name has a matching column. A property of a Nullable<T> type makes
            // DataColumn creation throw, so T must not have any.
            DataTable table = CreateTable<T>();
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(typeof(T));

            // Items are read in enumeration order. Each row holds the property values as they are
            // at this point.
            foreach (T item in enumerable)
            {
                DataRow row = table.NewRow();

                foreach (PropertyDescriptor prop in properties)
                {
                    row[prop.Name] = prop.GetValue(item);
                }

                table.Rows.Add(row);
            }
            return table;
        }

        /// <summary>
        /// Converts a <see cref="DataTable"/> instance to typed typed generic <see cref="IEnumerable{T}"/> instance.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="table"></param>
        /// <param name="constructorArgs">Args given to the constructor of <typeparamref name="T"/> when creating instances.</param>
        [System.Diagnostics.CodeAnalysis.RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
        public static IEnumerable<T> ConvertToEnumerable<T>(this DataTable table, params object[] constructorArgs)
        {
            // A null table gives an empty result. Rows are copied up front, but items are built
            // lazily, so each enumeration creates new instances.
            if (table == null)
            {
                return Array.Empty<T>();
            }

            var rows = new List<DataRow>();

            foreach (DataRow row in table.Rows)
            {
                rows.Add(row);
            }

            return ConvertToEnumerable<T>(rows, constructorArgs);
        }

        /// <summary>
        /// Converts a <see cref="DataTable"/> instance to typed typed generic <see cref="IEnumerable{T}"/> instance.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="table"></param>
        /// <param name="onCreateItem"></param>
        /// <param name="constructorArgs">Args given to the constructor of <typeparamref name="T"/> when creating instances.</param>
        [System.Diagnostics.CodeAnalysis.RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
        public static IEnumerable<T> ConvertToEnumerable<T>(this DataTable table, Action<object> onCreateItem, 
                                                            params object[] constructorArgs)
        {
            // onCreateItem must not be null. It runs for each created item during enumeration,
            // again on every enumeration.
            if (table == null)
            {
                return Array.Empty<T>();
            }

            var rows = new List<DataRow>();

            foreach (DataRow row in table.Rows)
            {
                rows.Add(row);
            }

            return ConvertToEnumerable<T>(rows, onCreateItem, constructorArgs);
        }

        [System.Diagnostics.CodeAnalysis.RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
        private static IEnumerable<T> ConvertToEnumerable<T>(IEnumerable<DataRow> rows, params object[] constructorArgs)
        {
            // Because of yield, nothing here runs, constructor calls included, until the result is
            // enumerated.
            if (rows != null)
            {
                foreach (var row in rows)
                {
                    var item = CreateItem<T>(row, constructorArgs);

                    if (item != null)
                    {
                        yield return item;
                    }
                }
            }
        }

        [System.Diagnostics.CodeAnalysis.RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
        private static IEnumerable<T> ConvertToEnumerable<T>(IEnumerable<DataRow> rows, Action<object> onCreateItem, 
                                                             params object[] constructorArgs)
        {
            if (rows != null)
            {
                foreach (var row in rows)
                {
                    var item = CreateItem<T>(row, constructorArgs);

                    if (item != null)
                    {
                        onCreateItem.Invoke(item);
                        yield return item;
                    }
                }
            }
        }

        /// <summary>
        /// Creates an instance of <typeparamref name="T"/> from a given dataRow.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="row">The DataRow object to create the item from.</param>
        [System.Diagnostics.CodeAnalysis.RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
        private static T CreateItem<T>(DataRow row, params object[] constructorArgs)
        {
            var obj = default(T);

            if (row != null)
            {
                // Activator picks a public constructor matching constructorArgs. With no args, T
                // needs a public parameterless constructor.
                obj = (T)Activator.CreateInstance(typeof(T), constructorArgs);

                if (obj != null)
                {
                    // Columns are matched to public properties by exact, case-sensitive name.
                    // Columns without a property are ignored, and so are properties without a
                    // column.
                    foreach (DataColumn column in row.Table.Columns)
                    {
                        PropertyInfo prop = obj.GetType().GetProperty(column.ColumnName);

                        if (prop != null)
                        {
                            try
                            {
                                object? value = row[column.ColumnName];
                                // DBNull becomes null, and for a value-type property reflection
                                // then stores its default, e.g. 0 for int. No type conversion is
                                // done: the column value must be assignable to the property type,
                                // and the property must have a setter, or SetValue throws.
                                value = value == DBNull.Value ? null : value;
                                prop.SetValue(obj, value, null);
                            }
                            catch (Exception)
                            {
                                    throw;
                            }
                        }
                    }
                }
            }

            return obj;
        }

        /// <summary>
        /// Create an empty DataTable based on the type, with column names and <see cref="Type"/>'s.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        [System.Diagnostics.CodeAnalysis.RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
        private static DataTable CreateTable<T>()
        {
            Type entityType = typeof(T);
            // The table is named after the type. Columns follow TypeDescriptor's property order,
            // each with the property's declared type.
            var dtable = new DataTable(entityType.Name);
            PropertyDescriptorCollection properties =
                TypeDescriptor.GetProperties(entityType);

            foreach (PropertyDescriptor prop in properties)
            {
                dtable.Columns.Add(
                    prop.Name,
                    prop.PropertyType);
            }

            return dtable;
        }

        /// <summary>
        /// True when <paramref name="collection"/> is null or has no item.
        /// </summary>
        public static bool IsNullOrEmpty<T>([System.Diagnostics.CodeAnalysis.NotNullWhen(false)] this IEnumerable<T>? collection)
        {
            return collection == null || !collection.Any();
        }
    }
}
