/*
 * Checks in memory whether a string is a valid URL by calling StringUtils.IsValidUrl, registered
 * under the criteria function name IsValidUrl. The class has no SQL formatting. The static
 * constructor creates and registers the single instance, which the empty Register method triggers.
 */
using DevExpress.Data.Filtering;
using VELTETOR.Utils;
using System;

namespace VELTETOR.Enterprise.Xpo.FunctionOperators
{
   /// <summary>
   /// Operator which checks if entire string is URL-path.
   /// </summary>
   public class IsValidUrlOperator : ICustomFunctionOperator
   {
      /// <summary>
      /// Register operator into CriteriaOperator
      /// </summary>
      public static void Register()
      {
      }

      /// <summary>
      /// Holds the single instance created by the static constructor.
      /// </summary>
      private static readonly IsValidUrlOperator instance;

      /// <summary>
      /// Operator name
      /// </summary>
      public const string OperatorName = "IsValidUrl";

      static IsValidUrlOperator()
      {
         instance = new IsValidUrlOperator();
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
         // A null array or any count other than one throws.
         if (operands == null || operands.Length != 1)
         {
            throw new ArgumentException("IsValidUrl operator needs 1 operand (parameter).");
         }

         // Starts as true, so a null operand counts as valid.
         bool result = true;
         object operand = operands[0];

         if (operand != null)
         {
            if (operand is string val)
            {
               result = StringUtils.IsValidUrl(val);
            }
            else
            {
               // Non-string operands throw, with their value in the message.
               throw new ArgumentException($"Operand value must be String. Current value: {operand}");
            }
         }

         return result;
      }
   }
}
