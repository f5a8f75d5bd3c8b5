/*
 * Abstract arithmetic over a value type T, so calculation code can combine values without knowing
 * T. Each operation has a plain and a nullable overload.
 */
#nullable enable
namespace VELTETOR.Enterprise.BusinessModelling.PersistentPropertyCalculations
{
   internal abstract class NumberCalculator<T> where T : struct
   {
      /// <summary>
      /// The neutral value that implementations may substitute for null operands.
      /// </summary>
      public abstract T Zero { get; }
      public abstract T Add(T a, T b);
      public abstract T Add(T? a, T? b);
      public abstract T Substract(T a, T b);
      public abstract T Substract(T? a, T? b);
      public abstract T Multiply(T a, T b);
      public abstract T Multiply(T? a, T? b);
      public abstract T Divide(T a, T b);
      public abstract T Divide(T? a, T? b);
   }
}
