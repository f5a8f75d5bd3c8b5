// Stands in for DevExpress.Xpo.DB (the schema description types of DevExpress XPO), written from this project's callers.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace DevExpress.Xpo.DB
{
    /// <summary>Type of a stored column.</summary>
    public enum DBColumnType
    {
        Boolean,
        Byte,
        SByte,
        Char,
        Decimal,
        Double,
        Single,
        Int32,
        UInt32,
        Int16,
        UInt16,
        Int64,
        UInt64,
        String,
        DateTime,
        Guid,
        TimeSpan,
        DateOnly,
        TimeOnly,
        DateTimeOffset,
        ByteArray,
        Unknown
    }

    /// <summary>A column of a table.</summary>
    public class DBColumn
    {
        public DBColumn() { }

        public DBColumn(string name, bool isKey, string dbTypeName, int size, DBColumnType type)
        {
            Name = name;
            IsKey = isKey;
            DBTypeName = dbTypeName;
            Size = size;
            ColumnType = type;
        }

        public string Name { get; set; }
        public bool IsKey { get; set; }
        public bool IsIdentity { get; set; }
        public string DBTypeName { get; set; }
        public int Size { get; set; }
        public DBColumnType ColumnType { get; set; }
        public bool IsNullable { get; set; } = true;
        public object DefaultValue { get; set; }

        /// <summary>The column type that stores values of the given CLR type.</summary>
        public static DBColumnType GetColumnType(Type type)
        {
            if (type == null)
            {
                return DBColumnType.Unknown;
            }

            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum)
            {
                type = Enum.GetUnderlyingType(type);
            }

            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: return DBColumnType.Boolean;
                case TypeCode.Byte: return DBColumnType.Byte;
                case TypeCode.SByte: return DBColumnType.SByte;
                case TypeCode.Char: return DBColumnType.Char;
                case TypeCode.Decimal: return DBColumnType.Decimal;
                case TypeCode.Double: return DBColumnType.Double;
                case TypeCode.Single: return DBColumnType.Single;
                case TypeCode.Int32: return DBColumnType.Int32;
                case TypeCode.UInt32: return DBColumnType.UInt32;
                case TypeCode.Int16: return DBColumnType.Int16;
                case TypeCode.UInt16: return DBColumnType.UInt16;
                case TypeCode.Int64: return DBColumnType.Int64;
                case TypeCode.UInt64: return DBColumnType.UInt64;
                case TypeCode.String: return DBColumnType.String;
                case TypeCode.DateTime: return DBColumnType.DateTime;
            }

            if (type == typeof(Guid)) return DBColumnType.Guid;
            if (type == typeof(TimeSpan)) return DBColumnType.TimeSpan;
            if (type == typeof(DateTimeOffset)) return DBColumnType.DateTimeOffset;
            if (type == typeof(byte[])) return DBColumnType.ByteArray;
#if NET6_0_OR_GREATER
            if (type == typeof(DateOnly)) return DBColumnType.DateOnly;
            if (type == typeof(TimeOnly)) return DBColumnType.TimeOnly;
#endif
            return DBColumnType.Unknown;
        }

        /// <summary>The CLR type of values in a column of the given type; null for <see cref="DBColumnType.Unknown"/>.</summary>
        public static Type GetType(DBColumnType type)
        {
            switch (type)
            {
                case DBColumnType.Boolean: return typeof(bool);
                case DBColumnType.Byte: return typeof(byte);
                case DBColumnType.SByte: return typeof(sbyte);
                case DBColumnType.Char: return typeof(char);
                case DBColumnType.Decimal: return typeof(decimal);
                case DBColumnType.Double: return typeof(double);
                case DBColumnType.Single: return typeof(float);
                case DBColumnType.Int32: return typeof(int);
                case DBColumnType.UInt32: return typeof(uint);
                case DBColumnType.Int16: return typeof(short);
                case DBColumnType.UInt16: return typeof(ushort);
                case DBColumnType.Int64: return typeof(long);
                case DBColumnType.UInt64: return typeof(ulong);
                case DBColumnType.String: return typeof(string);
                case DBColumnType.DateTime: return typeof(DateTime);
                case DBColumnType.Guid: return typeof(Guid);
                case DBColumnType.TimeSpan: return typeof(TimeSpan);
                case DBColumnType.DateTimeOffset: return typeof(DateTimeOffset);
                case DBColumnType.ByteArray: return typeof(byte[]);
#if NET6_0_OR_GREATER
                case DBColumnType.DateOnly: return typeof(DateOnly);
                case DBColumnType.TimeOnly: return typeof(TimeOnly);
#endif
                default: return null;
            }
        }

        /// <summary>Key types the store can number by itself.</summary>
        public static bool IsIdentityType(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(Guid);
        }

        public override string ToString() => $"{Name} ({ColumnType})";
    }

    /// <summary>An index over columns of a table.</summary>
    public class DBIndex
    {
        public DBIndex() { }

        public DBIndex(ICollection<string> columns, bool isUnique) : this(null, columns, isUnique) { }

        public DBIndex(string name, ICollection<string> columns, bool isUnique)
        {
            Name = name;
            IsUnique = isUnique;
            if (columns != null)
            {
                Columns.AddRange(columns.ToArray());
            }
        }

        public string Name { get; set; }
        public StringCollection Columns { get; } = new StringCollection();
        public bool IsUnique { get; set; }
    }

    /// <summary>A table: its columns and indexes.</summary>
    public class DBTable
    {
        public DBTable() { }

        public DBTable(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
        public List<DBColumn> Columns { get; } = new List<DBColumn>();
        public List<DBIndex> Indexes { get; } = new List<DBIndex>();

        public void AddColumn(DBColumn column) => Columns.Add(column);

        public void AddIndex(DBIndex index) => Indexes.Add(index);

        public DBColumn GetColumn(string columnName) => Columns.FirstOrDefault(c => string.Equals(c.Name, columnName, StringComparison.OrdinalIgnoreCase));

        public override string ToString() => Name;
    }
}
