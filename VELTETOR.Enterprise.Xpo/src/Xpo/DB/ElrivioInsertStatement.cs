/*
 * Builds a single-table XPO insert statement step by step. Create takes the table and table name
 * from a class-info provider. Each WithProperty call then appends a typed column operand to
 * Operands and its value to Parameters, and returns the same instance so calls can be chained. The
 * two lists are parallel, so the column at index i receives the value at index i, and the order of
 * calls is the column order. RecordsAffected starts at 1 and can be overridden with
 * WithRecordsAffected, while DateTime values are converted to UTC before they are stored.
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

public class ElrivioInsertStatement : InsertStatement
{
    /// <summary>
    /// Marked obsolete with error set to true, so any source that calls it fails to compile;
    /// callers use Create, which runs the private constructor and fills in the table information.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("For internal use only", true)]
    public ElrivioInsertStatement()
    {
    }

    /// <summary>
    /// Reads the table metadata and its name from provider.ClassInfo, so a null provider or
    /// ClassInfo throws before any state is set.
    /// </summary>
    private ElrivioInsertStatement(IXPClassInfoProvider provider)
        : base(provider.ClassInfo.Table, provider.ClassInfo.TableName)
    {
        // Default expected count for a single inserted row.
        RecordsAffected = 1;
    }

    public static ElrivioInsertStatement Create(IXPClassInfoProvider provider)
    {
        return new ElrivioInsertStatement(provider);
    }

    /// <summary>
    /// Overwrites the count with no range check and returns this, so the call can sit anywhere in
    /// the chain.
    /// </summary>
    public ElrivioInsertStatement WithRecordsAffected(int recordsAffected)
    {
        RecordsAffected = recordsAffected;
        return this;
    }

    public ElrivioInsertStatement WithProperty(string propertyName, DateTime? value)
    {
        // UTC values pass through unchanged; Local and Unspecified values go through
        // ToUniversalTime, which treats Unspecified as local time, so 10:00 Unspecified on a
        // machine at UTC+2 is stored as 08:00 UTC. A null stays null.
        value = value.HasValue ? value.Value.Kind == DateTimeKind.Utc ? value : value.Value.ToUniversalTime() : default;
        QueryOperand queryOperand = new QueryOperand(propertyName, null, DBColumnType.DateTime);
        OperandValue operandValue = new OperandValue(value);
        // Operand and parameter are always added as a pair; adding one without the other would
        // shift every later column onto the wrong value. Nothing checks for duplicates, so the
        // same property name can be added twice.
        Operands.Add(queryOperand);
        Parameters.Add(operandValue);
        return this;
    }

    public ElrivioInsertStatement WithProperty(string propertyName, string? value)
    {
        QueryOperand queryOperand = new QueryOperand(propertyName, null, DBColumnType.String);
        OperandValue operandValue = new OperandValue(value);
        Operands.Add(queryOperand);
        Parameters.Add(operandValue);
        return this;
    }

    public ElrivioInsertStatement WithProperty(string propertyName, int? value)
    {
        QueryOperand queryOperand = new QueryOperand(propertyName, null, DBColumnType.Int32);
        OperandValue operandValue = new OperandValue(value);
        Operands.Add(queryOperand);
        Parameters.Add(operandValue);
        return this;
    }


    public ElrivioInsertStatement WithProperty(string propertyName, long? value)
    {
        QueryOperand queryOperand = new QueryOperand(propertyName, null, DBColumnType.Int64);
        OperandValue operandValue = new OperandValue(value);
        Operands.Add(queryOperand);
        Parameters.Add(operandValue);
        return this;
    }

    public ElrivioInsertStatement WithProperty(string propertyName, decimal? value)
    {
        QueryOperand queryOperand = new QueryOperand(propertyName, null, DBColumnType.Decimal);
        OperandValue operandValue = new OperandValue(value);
        Operands.Add(queryOperand);
        Parameters.Add(operandValue);
        return this;
    }

    public ElrivioInsertStatement WithProperty(string propertyName, double? value)
    {
        QueryOperand queryOperand = new QueryOperand(propertyName, null, DBColumnType.Double);
        OperandValue operandValue = new OperandValue(value);
        Operands.Add(queryOperand);
        Parameters.Add(operandValue);
        return this;
    }

    public ElrivioInsertStatement WithProperty(string propertyName, bool? value)
    {
        QueryOperand queryOperand = new QueryOperand(propertyName, null, DBColumnType.Boolean);
        OperandValue operandValue = new OperandValue(value);
        Operands.Add(queryOperand);
        Parameters.Add(operandValue);
        return this;
    }

    public ElrivioInsertStatement WithProperty(string propertyName, float? value)
    {
        QueryOperand queryOperand = new QueryOperand(propertyName, null, DBColumnType.Single);
        OperandValue operandValue = new OperandValue(value);
        Operands.Add(queryOperand);
        Parameters.Add(operandValue);
        return this;
    }

    public ElrivioInsertStatement WithProperty(string propertyName, Guid? value)
    {
        QueryOperand queryOperand = new QueryOperand(propertyName, null, DBColumnType.Guid);
        OperandValue operandValue = new OperandValue(value);
        Operands.Add(queryOperand);
        Parameters.Add(operandValue);
        return this;
    }

    public ElrivioInsertStatement WithProperty(string propertyName, byte? value)
    {
        QueryOperand queryOperand = new QueryOperand(propertyName, null, DBColumnType.Byte);
        OperandValue operandValue = new OperandValue(value);
        Operands.Add(queryOperand);
        Parameters.Add(operandValue);
        return this;
    }

    /// <summary>
    /// A null array is wrapped in an OperandValue as is, the same way the nullable overloads store
    /// their nulls.
    /// </summary>
    public ElrivioInsertStatement WithProperty(string propertyName, byte[] value)
    {
        QueryOperand queryOperand = new QueryOperand(propertyName, null, DBColumnType.ByteArray);
        OperandValue operandValue = new OperandValue(value);
        Operands.Add(queryOperand);
        Parameters.Add(operandValue);
        return this;
    }

    /// <summary>
    /// Enums are written as Int32 columns, and a null enum reference gives an operand value holding
    /// null.
    /// </summary>
    public ElrivioInsertStatement WithProperty(string propertyName, Enum value)
    {
        QueryOperand queryOperand = new QueryOperand(propertyName, null, DBColumnType.Int32);
        // Convert.ToInt32 accepts any underlying integral type, such as a long or byte enum; values
        // outside the Int32 range throw OverflowException.
        OperandValue operandValue = value != null ? new OperandValue(Convert.ToInt32(value)) : new OperandValue(null);
        Operands.Add(queryOperand);
        Parameters.Add(operandValue);
        return this;
    }
}
