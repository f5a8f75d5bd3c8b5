// Stand-in for DevExpress DevExpress.Data.Filtering.Helpers (criteria text output), written from this project's callers only.
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace DevExpress.Data.Filtering.Helpers
{
    /// <summary>
    /// Prints a criteria tree as criteria text that <see cref="CriteriaParser"/> reads back: properties in brackets,
    /// typed literals (<c>5L</c>, <c>1.5m</c>, <c>#2024-01-31#</c>, <c>{guid}</c>), user values as <c>##Tag#Data#</c>,
    /// and only the parentheses the operator precedence needs.
    /// </summary>
    internal static class CriteriaToStringFormatter
    {
        // Precedence levels, lowest first.
        const int PrecOr = 1, PrecAnd = 2, PrecNot = 3, PrecCompare = 4, PrecBitOr = 5, PrecBitXor = 6, PrecBitAnd = 7,
            PrecAdd = 8, PrecMul = 9, PrecUnary = 10, PrecPrimary = 11;

        public static string Format(CriteriaOperator criteria)
        {
            if (ReferenceEquals(criteria, null))
                return string.Empty;
            return Format(criteria, out _);
        }

        // Set while printing the legacy text form (see FormatLegacy).
        [ThreadStatic]
        static bool legacy;

        /// <summary>
        /// The legacy text form: the same text, but numbers are written without type suffixes
        /// (<c>5</c> rather than <c>5L</c>, <c>1.5</c> rather than <c>1.5m</c>), so the text also reads as plain SQL.
        /// </summary>
        public static string FormatLegacy(CriteriaOperator criteria)
        {
            bool previous = legacy;
            legacy = true;
            try
            {
                return Format(criteria);
            }
            finally
            {
                legacy = previous;
            }
        }

        static string Operand(CriteriaOperator op, int minimumPrecedence)
        {
            if (ReferenceEquals(op, null))
                return "null";
            string text = Format(op, out int precedence);
            return precedence < minimumPrecedence ? "(" + text + ")" : text;
        }

        static string Format(CriteriaOperator op, out int precedence)
        {
            precedence = PrecPrimary;
            switch (op)
            {
                case OperandParameter parameter:
                    return "?" + parameter.ParameterName;
                case OperandValue value:
                    return FormatValue(value.Value);
                case OperandProperty property:
                    return FormatProperty(property.PropertyName);
                case AggregateOperand aggregate:
                    return FormatAggregate(aggregate);
                case JoinOperand join:
                    return FormatJoin(join);
                case FunctionOperator function:
                    return FormatFunction(function);
                case GroupOperator group:
                    {
                        if (group.Operands.Count == 0)
                            return group.OperatorType == GroupOperatorType.And ? "True" : "False";
                        if (group.Operands.Count == 1)
                            return Format(group.Operands[0], out precedence);
                        int own = group.OperatorType == GroupOperatorType.And ? PrecAnd : PrecOr;
                        precedence = own;
                        string separator = group.OperatorType == GroupOperatorType.And ? " And " : " Or ";
                        return string.Join(separator, group.Operands.Select(o => Operand(o, own + 1)));
                    }
                case BinaryOperator binary:
                    {
                        GetBinary(binary.OperatorType, out string symbol, out int own);
                        precedence = own;
                        // Left associative: the right operand needs a strictly higher level.
                        return Operand(binary.LeftOperand, own) + " " + symbol + " " + Operand(binary.RightOperand, own + 1);
                    }
                case UnaryOperator unary:
                    switch (unary.OperatorType)
                    {
                        case UnaryOperatorType.Not:
                            // Negated tests read as "Is Not Null", "Not In", "Not Between"; anything else that is
                            // not a single operand is put in parentheses after Not.
                            switch (unary.Operand)
                            {
                                case UnaryOperator inner when inner.OperatorType == UnaryOperatorType.IsNull:
                                    precedence = PrecCompare;
                                    return Operand(inner.Operand, PrecCompare + 1) + " Is Not Null";
                                case InOperator inOperator:
                                    precedence = PrecCompare;
                                    return Operand(inOperator.LeftOperand, PrecCompare + 1) + " Not In (" + string.Join(", ", inOperator.Operands.Select(o => Operand(o, PrecOr))) + ")";
                                case BetweenOperator between:
                                    precedence = PrecCompare;
                                    return Operand(between.TestExpression, PrecCompare + 1) + " Not Between(" + Operand(between.BeginExpression, PrecOr) + ", " + Operand(between.EndExpression, PrecOr) + ")";
                            }
                            precedence = PrecNot;
                            return "Not " + Operand(unary.Operand, PrecUnary);
                        case UnaryOperatorType.IsNull:
                            precedence = PrecCompare;
                            return Operand(unary.Operand, PrecCompare + 1) + " Is Null";
                        case UnaryOperatorType.Minus:
                            precedence = PrecUnary;
                            return "-" + Operand(unary.Operand, PrecUnary);
                        case UnaryOperatorType.Plus:
                            precedence = PrecUnary;
                            return "+" + Operand(unary.Operand, PrecUnary);
                        default:
                            precedence = PrecUnary;
                            return "~" + Operand(unary.Operand, PrecUnary);
                    }
                case InOperator inOperator:
                    precedence = PrecCompare;
                    return Operand(inOperator.LeftOperand, PrecCompare + 1) + " In (" + string.Join(", ", inOperator.Operands.Select(o => Operand(o, PrecOr))) + ")";
                case BetweenOperator between:
                    precedence = PrecCompare;
                    return Operand(between.TestExpression, PrecCompare + 1) + " Between(" + Operand(between.BeginExpression, PrecOr) + ", " + Operand(between.EndExpression, PrecOr) + ")";
                default:
                    throw new NotSupportedException("Cannot print criteria node " + op.GetType().FullName + ".");
            }
        }

        static void GetBinary(BinaryOperatorType type, out string symbol, out int precedence)
        {
            switch (type)
            {
                case BinaryOperatorType.Equal: symbol = "="; precedence = PrecCompare; break;
                case BinaryOperatorType.NotEqual: symbol = "<>"; precedence = PrecCompare; break;
                case BinaryOperatorType.Greater: symbol = ">"; precedence = PrecCompare; break;
                case BinaryOperatorType.Less: symbol = "<"; precedence = PrecCompare; break;
                case BinaryOperatorType.LessOrEqual: symbol = "<="; precedence = PrecCompare; break;
                case BinaryOperatorType.GreaterOrEqual: symbol = ">="; precedence = PrecCompare; break;
                case BinaryOperatorType.Like: symbol = "Like"; precedence = PrecCompare; break;
                case BinaryOperatorType.BitwiseOr: symbol = "|"; precedence = PrecBitOr; break;
                case BinaryOperatorType.BitwiseXor: symbol = "^"; precedence = PrecBitXor; break;
                case BinaryOperatorType.BitwiseAnd: symbol = "&"; precedence = PrecBitAnd; break;
                case BinaryOperatorType.Plus: symbol = "+"; precedence = PrecAdd; break;
                case BinaryOperatorType.Minus: symbol = "-"; precedence = PrecAdd; break;
                case BinaryOperatorType.Multiply: symbol = "*"; precedence = PrecMul; break;
                case BinaryOperatorType.Divide: symbol = "/"; precedence = PrecMul; break;
                default: symbol = "%"; precedence = PrecMul; break;
            }
        }

        static string FormatProperty(string name) => "[" + name + "]";

        static string FormatFunction(FunctionOperator function)
        {
            if (FunctionOperator.IsCustomFunction(function.OperatorType))
            {
                string name = function.Operands.Count > 0 ? (function.Operands[0] as OperandValue)?.Value as string : null;
                return name + "(" + string.Join(", ", function.Operands.Skip(1).Select(o => Operand(o, PrecOr))) + ")";
            }
            return function.OperatorType + "(" + string.Join(", ", function.Operands.Select(o => Operand(o, PrecOr))) + ")";
        }

        static string FormatAggregateTail(Aggregate type, CriteriaOperator condition, CriteriaOperator expression, bool top)
        {
            var sb = new StringBuilder();
            if (!ReferenceEquals(condition, null))
                sb.Append('[').Append(Format(condition)).Append(']');
            // An Exists with a condition is written as the bare condition, [Items][Qty > 1].
            if (type == Aggregate.Exists && !ReferenceEquals(condition, null) && !top)
                return sb.ToString();
            if (!top)
                sb.Append('.');
            sb.Append(type).Append('(');
            if (!ReferenceEquals(expression, null))
                sb.Append(Format(expression));
            sb.Append(')');
            return sb.ToString();
        }

        static string FormatAggregate(AggregateOperand aggregate)
        {
            if (aggregate.IsTopLevel)
                return FormatAggregateTail(aggregate.AggregateType, null, aggregate.AggregatedExpression, true);
            return FormatProperty(aggregate.CollectionProperty.PropertyName) + FormatAggregateTail(aggregate.AggregateType, aggregate.Condition, aggregate.AggregatedExpression, false);
        }

        static string FormatJoin(JoinOperand join)
        {
            return "[<" + join.JoinTypeName + ">]" + FormatAggregateTail(join.AggregateType, join.Condition ?? new ConstantValue(true), join.AggregatedExpression, false);
        }

        /// <summary>The literal for a value.</summary>
        public static string FormatValue(object value)
        {
            if (value == null || value is DBNull)
                return "null";
            switch (value)
            {
                case string s:
                    return QuoteString(s);
                case bool b:
                    return b ? "True" : "False";
                case char c:
                    return QuoteString(c.ToString()) + "c";
                case DateTime dt:
                    return "#" + FormatDate(dt) + "#";
                case Guid g:
                    return "{" + g.ToString("D") + "}";
                case TimeSpan ts:
                    // No literal of its own: written as a built-in user value.
                    return FormatUserValue("TimeSpan", ts.ToString("c", CultureInfo.InvariantCulture));
            }
            if (value is Enum || !IsNumber(value))
            {
                if (CriteriaOperator.TryUserValueToString(value, out string tag, out string data))
                    return FormatUserValue(tag, data);
                if (value is Enum)
                    value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()), CultureInfo.InvariantCulture);
                else if (value is Type type)
                    return QuoteString(type.FullName);
                else
                    return QuoteString(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            if (legacy)
            {
                if (value is double || value is float)
                    return ((IFormattable)value).ToString("R", CultureInfo.InvariantCulture);
                return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
            }
            switch (value)
            {
                case int i: return i.ToString(CultureInfo.InvariantCulture);
                case long l: return l.ToString(CultureInfo.InvariantCulture) + "L";
                case short s: return s.ToString(CultureInfo.InvariantCulture) + "s";
                case ushort us: return us.ToString(CultureInfo.InvariantCulture) + "us";
                case byte by: return by.ToString(CultureInfo.InvariantCulture) + "b";
                case sbyte sb: return sb.ToString(CultureInfo.InvariantCulture) + "sb";
                case uint ui: return ui.ToString(CultureInfo.InvariantCulture) + "u";
                case ulong ul: return ul.ToString(CultureInfo.InvariantCulture) + "ul";
                case decimal m: return m.ToString(CultureInfo.InvariantCulture) + "m";
                case float f: return f.ToString("R", CultureInfo.InvariantCulture) + "f";
                case double d:
                    {
                        string text = d.ToString("R", CultureInfo.InvariantCulture);
                        if (text.IndexOfAny(new[] { '.', 'E', 'e', 'N', 'I' }) < 0)
                            text += ".0";
                        return text;
                    }
            }
            return QuoteString(Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        static bool IsNumber(object value)
        {
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }

        static string QuoteString(string s) => "'" + s.Replace("'", "''") + "'";

        static string FormatDate(DateTime dt)
        {
            if (dt.TimeOfDay == TimeSpan.Zero)
                return dt.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            if (dt.Ticks % TimeSpan.TicksPerSecond == 0)
                return dt.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            return dt.ToString("yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture).TrimEnd('0');
        }

        /// <summary><c>##Tag#Data#</c>, with every '#' of the data doubled.</summary>
        static string FormatUserValue(string tag, string data) => "##" + tag + "#" + (data ?? string.Empty).Replace("#", "##") + "#";
    }
}
