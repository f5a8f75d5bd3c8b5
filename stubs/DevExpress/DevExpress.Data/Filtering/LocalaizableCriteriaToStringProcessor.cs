// Stands in for DevExpress.Data.Filtering's LocalaizableCriteriaToStringProcessor and its names source
// (ILocalaizableCriteriaToStringProcessorOpNamesSource), written from this project's callers: 027's criteria property
// editor shows a criteria as text whose operators are named by a names source (by default the editors' localizer).
using System;
using System.Globalization;
using System.Linq;

namespace DevExpress.Data.Filtering
{
    /// <summary>The words a criteria text names its operators with.</summary>
    public interface ILocalaizableCriteriaToStringProcessorOpNamesSource
    {
        string GetName(BinaryOperatorType operatorType);

        string GetName(UnaryOperatorType operatorType);

        string GetName(GroupOperatorType operatorType);

        string GetInName();

        string GetBetweenName();
    }

    /// <summary>Writes a criteria as text with the operator names of a names source.</summary>
    public static class LocalaizableCriteriaToStringProcessor
    {
        /// <summary>
        /// The names of a localizer. The localizer stand-ins hold no filter texts, so the names are the editors' default
        /// (English) ones.
        /// </summary>
        public class LocalaizableCriteriaToStringProcessorLocalizerWrapper : ILocalaizableCriteriaToStringProcessorOpNamesSource
        {
            /// <summary>
            /// Unlike the DevExpress wrapper, which asks its localizer for each operator name, this
            /// one only keeps the localizer, and every GetName below returns a fixed string
            /// whatever the localizer holds.
            /// </summary>
            public LocalaizableCriteriaToStringProcessorLocalizerWrapper(object localizer) { Localizer = localizer; }

            public object Localizer { get; }

            public string GetName(BinaryOperatorType operatorType) => operatorType switch
            {
                BinaryOperatorType.Equal => "Equals",
                BinaryOperatorType.NotEqual => "Does not equal",
                BinaryOperatorType.Greater => "Is greater than",
                BinaryOperatorType.GreaterOrEqual => "Is greater than or equal to",
                BinaryOperatorType.Less => "Is less than",
                BinaryOperatorType.LessOrEqual => "Is less than or equal to",
                BinaryOperatorType.Like => "Is like",
                BinaryOperatorType.Plus => "+",
                BinaryOperatorType.Minus => "-",
                BinaryOperatorType.Multiply => "*",
                BinaryOperatorType.Divide => "/",
                BinaryOperatorType.Modulo => "%",
                BinaryOperatorType.BitwiseAnd => "&",
                BinaryOperatorType.BitwiseOr => "|",
                BinaryOperatorType.BitwiseXor => "^",
                _ => operatorType.ToString()
            };

            public string GetName(UnaryOperatorType operatorType) => operatorType switch
            {
                UnaryOperatorType.Not => "Not",
                UnaryOperatorType.IsNull => "Is null",
                UnaryOperatorType.Minus => "-",
                UnaryOperatorType.Plus => "+",
                UnaryOperatorType.BitwiseNot => "~",
                _ => operatorType.ToString()
            };

            public string GetName(GroupOperatorType operatorType) => operatorType == GroupOperatorType.Or ? "Or" : "And";

            public string GetInName() => "Is any of";

            public string GetBetweenName() => "Is between";
        }

        public static string GetString(CriteriaOperator criteria, ILocalaizableCriteriaToStringProcessorOpNamesSource names)
        {
            string Text(CriteriaOperator c) => GetString(c, names);
            switch (criteria)
            {
                case null:
                    return string.Empty;
                case OperandProperty property:
                    return "[" + property.PropertyName + "]";
                case OperandValue value:
                    return value.Value switch
                    {
                        null => "?",
                        string s => "'" + s.Replace("'", "''") + "'",
                        IFormattable f => f.ToString(null, CultureInfo.CurrentCulture),
                        var v => v.ToString()
                    };
                case BinaryOperator binary:
                    return Text(binary.LeftOperand) + " " + names.GetName(binary.OperatorType) + " " + Text(binary.RightOperand);
                case UnaryOperator unary when unary.OperatorType == UnaryOperatorType.IsNull:
                    return Text(unary.Operand) + " " + names.GetName(unary.OperatorType);
                case UnaryOperator unary:
                    return names.GetName(unary.OperatorType) + " " + Text(unary.Operand);
                case GroupOperator group:
                    return string.Join(" " + names.GetName(group.OperatorType) + " ",
                        group.Operands.Select(o => o is GroupOperator ? "(" + Text(o) + ")" : Text(o)));
                case InOperator inOperator:
                    return Text(inOperator.LeftOperand) + " " + names.GetInName() + " (" + string.Join(", ", inOperator.Operands.Select(Text)) + ")";
                case BetweenOperator between:
                    return Text(between.TestExpression) + " " + names.GetBetweenName() + " (" + Text(between.BeginExpression) + ", " + Text(between.EndExpression) + ")";
                default:
                    return criteria.ToString();
            }
        }
    }
}
