using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;
using System;

namespace VELTETOR.Enterprise.Xpo.FunctionOperators
{
   /// <summary>Represents function operators, which can return true if the given DateTime value is within the previously specified year.<br />
   /// It can work on database, and enables you to invoke it from LINQ, XpoLINQDataSource, etc.</summary>
   public class IsLastYear : ICustomFunctionOperator, ICustomFunctionOperatorFormattable
   {
      #region Constants
      private const string FUNCTION_OPERATOR_NAME = "IsLastYear";
      #endregion Constants

      static IsLastYear()
      {
         if (CriteriaOperator.GetCustomFunction(FUNCTION_OPERATOR_NAME) == null)
            CriteriaOperator.RegisterCustomFunction(new IsLastYear());
      }

      public static void Register()
      {
      }

      #region ICustomFunctionOperator Members
      /// <summary>
      /// Uses local time. The operand must be a non-null DateTime, or the cast throws.
      /// </summary>
      public object Evaluate(params object[] operands)
      {
         // For example, in 2024 only dates in 2023 match.
         DateTime dt = (DateTime)operands[0];
         return dt.Year == DateTime.Now.Year - 1;
      }

      public string Name
      {
         get { return FUNCTION_OPERATOR_NAME; }
      }

      public System.Type ResultType(params System.Type[] operands)
      {
          return typeof(bool);
      }
      #endregion

      #region ICustomFunctionOperatorFormattable Members
      public string Format(Type providerType, params string[] operands)
      {
         // Generate DB dependend expression
         if (typeof(MSSqlConnectionProvider).IsAssignableFrom(providerType))
         {
            // Only MS SQL is translated; other providers throw and must evaluate in memory.
            return string.Format("datepart(year,getdate())-1=datepart(year,{0})", operands[0]);
         }

         throw new NotSupportedException(string.Format("This provider is not supported: {0}", providerType.Name));
      }
      #endregion
   }
}
