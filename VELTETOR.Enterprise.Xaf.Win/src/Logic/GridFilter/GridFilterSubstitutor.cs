using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using VELTETOR.Enterprise.Persistent.Impl.FunctionOperators;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Win.Logic.GridFilter {
    /// <summary>
    /// Makes the text searches of a grid filter (find panel, filter row and filter editor) ignore
    /// diacritics: both sides of every Contains, StartsWith, EndsWith and Like are passed through
    /// the RemoveDiacritics function, so "prisera" also finds "Příšera". Everything else in the
    /// filter stays as it is.
    /// </summary>
    public static class GridFilterSubstitutor {
        /// <summary>
        /// Returns the filter with its text searches made diacritics-insensitive; null stays null.
        /// </summary>
        public static CriteriaOperator Substitute(CriteriaOperator filter) {
            return ReferenceEquals(filter, null) ? null : filter.Accept(new DiacriticsInsensitiveSearchPatcher());
        }

        private sealed class DiacriticsInsensitiveSearchPatcher : ClientCriteriaVisitorBase {
            protected override CriteriaOperator Visit(FunctionOperator theOperator) {
                var visited = base.Visit(theOperator);
                if (visited is FunctionOperator function && function.Operands.Count == 2 &&
                    (function.OperatorType == FunctionOperatorType.Contains ||
                     function.OperatorType == FunctionOperatorType.StartsWith ||
                     function.OperatorType == FunctionOperatorType.EndsWith)) {
                    return new FunctionOperator(function.OperatorType, RemoveDiacritics(function.Operands[0]), RemoveDiacritics(function.Operands[1]));
                }
                return visited;
            }

            protected override CriteriaOperator Visit(BinaryOperator theOperator) {
                var visited = base.Visit(theOperator);
                if (visited is BinaryOperator binary && binary.OperatorType == BinaryOperatorType.Like) {
                    return new BinaryOperator(RemoveDiacritics(binary.LeftOperand), RemoveDiacritics(binary.RightOperand), BinaryOperatorType.Like);
                }
                return visited;
            }

            /// <summary>
            /// A constant text is stripped here; any other operand is wrapped in the function, so
            /// it is stripped row by row when the filter is evaluated.
            /// </summary>
            private static CriteriaOperator RemoveDiacritics(CriteriaOperator operand) {
                if (operand is OperandValue { Value: string text }) {
                    return new OperandValue(text.StripDiacritics());
                }
                return new FunctionOperator(RemoveDiacriticsOperator.OperatorName, operand);
            }
        }
    }
}
