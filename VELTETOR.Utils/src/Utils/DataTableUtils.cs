/*
 * Turns DataTables into other forms and arbitrary values into DataTables. DataTableToString
 * renders a table as tab-separated text under a header, and Serialize and Deserialize round-trip a
 * table through DataSet XML held in a UTF-8 string. ConvertToDataTable dispatches on the runtime
 * type of its input: a DataTable is returned as is, and the listed one- and two-level array types
 * go to the array converters. Other collections and single objects get their columns from
 * CreateTable, one typed column per property, or else a single Value column for scalars. Null
 * input yields an empty table.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Diagnostics.CodeAnalysis;

namespace VELTETOR.Utils
{
    public class DataTableUtils
    {
        #region [== Copy to clipboard as text ==]

        /// <summary>
        /// Writes the column names, each followed by a tab, then a dashed rule, then one line per
        /// row. Cells are tab-separated, and items of a cell holding an IList are joined by ';'.
        /// For columns A and B and a row (1, list of x and y), the text is the line
        /// 'A&lt;tab&gt;B&lt;tab&gt;', then the rule, then '1&lt;tab&gt;x;y', with no newline at
        /// the end.
        /// </summary>
        public static string DataTableToString(DataTable pDT)
        {
            StringBuilder lobjSB = new StringBuilder();
            String lstrStart = null;
            String lstrSep = null;

            //Neagme den Header kopieren
            foreach (DataColumn lobjDC in pDT.Columns)
            {
                lobjSB.Append(lobjDC.ColumnName).Append('\t');
            }
            lobjSB.AppendLine();
            lobjSB.Append("---------------------------------------");

            foreach (DataRow lobjDR in pDT.Rows)
            {
                // Reset at the start of each row so the first cell of every line gets no leading
                // tab.
                lstrStart = null;
                lstrSep = null;

                lobjSB.AppendLine();
                foreach (DataColumn lobjDC in pDT.Columns)
                {
                    // Without this branch an array cell would print its type name instead of its
                    // items.
                    IList lobjList = (lobjDR[lobjDC] as IList);
                    if (lobjList != null)
                    {
                        lobjSB.Append(lstrStart);
                        foreach (Object lobjItem in lobjList)
                        {
                            lobjSB.Append(lstrSep).Append(lobjItem);
                            if (lstrSep == null) lstrSep = ";";
                        }
                    }
                    else
                    {
                        lobjSB.Append(lstrStart).Append(lobjDR[lobjDC]);
                    }
                    // Set after the first cell, so every later cell in the row is prefixed by a
                    // tab.
                    if (lstrStart == null) lstrStart = "\t";
                }

            }

            return lobjSB.ToString();
        }

        #endregion

        #region [== Serialize der DataTable ==]

        /// <summary>
        /// UTF-8 helpers that move between the serialized string and the bytes that the DataSet XML
        /// methods read and write.
        /// </summary>
        private static Byte[] StrToByteArray(String str)
        {
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            return encoding.GetBytes(str);
        }

        private static String ByteArrayToStr(Byte[] barr)
        {
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            return encoding.GetString(barr, 0, barr.Length);
        }


        [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
        [RequiresDynamicCode("This member requires dynamic code generation, which is not supported by AOT compilation.")]
        public static String Serialize(DataTable pDT)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // A DataTable can belong to only one DataSet at a time, so pDT must not already be
                // in one. It is removed again after writing, so the caller's table is left
                // detached.
                DataSet dt = new DataSet
                {
                    Tables = { pDT }
                };
                // WriteXml with no mode writes the rows without a schema, so Deserialize gets
                // columns inferred from the XML rather than the original column types.
                dt.WriteXml(stream);
                dt.Tables.Remove(pDT);

                return ByteArrayToStr(stream.ToArray());
            }
        }

        [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
        [RequiresDynamicCode("This member requires dynamic code generation, which is not supported by AOT compilation.")]
        public static DataTable Deserialize(String serializeDataTable)
        {
            // The string is encoded back to UTF-8 bytes so that ReadXml can take it as a stream.
            using (MemoryStream stream = new MemoryStream(StrToByteArray(serializeDataTable)))
            {
                DataSet ds = new DataSet();
                ds.ReadXml(stream);

                // Only the first table inferred from the XML is returned.
                return ds.Tables[0];
            }
        }

        #endregion

        /// <summary>
        /// Converts object into DataTable.
        /// </summary>
        [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
        public static DataTable ConvertToDataTable(Object value)
        {
            DataTable dataTable = null;

            DataTable dt = value as DataTable;
            if (dt != null)
            {
                dataTable = dt;
            }
            else if (value is ICollection)
            {
                // Only exact array types listed here take this path. Elements are copied into an
                // Object[], so arrays of value types are boxed.
                if (value.GetType() == typeof(Array[])
                    || value.GetType() == typeof(Boolean[])
                    || value.GetType() == typeof(Object[])
                    || value.GetType() == typeof(SByte[])
                    || value.GetType() == typeof(Byte[])
                    || value.GetType() == typeof(Int16[])
                    || value.GetType() == typeof(UInt16[])
                    || value.GetType() == typeof(Int32[])
                    || value.GetType() == typeof(UInt32[])
                    || value.GetType() == typeof(Int64[])
                    || value.GetType() == typeof(UInt64[])
                    || value.GetType() == typeof(Double[])
                    || value.GetType() == typeof(Single[])
                    || value.GetType() == typeof(Decimal[])
                    || value.GetType() == typeof(Char[])
                    || value.GetType() == typeof(String[]))
                {
                    // Example: an Int32[] holding 5, 6 and 7 becomes one row with the columns
                    // Value0, Value1 and Value2.
                    dataTable = ConvertOneDimensionalArrayToDataTable(((Array)value).Cast<Object>().ToArray());
                }
                else if (value is Array[][]
                    || value.GetType() == typeof(Boolean[][])
                    || value.GetType() == typeof(Object[][])
                    || value.GetType() == typeof(SByte[][])
                    || value.GetType() == typeof(Byte[][])
                    || value.GetType() == typeof(Int16[][])
                    || value.GetType() == typeof(UInt16[][])
                    || value.GetType() == typeof(Int32[][])
                    || value.GetType() == typeof(UInt32[][])
                    || value.GetType() == typeof(Int64[][])
                    || value.GetType() == typeof(UInt64[][])
                    || value.GetType() == typeof(Double[][])
                    || value.GetType() == typeof(Single[][])
                    || value.GetType() == typeof(Decimal[][])
                    || value.GetType() == typeof(Char[][])
                    || value.GetType() == typeof(String[][]))
                {
                    // Each inner array is copied into an Object[] likewise: an Int32[][] is no Object[][].
                    dataTable = ConvertTwoDimensionalArrayToDataTable(((Array)value).Cast<Array>().Select(x => x?.Cast<Object>().ToArray()).ToArray());
                }
                else
                {
                    // Any other collection, such as a List<T> or an array of an unlisted element
                    // type, becomes one row per item.
                    dataTable = ConvertICollectionToDataTable((ICollection)value);
                }
            }
            else if (value != null)
            {
                // A single non-collection value becomes a one-row table.
                dataTable = ConvertObjectToDataTable(value);
            }

            if (dataTable == null)
            {
                // Reached only for null input, because every converter returns a table. The result
                // has no columns and is named 'DataTable'.
                dataTable = new DataTable("DataTable");
            }

            return dataTable;
        }

        [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
        private static System.Data.DataTable ConvertObjectToDataTable(object value)
        {
            System.Type type = value.GetType();
            // CreateTable has already added one typed column per property, so the property branch
            // below fills existing columns by name.
            System.Data.DataTable table = CreateTable(type);

            System.ComponentModel.PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(type);

            // The listed primitives, string and object, and any type for which TypeDescriptor
            // reports no properties, are stored whole in a single Object-typed Value column.
            bool isScalarType = (properties.Count <= 0
                || (type == typeof(object) || type == typeof(SByte) || type == typeof(Byte) || type == typeof(Int16) || type == typeof(UInt16)
                    || type == typeof(Int32) || type == typeof(UInt32) || type == typeof(Int64) || type == typeof(UInt64)
                    || type == typeof(Double) || type == typeof(Single) || type == typeof(Decimal) || type == typeof(Char) || type == typeof(String)
                    )
            );

            if (isScalarType)
            {
                table.Columns.Add(new System.Data.DataColumn("Value", typeof(Object)));
            }

            if (value != System.DBNull.Value || value != null)
            {
                System.Data.DataRow row = table.NewRow();

                if (isScalarType)
                {
                    row["Value"] = value;
                }
                else
                {
                    foreach (System.ComponentModel.PropertyDescriptor property in properties)
                    {
                        row[property.Name] = property.GetValue(value);
                    }
                }

                table.Rows.Add(row);
            }

            return table;
        }

        /// <summary>
        /// The column count is the length of the longest inner array. Shorter or null inner arrays
        /// still give a row, and their missing cells stay DBNull. Example: {1,2}, {3} and null give
        /// the columns Value0 and Value1 and the rows (1,2), (3,DBNull) and (DBNull,DBNull).
        /// </summary>
        private static System.Data.DataTable ConvertTwoDimensionalArrayToDataTable(object[][] array)
        {
            System.Data.DataTable table = new System.Data.DataTable("DataTable");

            int i = 0;
            int columnCount = 0;
            foreach (object[] item in array)
            {
                if (item != null && item.Length > columnCount) columnCount = item.Length;
            }

            for (i = 0; i < columnCount; i++)
            {
                table.Columns.Add(new System.Data.DataColumn(string.Format("Value{0}", i), typeof(Object)));
            }

            for (i = 0; i < array.Length; i++)
            {
                System.Data.DataRow row = table.NewRow();
                // The ?? 0 turns a null inner array into an empty row instead of an exception.
                for (int j = 0; j < (array[i]?.Length ?? 0); j++)
                {
                    row[string.Format("Value{0}", j)] = array[i][j];
                }
                table.Rows.Add(row);
            }

            return table;
        }

        [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
        private static System.Data.DataTable ConvertOneDimensionalArrayToDataTable(object[] array)
        {
            System.Data.DataTable table = new System.Data.DataTable("DataTable");

            // LoadDataRow needs at least as many columns as values, so one column is added per
            // value.
            for (int i = 0; i < array.Length; i++)
            {
                table.Columns.Add(new System.Data.DataColumn(string.Format("Value{0}", i), typeof(Object)));
            }
            // Adds the whole array as one row. Passing true accepts the changes, so the row's
            // state is Unchanged rather than Added.
            table.LoadDataRow(array, true);

            return table;
        }

        [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
        private static System.Data.DataTable ConvertICollectionToDataTable(ICollection collection)
        {
            // The first item's type decides the columns for the whole collection. An empty
            // collection keeps Object, which counts as scalar, so the result is a table named
            // 'Object' with a Value column and no rows.
            Type type = typeof(Object);
            foreach (Object item in collection)
            {
                type = item.GetType();
                break;
            }
            DataTable table = CreateTable(type);

            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(type);

            bool isScalarType = (properties.Count <= 0
                || (type == typeof(Object) || type == typeof(SByte) || type == typeof(Byte) || type == typeof(Int16) || type == typeof(UInt16)
                    || type == typeof(Int32) || type == typeof(UInt32) || type == typeof(Int64) || type == typeof(UInt64)
                    || type == typeof(Double) || type == typeof(Single) || type == typeof(Decimal) || type == typeof(Char) || type == typeof(String)
                    )
            );

            if (isScalarType)
            {
                table.Columns.Add(new DataColumn("Value", typeof(Object)));
            }

            // Every item becomes one row, read through the property descriptors taken from the
            // first item's type.
            foreach (var item in collection)
            {
                DataRow row = table.NewRow();

                if (isScalarType)
                {
                    row["Value"] = item;
                }
                else
                {
                    foreach (PropertyDescriptor property in properties)
                    {
                        row[property.Name] = property.GetValue(item);
                    }
                }

                table.Rows.Add(row);
            }

            return table;
        }

        /// <summary>
        /// Names the table after the type's short name and adds one column per property that
        /// TypeDescriptor returns, typed as that property. For example, a type with Id (int) and
        /// Name (string) gives the columns Id of Int32 and Name of String.
        /// </summary>
        [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
        private static DataTable CreateTable(Type entityType)
        {
            DataTable table = new DataTable(entityType.Name);

            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(entityType);

            foreach (PropertyDescriptor property in properties)
            {
                table.Columns.Add(property.Name, property.PropertyType);
            }

            return table;
        }

    }
}
