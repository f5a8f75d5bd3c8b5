/*
 * Supplies decimal arithmetic to the property calculations: the non-null overloads apply the
 * operator directly, and the nullable overloads fall back through a chain when an operand is null.
 */
namespace VELTETOR.Enterprise.BusinessModelling.PersistentPropertyCalculations
{
    /// <summary>
    /// Decimal arithmetic for property calculations. Dividing by zero throws DivideByZeroException.
    /// </summary>
    internal sealed class DecimalCalculator : NumberCalculator<decimal>
    {
        public override decimal Zero => decimal.Zero;

        public override decimal Add(decimal a, decimal b)
        {
            // Decimal arithmetic throws OverflowException past the decimal range, even in an
            // unchecked context.
            return a + b;
        }
        public override decimal Substract(decimal a, decimal b)
        {
            return a - b;
        }
        /// <summary>
        /// Throws DivideByZeroException when b is 0.
        /// </summary>
        public override decimal Divide(decimal a, decimal b)
        {
            return a / b;
        }

        public override decimal Multiply(decimal a, decimal b)
        {
            return a * b;
        }

        /// <summary>
        /// Add(5, null) gives 5, Add(null, 3) gives Zero + 3 = 3, and two nulls give Zero.
        /// </summary>
        public override decimal Add(decimal? a, decimal? b)
        {
            return (a + b) ?? a ?? (Zero + b) ?? Zero;
        }
        public override decimal Substract(decimal? a, decimal? b)
        {
            return (a - b) ?? a ?? (Zero - b) ?? Zero;
        }
        public override decimal Multiply(decimal? a, decimal? b)
        {
            // Multiply(4, null) gives 4, but Multiply(null, 4) gives Zero * 4 = 0.
            return (a * b) ?? a ?? (Zero * b) ?? Zero;
        }
        public override decimal Divide(decimal? a, decimal? b)
        {
            // Divide(null, 0) still computes Zero / 0 and so throws.
            return (a / b) ?? a ?? (Zero / b) ?? Zero;
        }
    }
}
