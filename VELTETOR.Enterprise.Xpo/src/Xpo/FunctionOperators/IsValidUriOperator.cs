/*
 * Checks in memory whether a string is a valid URI by calling StringUtils.IsValidUri, under the
 * criteria function name IsValidUri. The class has no SQL formatting. The static constructor
 * builds and registers the single instance, and the empty Register method exists only to trigger
 * that constructor.
 */
using DevExpress.Data.Filtering;
using VELTETOR.Utils;
using System;

namespace VELTETOR.Enterprise.Xpo.FunctionOperators
{
   /// <summary>
   /// Operator which checks if entire string is absolute (<see langword="true"/>) or relative (<see langword="false"/>) valid URI
   /// </summary>
   public class IsValidUriOperator : ICustomFunctionOperator
   {
      /// <summary>
      /// Register operator into CriteriaOperator
      /// </summary>
      public static void Register()
      {
      }

      /// <summary>
      /// Holds the single instance that the static constructor registers.
      /// </summary>
      private static readonly IsValidUriOperator instance;

      /// <summary>
      /// Operator name
      /// </summary>
      public const string OperatorName = "IsValidUri";

      static IsValidUriOperator()
      {
         instance = new IsValidUriOperator();
         if (CriteriaOperator.GetCustomFunction(OperatorName) == null)
            CriteriaOperator.RegisterCustomFunction(instance);
      }

      /// <inheritdoc />
      public string Name => OperatorName;

      /// <inheritdoc />
      public Type ResultType(params Type[] operands)
      {
         return typeof(bool);
      }

      /// <inheritdoc />
      public object Evaluate(params object[] operands)
      {
         // Exactly one operand is allowed; a null array or any other count throws.
         if (operands == null || operands.Length != 1)
         {
            throw new ArgumentException("IsValidUriOperator operator needs 1 operand (parameter).");
         }

         // Starts as true, so a null operand passes as valid.
         bool result = true;
         object operand = operands[0];

         if (operand != null)
         {
            if (operand is string val)
            {
               result = StringUtils.IsValidUri(val);
            }
            else
            {
               // An operand that is not a string throws, showing its value.
               throw new ArgumentException($"Operand value must be String. Current value: {operand}");
            }
         }

         return result;
      }
   }
}
