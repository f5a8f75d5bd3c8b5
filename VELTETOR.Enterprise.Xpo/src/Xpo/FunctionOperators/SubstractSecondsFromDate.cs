/*
 * Subtracts a number of seconds from a DateTime as a custom criteria function, in memory through
 * Evaluate and in SQL Server through Format. The static constructor registers an instance under
 * the function name unless one is already registered, and calling Register makes that constructor
 * run. Both paths first check that there are two operands, that the date is not null or blank, and
 * that the seconds are not null.
 */
using DevExpress.Data.Filtering;
using VELTETOR.Enterprise.Xpo.Localization;
using System;

namespace VELTETOR.Enterprise.Xpo.FunctionOperators
{
    public class SubstractSecondsFromDate : ICustomFunctionOperator, ICustomFunctionOperatorFormattable
    {
        const string FUNCTION_OPERATOR_NAME = "SubstractSecondsFromDate";

        static SubstractSecondsFromDate()
        {
            if (CriteriaOperator.GetCustomFunction(FUNCTION_OPERATOR_NAME) == null)
                CriteriaOperator.RegisterCustomFunction(new SubstractSecondsFromDate());
        }

        public static void Register()
        { }

        /// <summary>
        /// Shared by Evaluate and Format; when called from Format the operands are the SQL text of
        /// each argument.
        /// </summary>
        void CheckOperands(object[] operands)
        {
            if (operands.Length != 2)
            {
                throw new ArgumentException(
                    string.Format(
                        LocalizationResource.VELTETOR_ELRIVIO_DX_Xpo_FunctionOperators_SubstractSecondsFromDate_CheckOperands_InvalidOperandsNumber, 
                        FUNCTION_OPERATOR_NAME
                    )
                );
            }

            if (operands[0] == null || String.IsNullOrWhiteSpace(operands[0].ToString()))
            {
                throw new ArgumentNullException(
                    string.Format(
                        LocalizationResource.VELTETOR_ELRIVIO_DX_Xpo_FunctionOperators_SubstractSecondsFromDate_CheckOperands_NoFirstOperand,
                        FUNCTION_OPERATOR_NAME
                    )
                );
            }

            if (operands[1] == null)
            {
                throw new ArgumentNullException(
                    string.Format(
                        LocalizationResource.VELTETOR_ELRIVIO_DX_Xpo_FunctionOperators_SubstractSecondsFromDate_CheckOperands_NullSecondOpenrand,
                        FUNCTION_OPERATOR_NAME
                    )
                );
            }
        }

        public object Evaluate(params object[] operands)
        {
            CheckOperands(operands);
            DateTime dt = (DateTime)operands[0];
            // TryParse overwrites this starting value whether or not it succeeds.
            int delta = Int32.MinValue;
            // The seconds are read through their text, so an int or integer text within Int32
            // range works, while fractional text such as 1.5 fails the parse and throws.
            if (!Int32.TryParse(operands[1].ToString(), out delta))
            {
                throw new ArgumentException(
                    string.Format(
                        LocalizationResource.VELTETOR_ELRIVIO_DX_Xpo_FunctionOperators_SubstractSecondsFromDate_Evaluate_InvalidSecondOperand,
                        FUNCTION_OPERATOR_NAME,
                        operands[1]
                    )
                );
            }
            // Negating the count turns subtraction into AddSeconds: 12:00:30 minus 30 gives
            // 12:00:00, and a negative count moves the date forward.
            return dt.AddSeconds(-delta);
        }

        public string Name
        {
            get { return FUNCTION_OPERATOR_NAME; }
        }

        public Type ResultType(params Type[] operands)
        {
            return typeof(System.DateTime);
        }

        public string Format(Type providerType, params string[] operands)
        {
            CheckOperands(operands);
            if (typeof(DevExpress.Xpo.DB.MSSqlConnectionProvider).IsAssignableFrom(providerType))
            {
                // {1}*(-1) negates the seconds in SQL to match the in-memory path; operands D and
                // 30 give DATEADD(SECOND,30*(-1),D).
                return string.Format("DATEADD(SECOND,{1}*(-1),{0})", operands[0], operands[1]);
            }
            else
                throw new NotSupportedException(string.Format("This provider is not supported: {0}", providerType.Name));
        }
    }
}
