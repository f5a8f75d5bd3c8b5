/*
 * Turns an XPO criteria operator tree into PostgreSQL WHERE-clause text. Each Visit overload
 * renders one kind of node as a string and reaches child operands through the base class's
 * Process, so nested criteria are built bottom-up. Operator and function syntax comes from
 * PostgreSqlFormatterHelper, while constants are written inline as SQL literals. Property names
 * are wrapped in double quotes when the flag set at construction is true, and relative local-date
 * functions are computed on the client into fixed values.
 */
using System;
using System.Data.Common;
using System.Text;
using System.Diagnostics;
using System.Collections.Specialized;
using System.Globalization;

using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.DB.Helpers;

using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB.Exceptions;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.Data.Db;

namespace VELTETOR.Enterprise.Xpo.Data.Filtering.Helpers
{
    public class PostgreSqlWhereGenerator : BaseWhereGenerator, ICriteriaVisitor<object>
    {
        /// <summary>
        /// Written for null references and for values whose type code is Empty or DBNull.
        /// </summary>
        public const string nullString = "NULL";
        /// <summary>
        /// Set once in the constructor; the public constructor passes true, so every property name
        /// is quoted unless the private constructor is used.
        /// </summary>
        bool useQuotesOnOperandProperties;
        public PostgreSqlWhereGenerator() : this(true) {
        }
        private PostgreSqlWhereGenerator(bool useQuotesOnOperandProperties)
        {
            this.useQuotesOnOperandProperties = useQuotesOnOperandProperties;
        }
        /// <summary>
        /// Local-date functions become constants evaluated at the moment of visiting. Contains,
        /// StartsWith and EndsWith are first rewritten by EvalHelpers into other criteria, which
        /// are then processed. Every other function goes to VisitInternal.
        /// </summary>
        public object Visit(FunctionOperator theOperator)
        {

