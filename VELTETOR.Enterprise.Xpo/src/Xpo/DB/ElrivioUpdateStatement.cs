/*
 * Builds a single-table XPO update statement step by step. Create fills in the table from a
 * class-info provider, and a WithId overload sets the WHERE condition to the key column equal to a
 * value. Each WithProperty call appends a column to set to Operands, with its value at the same
 * index in Parameters. Every builder method returns the same instance, so calls chain in any
 * order, although a later WithId replaces the condition from an earlier one. Null values from
 * every overload use the shared NullOperandValue instead of a new OperandValue, and
 * RecordsAffected defaults to 1.
 */
using System;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;
using DevExpress.Data.Filtering.Exceptions;
using DevExpress.Xpo.DB.Exceptions;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.Helpers;
using System.ComponentModel;

namespace VELTETOR.Enterprise.Xpo.DB;

public class ElrivioUpdateStatement : UpdateStatement
{
    /// <summary>
    /// Marked obsolete as a compile error, so source code cannot call it; use Create instead.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("For internal use only", true)]
    public ElrivioUpdateStatement()
    {
    }

    private ElrivioUpdateStatement(IXPClassInfoProvider provider)
        : base(provider.ClassInfo.Table, provider.ClassInfo.TableName)
    {
        // One row is expected by default, matching an update keyed by a single id.
        RecordsAffected = 1;
    }

    public static ElrivioUpdateStatement Create(IXPClassInfoProvider provider)
    {
        return new ElrivioUpdateStatement(provider);
    }

    public ElrivioUpdateStatement WithRecordsAffected(int recordsAffected)
    {
        // Overwrites the expected count with no range check.
        RecordsAffected = recordsAffected;
        return this;
    }

    /// <summary>
    /// Adds the specified id as a condition and replaces any existing condition.
    /// </summary>
    public ElrivioUpdateStatement WithId(int id, string propertyName = "Id")
    {
        // propertyName defaults to "Id", so pass the real key column name when it differs; for
        // example, WithId(42) yields the condition Id = 42 with the column typed as Int32.
        QueryOperand queryOperand = new QueryOperand(propertyName, null, DBColumnType.Int32);
        OperandValue operandValue = new OperandValue(id);
        Condition = new BinaryOperator(queryOperand, operandValue, BinaryOperatorType.Equal);
        return this;
    }

    /// <summary>
    /// Adds the specified id as a condition and replaces any existing condition.
    /// </summary>
    public ElrivioUpdateStatement WithId(long id, string propertyName = "Id")
    {
        // Same as the int overload, but the key column is typed Int64.
        QueryOperand queryOperand = new QueryOperand(propertyName, null, DBColumnType.Int64);
        OperandValue operandValue = new OperandValue(id);
        Condition = new BinaryOperator(queryOperand, operandValue, BinaryOperatorType.Equal);
        return this;
    }

    /// <summary>
    /// Adds the specified id as a condition and replaces any existing condition.
    /// </summary>
    public ElrivioUpdateStatement WithId(Guid id, string propertyName = "Id")
    {
        QueryOperand queryOperand = new QueryOperand(propertyName, null, DBColumnType.Guid);
        OperandValue operandValue = new OperandValue(id);
        Condition = new BinaryOperator(queryOperand, operandValue, BinaryOperatorType.Equal);
        return this;
    }

    public ElrivioUpdateStatement WithProperty(string propertyName, DateTime? value)
    {
        // Same UTC conversion as the insert builder: UTC values pass through, Local and
        // Unspecified values are converted by ToUniversalTime, and a null is passed on to
        // GetOperandValue, which maps it to NullOperandValue.
        value = value.HasValue ? value.Value.Kind == DateTimeKind.Utc ? value : value.Value.ToUniversalTime() : default;
        QueryOperand queryOperand = new QueryOperand(propertyName, null, DBColumnType.DateTime);
        OperandValue value2 = this.GetOperandValue(value);
        // Operand and value must be added together and in this order, because Operands and
        // Parameters are matched by index.
        Operands.Add(queryOperand);
        Parameters.Add(value2);
        return this;
    }

    public ElrivioUpdateStatement WithProperty(string propertyName, string? value)
    {
        QueryOperand queryOperand = new QueryOperand(propertyName, null, DBColumnType.String);
        OperandValue value2 = this.GetOperandValue(value);
        Operands.Add(queryOperand);
        Parameters.Add(value2);
        return this;
    }

