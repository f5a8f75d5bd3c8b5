/*
 * Shifts a DateTime by an amount under the criteria function name AddUtcTimeSpan. Evaluate does
 * this in memory, and Format writes it as SQL Server DATEADD text. The static constructor
 * registers one instance with CriteriaOperator unless that name is already taken, and the empty
 * Register method only triggers it. Both paths validate through CheckOperands, which needs exactly
 * two operands: the date first and the amount second.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;
using VELTETOR.Enterprise.Xpo.Localization;
using System;

namespace VELTETOR.Enterprise.Xpo.FunctionOperators
{
   /// <summary>Represents function operators, which return addes time span of utc date to local date.<br />
   /// It can work on database, and enables you to invoke it from LINQ, XpoLINQDataSource, etc.</summary>
   public class AddUtcTimeSpan : ICustomFunctionOperatorFormattable
   {
      #region Constants
      private const string FUNCTION_OPERATOR_NAME = "AddUtcTimeSpan";
      #endregion Constants

      static AddUtcTimeSpan()
      {
         if (CriteriaOperator.GetCustomFunction(FUNCTION_OPERATOR_NAME) == null)
            CriteriaOperator.RegisterCustomFunction(new AddUtcTimeSpan());
      }

      public static void Register()
      {
      }

      /// <summary>
      /// Operands are judged by their ToString text, so a blank SQL fragment from Format fails just
      /// like a null value from Evaluate.
      /// </summary>
      private void CheckOperands(object[] operands)
      {
         if (operands.Length != 2)
         {
            throw new ArgumentException(string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xpo_FunctionOperators_AddUtcTimeSpan_CheckOperands_InvalidOperandsNumber, FUNCTION_OPERATOR_NAME));
         }

         if (operands[0] == null || string.IsNullOrWhiteSpace(operands[0].ToString()))
         {
            throw new ArgumentNullException(string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xpo_FunctionOperators_AddUtcTimeSpan_CheckOperands_NoFirstOperand, FUNCTION_OPERATOR_NAME));
         }

         if (operands[1] == null || string.IsNullOrWhiteSpace(operands[1].ToString()))
         {
            throw new ArgumentNullException(string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xpo_FunctionOperators_AddUtcTimeSpan_CheckOperands_NullSecondOperand, FUNCTION_OPERATOR_NAME));
         }
      }

      #region ICustomFunctionOperatorFormattable Members
      string ICustomFunctionOperatorFormattable.Format(Type providerType, params string[] operands)
      {
         CheckOperands(operands);
         
         if (typeof(MSSqlConnectionProvider).IsAssignableFrom(providerType))
         {
            // The operands swap into DATEADD order: date [Created] and amount 3600 give
            // DATEADD(second, 3600, [Created]), which is one hour later.
            return string.Format("DATEADD(second, {0}, {1})", operands[1], operands[0]);
         }
         
         // Any provider not derived from MSSqlConnectionProvider ends here.
         throw new NotSupportedException(string.Format("This provider is not supported: {0}", providerType.FullName));
      }
      #endregion

      #region ICustomFunctionOperator Members

      object ICustomFunctionOperator.Evaluate(params object[] operands)
      {
         CheckOperands(operands);

         DateTime dt = (DateTime)operands[0];
         TimeSpan timeSpan = TimeSpan.Zero;
         // In memory a numeric second operand is a number of seconds, as in SQL; any other operand
         // must parse as a TimeSpan, for example "01:00:00" for one hour.
         TypeCode secondCode = Type.GetTypeCode(operands[1].GetType());
         // SByte through Decimal are the built-in numeric type codes; Boolean and Char lie below
         // that range and fall through to TimeSpan parsing.
         if (secondCode >= TypeCode.SByte && secondCode <= TypeCode.Decimal)
         {
            // A fraction is kept, so 1.5 gives one and a half seconds.
            timeSpan = TimeSpan.FromSeconds(Convert.ToDouble(operands[1]));
         }
         else if (!TimeSpan.TryParse(operands[1].ToString(), out timeSpan))
         {
            throw new ArgumentException(string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xpo_FunctionOperators_AddUtcTimeSpan_Evaluate_InvalidSecondOperand, FUNCTION_OPERATOR_NAME, operands[1]));
         }

         // Adding in UTC makes the amount elapsed time, so across a daylight-saving change the
         // local clock reading moves by more or less than the amount. The result Kind is Local,
         // and an Unspecified input is read as local time.
         DateTime utcAdded = dt.ToUniversalTime();
         utcAdded = utcAdded.Add(timeSpan);
         return utcAdded.ToLocalTime();
      }

      string ICustomFunctionOperator.Name
      {
         get { return FUNCTION_OPERATOR_NAME; }
      }

      Type ICustomFunctionOperator.ResultType(params Type[] operands)
      {
         return typeof(DateTime);
      }
      #endregion
   }
}
