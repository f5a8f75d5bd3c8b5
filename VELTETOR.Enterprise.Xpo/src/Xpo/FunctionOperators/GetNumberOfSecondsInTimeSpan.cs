/*
 * Turns a TimeSpan into its total number of seconds as a double, under the criteria function name
 * GetNumberOfSecondsInTimeSpan. The static constructor registers it, and the empty Register method
 * triggers that constructor. In memory, Evaluate computes the value. In SQL, Format passes the
 * operand through unchanged for two recognized provider name prefixes, so the column value is used
 * as the second count as it stands.
 */
using System;
using DevExpress.Data.Filtering;
using VELTETOR.Enterprise.Xpo.Localization;

namespace VELTETOR.Enterprise.Xpo.FunctionOperators
{
   /// <summary>Represents function operators, which return number of seconds in TimeSpan object.<br />
   /// It can work on database, and enables you to invoke it from LINQ, XpoLINQDataSource, etc.</summary>
   public class GetNumberOfSecondsInTimeSpan : ICustomFunctionOperator, ICustomFunctionOperatorFormattable
   {
      #region Constants
      private const string FUNCTION_OPERATOR_NAME = "GetNumberOfSecondsInTimeSpan";
      #endregion Constants

      #region ICustomFunctionOperatorFormattable Members
      string ICustomFunctionOperatorFormattable.Format(Type providerType, params string[] operands)
      {
         // A null operand array makes the lifted comparison false, so it is rejected below with
         // the same exception as an empty array.
         if (operands?.Length > 0)
         {
            // Providers are matched by the prefix of the short type name, not by type inheritance;
            // any other name throws NotSupportedException.
            if (providerType.Name.StartsWith("ElrivioMssql"))
            {
               return operands[0];
            }
            if (providerType.Name.StartsWith("ElrivioSqlite"))
            {
               return operands[0];
            }
            throw new NotSupportedException(string.Format("This provider is not supported: {0}", providerType.Name));
         }
         throw new ArgumentException("Empty or unspecified operands.", nameof(operands));
      }
      #endregion

      /// <summary>
      /// Pouzijte misto < <see cref="GetNumberOfSecondsInTimeSpan"/>().<b>Evaluate</b>.
      /// </summary>
      /// <param name="timeSpan"></param>
      /// <returns></returns>
      [Obsolete("Tato metoda se nepoužívá a v další verzi ELRIVIO bude zrušena.")]
      public static double GetNumberSecondsInTimeSpan(TimeSpan timeSpan)
      {
         // Gives the same number as Evaluate for a span, so two minutes gives 120.
         return timeSpan.TotalSeconds;
      }

      #region ICustomFunctionOperator Members

      object ICustomFunctionOperator.Evaluate(params object[] operands)
      {
         if (operands == null || operands.Length == 0)
         {
            throw new ArgumentException(LocalizationResource.VELTETOR_ELRIVIO_DX_Xpo_FunctionOperators_GetNumberOfSecondsInTimeSpan_Evaluate_NullException);
         }

         // In case of null value returns 0. This is important for XPO Queries in MemoryDataModel
         if (operands[0] == null)
         {
            return 0d;
         }

         // Only a boxed TimeSpan passes this check; anything else throws with both the expected
         // and the actual type names.
         if (!(operands[0] is TimeSpan) && !(operands[0] is TimeSpan?))
         {
            throw new ArgumentException(string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xpo_FunctionOperators_GetNumberOfSecondsInTimeSpan_Evaluate_InvalidType, typeof(TimeSpan).FullName, operands[0].GetType().FullName));
         }

         // The operand is non-null here, so Value cannot fail; for example, 00:01:30 yields 90.0.
         return ((TimeSpan?)operands[0]).Value.TotalSeconds;
      }

      string ICustomFunctionOperator.Name
      {
         get { return FUNCTION_OPERATOR_NAME; }
      }

      Type ICustomFunctionOperator.ResultType(params Type[] operands)
      {
         return typeof(double?);
      }
      #endregion

      /// <summary>
      /// Registers one instance unless CriteriaOperator already knows a function with this name.
      /// </summary>
      static GetNumberOfSecondsInTimeSpan()
      {
         if (CriteriaOperator.GetCustomFunction(FUNCTION_OPERATOR_NAME) == null)
            CriteriaOperator.RegisterCustomFunction(new GetNumberOfSecondsInTimeSpan());
      }

      public static void Register()
      {
      }
   }
}
