/*
 * Reads one column of a DataRow as a requested type. After checking the row, the key and that the
 * column exists, a null or DBNull cell becomes null when TypeUtils.IsNullable accepts the target
 * type; otherwise it throws InputDataProcessingException. A value whose column is declared with
 * exactly the target type is returned as is, and any other value goes to DefaultConverter. The
 * generic overload only casts what the Type overload returns.
 */
using System;
using System.Data;
using VELTETOR.Utils.Converters;

namespace VELTETOR.Utils
{
    public static class DataTableExtension
    {
        public static T GetFieldValue<T>(this DataRow dataRow, string key)
        {
            return (T) GetFieldValue(dataRow, typeof(T), key);
        }

        public static object? GetFieldValue(this DataRow dataRow, Type targetType, string key)
        {
            if (dataRow == null)
            {
                throw new ArgumentNullException(nameof(dataRow), "Argument 'dataRow' can not be NULL.");
            }

            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key), "Argument 'key' can not be NULL or whitespace.");
            }

            if (!(dataRow.Table.Columns.Contains(key)))
            {
                throw new ArgumentException($"Processed DataTable does not contains column {key}", key);
            }

            object? obj = dataRow[key];

            if (obj == null || DBNull.Value.Equals(obj))
            {
                if (TypeUtils.IsNullable(targetType))
                {
                    return null;
                }
                else
                {
                    throw new InputDataProcessingException($"Null can not be converted to non-nullable type {targetType.Name}.");
                }
            }

            // Only an exact type match skips conversion, so an Int32 column read as Int64 still
            // goes through the converter.
            if (dataRow.Table.Columns[key]?.DataType == targetType)
            {
                return obj;
            }

            return DefaultConverter.ConvertToTypeFromNotNull(targetType, obj);
        }
    }
}
