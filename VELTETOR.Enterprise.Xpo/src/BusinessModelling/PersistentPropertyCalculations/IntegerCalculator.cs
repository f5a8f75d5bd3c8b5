/*
 * Int arithmetic for NumberCalculator<int>. The nullable overloads treat a missing operand as
 * zero, except a missing divisor, where the dividend is returned unchanged.
 */
#nullable enable
namespace VELTETOR.Enterprise.BusinessModelling.PersistentPropertyCalculations
{
   internal sealed class IntegerCalculator : NumberCalculator<int>
   {
      public override int Zero => 0;

      public override int Add(int a, int b) => a + b;
      public override int Substract(int a, int b) => a - b;
      /// <summary>
      /// Integer division truncates toward zero, so 7 / 2 gives 3, and a zero divisor throws
      /// DivideByZeroException.
      /// </summary>
      public override int Divide(int a, int b) => a / b;
      public override int Multiply(int a, int b) => a * b;

      public override int Add(int? a, int? b) => (a ?? Zero) + (b ?? Zero);
      public override int Substract(int? a, int? b) => (a ?? Zero) - (b ?? Zero);
      public override int Multiply(int? a, int? b) => (a ?? Zero) * (b ?? Zero);
      /// <summary>
      /// Divide(7, null) returns 7, and Divide(null, 2) returns 0.
      /// </summary>
      public override int Divide(int? a, int? b) => b.HasValue ? (a ?? Zero) / b.Value : a ?? Zero;
   }
}
