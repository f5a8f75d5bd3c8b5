/*
 * Supplies double arithmetic to the property calculations with IEEE 754 semantics: the non-null
 * overloads apply the operator directly, and the nullable overloads fall back through a chain when
 * an operand is null.
 */
using System.Linq.Expressions;

namespace VELTETOR.Enterprise.BusinessModelling.PersistentPropertyCalculations
{
    /// <summary>
    /// Double arithmetic for property calculations. Dividing by zero gives infinity or NaN and
    /// never throws.
    /// </summary>
    internal sealed class DoubleCalculator : NumberCalculator<double>
    {
        public override double Zero => 0.0;

        public override double Add(double a, double b)
        {
            // Overflow yields infinity rather than an exception; for example, double.MaxValue +
            // double.MaxValue is PositiveInfinity.
            return a + b;
        }
        public override double Substract(double a, double b)
        {
            return a - b;
        }
        /// <summary>
        /// Example: 1.0 / 0.0 gives PositiveInfinity, and 0.0 / 0.0 gives NaN.
        /// </summary>
        public override double Divide(double a, double b)
        {
            return a / b;
        }

        public override double Multiply(double a, double b)
        {
            return a * b;
        }

        public override double Add(double? a, double? b)
        {
            return (a + b) ?? a ?? (Zero + b) ?? Zero;
        }
        public override double Substract(double? a, double? b)
        {
            // Substract(null, 3) gives Zero - 3 = -3, while Substract(3, null) gives 3.
            return (a - b) ?? a ?? (Zero - b) ?? Zero;
        }
        public override double Multiply(double? a, double? b)
        {
            return (a * b) ?? a ?? (Zero * b) ?? Zero;
        }
        public override double Divide(double? a, double? b)
        {
            // Divide(null, 0) gives Zero / 0 = NaN, and Divide(6, null) gives 6.
            return (a / b) ?? a ?? (Zero / b) ?? Zero;
        }
    }
}
