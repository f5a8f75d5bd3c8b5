/*
 * Checks in memory whether a string is a valid cron expression by calling
 * ElrivioCronExpression.IsValidExpression, under the criteria function name IsValidCronExpression.
 * The class has no SQL formatting. The static constructor creates and registers the single
 * instance, and the empty Register method only triggers that constructor.
 */
using DevExpress.Data.Filtering;
using VELTETOR.TaskServer;
using System;

namespace VELTETOR.Enterprise.Xpo.FunctionOperators
{
   /// <summary>
   /// Operator which checks if entire string is valid cron expression
   /// </summary>
   public class IsValidCronExpressionOperator : ICustomFunctionOperator
   {
      /// <summary>
      /// Register operator into CriteriaOperator
      /// </summary>
      public static void Register()
      {
      }

      /// <summary>
      /// Holds the one instance that the static constructor creates and registers.
      /// </summary>
      private static readonly IsValidCronExpressionOperator instance;

      /// <summary>
      /// Operator name
      /// </summary>
      public const string OperatorName = "IsValidCronExpression";

      static IsValidCronExpressionOperator()
      {
         instance = new IsValidCronExpressionOperator();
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
         // Exactly one operand is accepted; a null array or any other count throws.
         if (operands == null || operands.Length != 1)
         {
            throw new ArgumentException("IsValidCronExpression operator needs 1 operand (parameter).");
         }

         // Starts as true, so null, empty and whitespace strings all count as valid without
         // reaching the validator.
         bool result = true;
         object operand = operands[0];

         if (operand != null)
         {
            if (operand is string val)
            {
               if (!string.IsNullOrWhiteSpace(val))
               {
                  result = ElrivioCronExpression.IsValidExpression(val);
               }
            }
            else
            {
               // Any non-string operand, such as a number, throws with its value and type in the
               // message.
               throw new ArgumentException($"Operand value must be a String. Current value: {operand}, Type: {operand.GetType()}");
            }
         }

         return result;
      }
   }
}
