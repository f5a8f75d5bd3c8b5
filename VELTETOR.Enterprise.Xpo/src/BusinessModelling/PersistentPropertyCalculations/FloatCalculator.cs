/*
 * Supplies float arithmetic to the generic number calculator. The nullable overloads treat a null
 * operand as missing instead of letting the whole result become null.
 */
using System.Linq.Expressions;

namespace VELTETOR.Enterprise.BusinessModelling.PersistentPropertyCalculations
{
    internal sealed class FloatCalculator : NumberCalculator<float>
    {
        public override float Zero => 0.0f;

        public override float Add(float a, float b)
        {
            return a + b;
        }
        public override float Substract(float a, float b)
        {
            return a - b;
        }
        public override float Divide(float a, float b)
        {
            return a / b;
        }

        public override float Multiply(float a, float b)
        {
            return a * b;
        }

        /// <summary>
        /// Add(2, null) returns 2, Add(null, 3) returns 0+3 = 3, and both null returns 0.
        /// </summary>
        public override float Add(float? a, float? b)
        {
            return (a + b) ?? a ?? (Zero + b) ?? Zero;
        }
        public override float Substract(float? a, float? b)
        {
            // Substract(null, 3) returns 0-3 = -3, while Substract(5, null) returns 5.
            return (a - b) ?? a ?? (Zero - b) ?? Zero;
        }
        public override float Multiply(float? a, float? b)
        {
            // A missing operand leaves the other unchanged, so Multiply(5, null) returns 5, not 0.
            return (a * b) ?? a ?? (Zero * b) ?? Zero;
        }
        public override float Divide(float? a, float? b)
        {
            // Divide(4, null) returns 4 and Divide(null, 4) returns 0. Dividing by zero follows
            // float rules, giving infinity or NaN.
            return (a / b) ?? a ?? (Zero / b) ?? Zero;
        }
    }
}
