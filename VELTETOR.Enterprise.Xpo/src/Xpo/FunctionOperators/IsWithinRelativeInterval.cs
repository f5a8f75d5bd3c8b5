/*
 * Tests whether a DateTime lies inside a window measured in hours from the current time, as a
 * custom criteria function. The operands are the date, a lower bound and an upper bound; either
 * bound may be null to leave that side open. The window includes its lower edge and excludes its
 * upper one. The static constructor registers an instance the first time the type is touched,
 * Evaluate runs the test in memory, and Format emits the same test for SQL Server only.
 */
using DevExpress.Data.Filtering;
using VELTETOR.Enterprise.Xpo.Localization;
using System;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.Xpo.FunctionOperators
{
    public class IsWithinRelativeInterval : ICustomFunctionOperator, ICustomFunctionOperatorFormattable, ICustomFunctionOperatorBrowsable
    {
        private const string FUNCTION_OPERATOR_NAME = "IsWithinRelativeInterval";

        private Dictionary<int, Type> operandTypes;

        /// <summary>
        /// The lookup leaves in place any function already registered under this name.
        /// </summary>
        static IsWithinRelativeInterval()
        {
            if (CriteriaOperator.GetCustomFunction(FUNCTION_OPERATOR_NAME) == null)
            {
                CriteriaOperator.RegisterCustomFunction(new IsWithinRelativeInterval());
            }
        }

        /// <summary>
        /// The body is empty; calling it touches the type, so the static constructor has run before
        /// it returns.
        /// </summary>
        public static void Register()
        { }

        /// <summary>
        /// SQL operands arrive as text, and an open bound shows up as the word null in any letter
        /// case.
        /// </summary>
        private bool IsNullOperand(string operand)
        {
            return operand.ToString().Equals("null", StringComparison.InvariantCultureIgnoreCase);
        }

        private double? GetBoundOperand(object operand)
        {
            double? result = null;

            // In memory an open bound arrives as null rather than as the text "null".
            if (operand != null && !this.IsNullOperand(operand.ToString()))
            {
                result = Convert.ToDouble(operand);
            }

            return result;
        }

        /// <summary>
        /// When both bounds are set they must be strictly increasing: -2 and -2 throw, -2 and 1
        /// pass. A single bound or no bound is not checked.
        /// </summary>
        private void ValidateOperands(object[] operands)
        {
            double? minBound = this.GetBoundOperand(operands[1]);
            double? maxBound = this.GetBoundOperand(operands[2]);

            if (minBound.HasValue && maxBound.HasValue)
            {
                if (minBound >= maxBound)
                {
                    throw new InvalidOperationException(
                        string.Format(
                            LocalizationResource.VELTETOR_ELRIVIO_DX_Xpo_FunctionOperators_IsWithinRelativeInterval_ValidateOperands_ExceptionMessage, 
                            minBound, 
                            maxBound
                        )
                    );
                }
            }
        }

        public object Evaluate(params object[] operands)
        {
            this.ValidateOperands(operands);

            // The window is based on local now, in memory and in the SQL form (GETDATE()).
            DateTime norDateTime = DateTime.Now;
            // The cast throws when operand 0 is not a DateTime, including when it is null.
            DateTime operandDateTime = (DateTime)operands[0];
            double? minBound = this.GetBoundOperand(operands[1]);
            double? maxBound = this.GetBoundOperand(operands[2]);

            DateTime minDateTime = DateTime.MinValue;
            if (minBound.HasValue)
            {
                // Bounds are hours relative to now: with now at 10:00, bounds -2 and 1 give 08:00
                // and 11:00, so a date at 08:00 passes and one at 11:00 fails. A missing bound
                // falls back to DateTime.MinValue or DateTime.MaxValue.
                minDateTime = norDateTime.AddHours(minBound.Value);
            }

            DateTime maxDateTime = DateTime.MaxValue;
            if (maxBound.HasValue)
            {
                maxDateTime = norDateTime.AddHours(maxBound.Value);
            }

            return ((operandDateTime >= minDateTime) && (operandDateTime < maxDateTime));
        }

        public string Name
        {
            get { return FUNCTION_OPERATOR_NAME; }
        }

        public Type ResultType(params Type[] operands)
        {
            return typeof(System.Boolean);
        }

        /// <summary>
        /// Only MSSqlConnectionProvider and its subclasses are handled, and Format does not run
        /// ValidateOperands. Each non-null bound adds one comparison, joined with AND when both are
        /// present; operands Due, -2 and null give Due &gt;= DATEADD(HOUR, -2, GETDATE()).
        /// </summary>
        public string Format(Type providerType, params string[] operands)
        {
            if (typeof(DevExpress.Xpo.DB.MSSqlConnectionProvider).IsAssignableFrom(providerType))
            {
                string operandSql = string.Empty;
                if (!this.IsNullOperand(operands[1]))
                {
                    operandSql = string.Format("{0} >= DATEADD(HOUR, {1}, GETDATE())", operands[0], operands[1]);
                }

                if (!this.IsNullOperand(operands[2]))
                {
                    operandSql += (this.IsNullOperand(operands[1]) ? string.Empty : " AND ");
                    operandSql += string.Format("{0} < DATEADD(HOUR, {1}, GETDATE())", operands[0], operands[2]);
                }

                return operandSql;
            }

            throw new NotSupportedException(string.Format("This provider is not supported: {0}", providerType.Name));
        }

        #region ICustomFunctionOperatorBrowsable implementations

        public FunctionCategory Category
        {
            get { return FunctionCategory.DateTime; }
        }

        public string Description
        {
            get { return LocalizationResource.VELTETOR_ELRIVIO_DX_Xpo_FunctionOperators_IsWithinRelativeInterval_Descrition_Desc; }
        }

        public bool IsValidOperandCount(int count)
        {
            return count == 3;
        }

        /// <summary>
        /// Built on first use and then cached. Only indices 0 to 2 have entries, matching the fixed
        /// count of three operands.
        /// </summary>
        private Dictionary<int, Type> OperandTypes
        {
            get
            {
                if (operandTypes == null)
                {
                    var ret = new Dictionary<int, Type>();

                    ret.Add(0, typeof(DateTime));       // datetime to check
                    ret.Add(1, typeof(double?));        // lower bound in hours
                    ret.Add(2, typeof(double?));        // upper bound in hours

                    this.operandTypes = ret;
                }

                return this.operandTypes;
            }
        }

        public bool IsValidOperandType(int operandIndex, int operandCount, Type type)
        {
            // The match is exact, so a plain double does not count as double? for the bound
            // operands.
            return this.OperandTypes[operandIndex] == type;
        }

        public int MaxOperandCount
        {
            get { return 3; }
        }

        public int MinOperandCount
        {
            get { return 3; }
        }
        #endregion ICustomFunctionOperatorBrowsable implementations
    }
}
