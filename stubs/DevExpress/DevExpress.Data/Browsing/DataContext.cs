// Stands in for DevExpress.Data.Browsing (DataContext: which data members a data source offers), written from this
// project's callers. A data member is a dotted path of properties over the type of the rows of the data source;
// through a list-typed property the path goes on over the type of its items.
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using DevExpress.Persistent.Base.ReportsV2;

namespace DevExpress.Data.Browsing
{
    public class DataContextOptions
    {
        public DataContextOptions(bool supportsSummaries, bool supportsListSourceItems)
        {
            SupportsSummaries = supportsSummaries;
            SupportsListSourceItems = supportsListSourceItems;
        }

        public bool SupportsSummaries { get; }

        public bool SupportsListSourceItems { get; }
    }

    public class DataContext
    {
        public DataContext(DataContextOptions options)
        {
            Options = options;
        }

        public DataContextOptions Options { get; }

        /// <summary>Whether the data member is empty or a path of properties over the rows of the data source.</summary>
        public bool IsDataMemberValid(object dataSource, string dataMember)
        {
            if (string.IsNullOrEmpty(dataMember))
            {
                return true;
            }

            var type = RowType(dataSource);
            if (type == null)
            {
                return false;
            }

            foreach (var part in dataMember.Split('.'))
            {
                var property = TypeDescriptor.GetProperties(type).Find(part, false)?.PropertyType
                    ?? type.GetProperty(part, BindingFlags.Public | BindingFlags.Instance)?.PropertyType;
                if (property == null)
                {
                    return false;
                }

                type = ItemType(property) ?? property;
            }

            return true;
        }

        private static Type RowType(object dataSource)
        {
            switch (dataSource)
            {
                case null:
                    return null;
                case DataSourceBase source:
                    return source.DataType;
                case IListSource listSource:
                    return RowType(listSource.GetList());
                case ITypedList typedList:
                    return typedList.GetItemProperties(null).Count > 0 ? typeof(object) : null;
                case IEnumerable enumerable when !(dataSource is string):
                    return ItemType(dataSource.GetType()) ?? enumerable.Cast<object>().FirstOrDefault()?.GetType();
                default:
                    return dataSource.GetType();
            }
        }

        /// <summary>The item type of a generic list type; null for other types.</summary>
        private static Type ItemType(Type type)
        {
            if (type == typeof(string))
            {
                return null;
            }

            return type.GetInterfaces().Concat(new[] { type })
                .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(System.Collections.Generic.IEnumerable<>))
                .Select(i => i.GetGenericArguments()[0])
                .FirstOrDefault();
        }
    }
}