    public ElrivioUpdateStatement WithProperty(string propertyName, int? value)
    {
        QueryOperand queryOperand = new QueryOperand(propertyName, null, DBColumnType.Unknown);
        OperandValue value2 = this.GetOperandValue(value);
        Operands.Add(queryOperand);
        Parameters.Add(value2);
        return this;
    }

    /// <summary>
    /// Maps null to the shared NullOperandValue and wraps anything else in a new OperandValue. A
    /// nullable struct with no value boxes to null, so an empty int? or DateTime? takes the null
    /// branch.
    /// </summary>
    private OperandValue GetOperandValue(object? obj)
    {
        if (obj == null)
        {
            return NullOperandValue;
        }
        return new OperandValue(obj);
    }

    public ElrivioUpdateStatement WithProperty(string propertyName, long? value)
    {
        QueryOperand queryOperand = new QueryOperand(propertyName, null, DBColumnType.Int64);
        OperandValue value2 = this.GetOperandValue(value);
        Operands.Add(queryOperand);
        Parameters.Add(value2);
        return this;
    }

    public ElrivioUpdateStatement WithProperty(string propertyName, decimal? value)
    {
        QueryOperand queryOperand = new QueryOperand(propertyName, null, DBColumnType.Decimal);
        OperandValue value2 = this.GetOperandValue(value);
        Operands.Add(queryOperand);
        Parameters.Add(value2);
        return this;
    }

    public ElrivioUpdateStatement WithProperty(string propertyName, double? value)
    {
        QueryOperand queryOperand = new QueryOperand(propertyName, null, DBColumnType.Double);
        OperandValue value2 = this.GetOperandValue(value);
        Operands.Add(queryOperand);
        Parameters.Add(value2);
        return this;
    }

    public ElrivioUpdateStatement WithProperty(string propertyName, bool? value)
    {
        QueryOperand queryOperand = new QueryOperand(propertyName, null, DBColumnType.Boolean);
        OperandValue value2 = this.GetOperandValue(value);
        Operands.Add(queryOperand);
        Parameters.Add(value2);
        return this;
    }

    public ElrivioUpdateStatement WithProperty(string propertyName, float? value)
    {
        QueryOperand queryOperand = new QueryOperand(propertyName, null, DBColumnType.Single);
        OperandValue value2 = this.GetOperandValue(value);
        Operands.Add(queryOperand);
        Parameters.Add(value2);
        return this;
    }

    public ElrivioUpdateStatement WithProperty(string propertyName, Guid? value)
    {
        QueryOperand queryOperand = new QueryOperand(propertyName, null, DBColumnType.Guid);
        OperandValue value2 = this.GetOperandValue(value);
        Operands.Add(queryOperand);
        Parameters.Add(value2);
        return this;
    }

    public ElrivioUpdateStatement WithProperty(string propertyName, byte? value)
    {
        QueryOperand queryOperand = new QueryOperand(propertyName, null, DBColumnType.Byte);
        OperandValue value2 = this.GetOperandValue(value);
        Operands.Add(queryOperand);
        Parameters.Add(value2);
        return this;
    }

    public ElrivioUpdateStatement WithProperty(string propertyName, byte[] value)
    {
        QueryOperand queryOperand = new QueryOperand(propertyName, null, DBColumnType.ByteArray);
        OperandValue value2 = this.GetOperandValue(value);
        Operands.Add(queryOperand);
        Parameters.Add(value2);
        return this;
    }

    /// <summary>
    /// Enums are written as Int64 here, while the insert builder uses Int32, so an enum with any
    /// underlying type up to long converts; a ulong-backed value above long.MaxValue makes
    /// Convert.ToInt64 throw OverflowException.
    /// </summary>
    public ElrivioUpdateStatement WithProperty(string propertyName, Enum value)
    {
        QueryOperand queryOperand = new QueryOperand(propertyName, null, DBColumnType.Int64);
        OperandValue value2 = value != null ? new OperandValue(Convert.ToInt64(value)) : NullOperandValue;
        Operands.Add(queryOperand);
        Parameters.Add(value2);
        return this;
    }

    /// <summary>
    /// Created once and shared by every instance and every null value; ConstantValue derives from
    /// OperandValue, so it can go into the Parameters list.
    /// </summary>
    private static OperandValue NullOperandValue { get; } = new ConstantValue(null);
}