            switch (theOperator.OperatorType)
            {

                case FunctionOperatorType.LocalDateTimeThisYear:
                case FunctionOperatorType.LocalDateTimeThisMonth:
                case FunctionOperatorType.LocalDateTimeLastWeek:
                case FunctionOperatorType.LocalDateTimeThisWeek:
                case FunctionOperatorType.LocalDateTimeYesterday:
                case FunctionOperatorType.LocalDateTimeToday:
                case FunctionOperatorType.LocalDateTimeNow:
                case FunctionOperatorType.LocalDateTimeTomorrow:
                case FunctionOperatorType.LocalDateTimeDayAfterTomorrow:
                case FunctionOperatorType.LocalDateTimeNextWeek:
                case FunctionOperatorType.LocalDateTimeTwoWeeksAway:
                case FunctionOperatorType.LocalDateTimeNextMonth:
                case FunctionOperatorType.LocalDateTimeNextYear:
                    // These functions take no arguments, so any operand is rejected.
                    if (theOperator.Operands.Count != 0)
                    {
                        throw new ArgumentException("theOperator.Operands.Count != 0");
                    }
                    return Process(new ConstantValue(EvalHelpers.EvaluateLocalDateTime(theOperator.OperatorType)));
                case FunctionOperatorType.Contains:
                case FunctionOperatorType.StartsWith:
                case FunctionOperatorType.EndsWith:
                    return Process(EvalHelpers.ExpandLogicalIntrinsicFunction(theOperator));
            }
            return VisitInternal(theOperator);

        }
        public object Visit(BetweenOperator theOperator)
        {
            // The test expression is processed twice, so its SQL appears on both sides of the AND,
            // as in ((x >= a) AND (x <= b)) in the helper's format.
            return Process(CriteriaOperator.And(
                new BinaryOperator(theOperator.TestExpression, theOperator.BeginExpression, BinaryOperatorType.GreaterOrEqual),
                new BinaryOperator(theOperator.TestExpression, theOperator.EndExpression, BinaryOperatorType.LessOrEqual)));
        }
        public object Visit(UnaryOperator theOperator)
        {
            // The operand is rendered first, and the base formatter wraps it with the unary
            // operator's syntax.
            return BaseFormatterHelper.DefaultFormatUnary(theOperator.OperatorType, Process(theOperator.Operand));
        }
        /// <summary>
        /// Renders the left operand followed by the comma-joined list, for example x in (1,2,3).
        /// </summary>
        public object Visit(InOperator theOperator) {
            string result = Process(theOperator.LeftOperand);
            StringBuilder sb = new StringBuilder();
            foreach (CriteriaOperator op in theOperator.Operands)
            {
                if (sb.Length > 0)
                {
                    sb.Append(',');
                }
                sb.Append(Process(op));
            }
            // An empty operand list matches nothing, so it yields a condition that is always false.
            if (theOperator.Operands.Count == 0)
                return "(1=0)";
            return string.Format(CultureInfo.InvariantCulture, "{0} in ({1})", result, sb.ToString());
        }
        /// <summary>
        /// Children that render to null are left out. The operator type name, such as And or Or,
        /// joins the rest with spaces, so two children give (A And B).
        /// </summary>
        public object Visit(GroupOperator theOperator)
        {
            StringCollection values = new StringCollection();
            foreach (CriteriaOperator op in theOperator.Operands)
            {
                string str = Process(op);
                if (str != null)
                {
                    values.Add(str);
                }
            }
            return '(' + StringListHelper.DelimitedText(values, ' ' + theOperator.OperatorType.ToString() + ' ') + ')';
        }
        public object Visit(OperandValue theOperand)
        {
            object value = theOperand.Value;
            if (value == null)
            {
                return nullString;
            }
            TypeCode code = Type.GetTypeCode(value.GetType());
            switch (code)
            {
                case TypeCode.Empty:
                case TypeCode.DBNull:
                    return nullString;

                case TypeCode.Boolean:
                    // Booleans are written as the digits 1 and 0, not as SQL true/false keywords.
                    return ((bool)value) ? "1" : "0";

                case TypeCode.Char:
                    return AsString(value);

                case TypeCode.DateTime:
                    DateTime date = (DateTime)value;
                    string format = null;
                    string pgFormat = null;

                    // A value at exactly midnight is written as a date only through TO_DATE. Any
                    // other value uses TO_TIMESTAMP with the time included. Each pair of strings
                    // describes the same layout, once as a .NET format and once as a PostgreSQL
                    // pattern.
                    if (date.TimeOfDay == TimeSpan.Zero)
                    {
                        format = "yyyy/MM/dd";
                        pgFormat = "yyyy/mm/dd";
                    }
                    else
                    {
                        format = "yyyy/MM/dd:HH:mm:ss";
                        pgFormat = "yyyy/mm/dd:hh24:mi:ss";
                    }
                    return (date.TimeOfDay == TimeSpan.Zero ? "TO_DATE('" : "TO_TIMESTAMP('") + date.ToString(format, CultureInfo.InvariantCulture) + "', '" + pgFormat + "')";

                case TypeCode.String:
                    return AsString(value);

                case TypeCode.Decimal:
                    // Invariant culture keeps the point as the decimal separator whatever the
                    // thread culture is.
                    return FixNonFixedText(((decimal)value).ToString(CultureInfo.InvariantCulture));

                case TypeCode.Double:
                    // Uses the round-trip format so the literal parses back to the same double. A
                    // result such as 1E+20 already has an exponent and is left unchanged.
                    return FixNonFixedText(((double)value).ToString("r", CultureInfo.InvariantCulture));
                case TypeCode.Single:
                    return FixNonFixedText(((float)value).ToString("r", CultureInfo.InvariantCulture));

                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                    // Enum.ToString would give the member name, so enums are turned into their
                    // underlying number first.
                    if (value is Enum)
                    {
                        return Convert.ToInt64(value).ToString();
                    }
                    return value.ToString();

                case TypeCode.UInt64:
                    if (value is Enum)
                    {
                        return Convert.ToUInt64(value).ToString();
                    }
                    return value.ToString();

                default:
                    // Guids become quoted strings. A TimeSpan becomes its total seconds as a
                    // fractional number, so 90 seconds is written as 90.0.
                    if (value is Guid)
                    {
                        return "'" + ((Guid)value).ToString() + "'";
                    }
                    if (value is TimeSpan)
                    {
                        return FixNonFixedText(((TimeSpan)value).TotalSeconds.ToString("r", CultureInfo.InvariantCulture));
                    }
                    // Any other type cannot be written as a literal, and the value's text becomes
                    // the exception message.
                    throw new ArgumentException(value.ToString());
            }
        }
        public object Visit(BinaryOperator theOperator)
        {
            // Left is rendered before right, and the helper puts the operator between the two
            // strings.
            string leftStr = Process(theOperator.LeftOperand);
            string rightStr = Process(theOperator.RightOperand);
            return PostgreSqlFormatterHelper.FormatBinary(theOperator.OperatorType, leftStr, rightStr);
        }
        /// <summary>
        /// Doubles each single quote inside the text, so O'Neil becomes 'O''Neil'.
        /// </summary>
        static string AsString(object value)
        {
            return "'" + value.ToString().Replace("'", "''") + "'";
        }
        /// <summary>
        /// Adds .0 when the text has no point and no exponent, so 3 becomes 3.0 while 2.5 and 1E+20
        /// stay as they are.
        /// </summary>
        static string FixNonFixedText(string toFix)
        {
            if (toFix.IndexOfAny(new char[] { '.', 'e', 'E' }) < 0)
                toFix += ".0";
            return toFix;
        }

        /// <summary>
        /// The result of the first base call is discarded. The function overload that takes a
        /// callback is tried first. If it returns null, every operand is rendered to a string and
        /// the overload that takes strings is tried. If that also returns null, the base result is
        /// used.
        /// </summary>
        protected override string VisitInternal(FunctionOperator theOperator)
        {
            string result;
            base.VisitInternal(theOperator);
            // The callback lets the helper render only the operands it needs, and in its own
            // order.
            ProcessParameter context = obj =>
            {
                return Process((CriteriaOperator)obj);
            };
            result = PostgreSqlFormatterHelper.FormatFunction(context,theOperator.OperatorType, theOperator.Operands.ToArray());
            if (result != null)
                return result;
            string[] operands = new string[theOperator.Operands.Count];
            for (int i = 0; i < theOperator.Operands.Count; i++)
            {
                operands[i] = Process(theOperator.Operands[i]);
            }
            result = PostgreSqlFormatterHelper.FormatFunction(theOperator.OperatorType, operands);
            if(result != null)
                return result;
            return base.VisitInternal(theOperator);
        }

        /// <summary>
        /// The name is inserted as it is, so Name becomes "Name" with quoting on and stays bare
        /// Name with quoting off.
        /// </summary>
        protected override string FormatOperandProperty(OperandProperty operand)
        {
            var propertyNameQuotes = useQuotesOnOperandProperties ? "\"": string.Empty;
            return string.Format("{1}{0}{1}",
                operand.PropertyName, propertyNameQuotes);
        }
    }
}
