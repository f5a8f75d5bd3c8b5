using System;
using DevExpress.Data.Filtering;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xpo.FunctionOperators
{
   /// <summary>
   /// Allows to use string property [HasOnlyAlphaNumerics] in XPO, XPLinq, Queries, where you need to join two tables where strings 
   /// does not match because of insignificant caracters like name, surname, which is accosiated with form .
   /// </summary>
   public class HasOnlyAlphaNumericsOperator : ICustomFunctionOperator
   {
      /// <summary>
      /// Register operator into CriteriaOperator
      /// </summary>
      public static void Register()
      {
      }

      /// <summary>
      /// The single instance that is registered; the operator holds no state.
      /// </summary>
      private static readonly HasOnlyAlphaNumericsOperator instance;

      /// <summary>
      /// Operator name
      /// </summary>
      public const string OperatorName = "HasOnlyAlphaNumerics";

      /// <summary>
      /// Registers only when no function with this name exists yet.
      /// </summary>
      static HasOnlyAlphaNumericsOperator()
      {
         instance = new HasOnlyAlphaNumericsOperator();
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
         if (operands == null || operands.Length != 1)
         {
            throw new ArgumentException("HasOnlyAplhaNumerics operator needs 1 operand (parameter).");
         }

         bool result = true;
         object operand = operands[0];

         // A null value counts as valid, so empty fields pass the filter. A value that is not a
         // string throws.
         if (operand != null)
         {
            if (operand is string val)
            {
               result = StringUtils.IsValidAlphaNumericString(val);
            }
            else
            {
               throw new ArgumentException($"Operand value must be String. Current value: {operand}");
            }
         }

         return result;
      }
   }
}
