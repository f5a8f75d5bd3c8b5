namespace VELTETOR.Enterprise.Persistent.Impl.FunctionOperators
{
    using System;
    using System.Collections.Generic;
    using DevExpress.Data.Filtering;
    using DevExpress.Xpo.DB;
    using VELTETOR.Enterprise.Persistent.Impl.Localization;

    /// <summary>
    /// Enables filtering Tasks with the Date property that is located within a specified time range (in hours), inclusively.
    /// 
    /// Example:
    /// Assume the current date and time is [01/02/2009 19:00:00].
    /// [IsWithinRelativeInterval({Date}, null, 6)] - matches BusinessObject whose Date property contains values between [01/01/2009 00:00:00] and [01/02/2009 19:00:00].
    /// [IsWithinRelativeInterval({Date}, -24, 4)] - matches BusinessObject whose Date property contains values between [01/01/2009 19:00:00] and [01/02/2009 23:00:00].
    /// [IsWithinRelativeInterval({Date}, -4, null) - matches BusinessObject whose Date property contains values between 01/02/2009 15:00:00] and [01/03/2009 00:00:00].
    /// </summary>
    public class IsWithinRelativeInterval : ICustomFunctionOperator, ICustomFunctionOperatorFormattable, ICustomFunctionOperatorBrowsable
    {
        const string FUNCTION_OPERATOR_NAME = "IsWithinRelativeInterval";

        private Dictionary<int, Type> operandTypes;

        static IsWithinRelativeInterval()
        {
            if (CriteriaOperator.GetCustomFunction(FUNCTION_OPERATOR_NAME) == null)
            {
                CriteriaOperator.RegisterCustomFunction(new IsWithinRelativeInterval());
            }
        }

        public static void Register()
        {
            // Intentionally left empty. The static constructor registers this function when the assembly is loaded.
        }

        bool IsNullOperand(string operand)
        {
            // Bound operands are compared as text, so both a null value and the formatted word
            // "null" (in any case) mean an open bound.
            return operand.ToString().Equals("null", StringComparison.InvariantCultureIgnoreCase);
        }

        double? GetBoundOperand(object operand)
        {
            double? result = null;
            // A null operand is an open bound, like the "null" text.
            if (operand != null && !IsNullOperand(operand.ToString()))
            {
                result = Convert.ToDouble(operand);
            }
            return result;
        }

        void ValidateOperands(object[] operands)
        {
            double? minOperand = GetBoundOperand(operands[1]);
            double? maxOperand = GetBoundOperand(operands[2]);
            if (minOperand.HasValue && maxOperand.HasValue)
            {
                // Equal bounds are rejected too, because with an exclusive upper bound, min == max
                // would match nothing.
                if (minOperand >= maxOperand)
                {
                    throw new InvalidOperationException(String.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_FunctionOperators_IsWithinRelativeInterval_ValidateOperands_ExceptionMessage, minOperand, maxOperand));
                }
            }
        }

        #region ICustomFunctionOperator Members

        /// <inheritdoc />
        public object Evaluate(params object[] operands)
        {
            // Validates the [minOperand < maxOperand] constraint to avoid evaluating the result as True in all possible cases (since null values are processed as date boundary values).
            ValidateOperands(operands);

            DateTime currentDateTime = DateTime.Now;
            // The first operand must already be a DateTime; the cast throws for null or any other
            // type.
            DateTime date = (DateTime)operands[0];

            double? minOperand = GetBoundOperand(operands[1]);
            double? maxOperand = GetBoundOperand(operands[2]);

            // An open bound widens to the DateTime limits. Example: at 19:00 with (null, 6), the
            // range is from MinValue up to 01:00 the next day.
            DateTime minDateTime = DateTime.MinValue;
            if (minOperand.HasValue)
            {
                minDateTime = currentDateTime.AddHours(minOperand.Value);
            }
            DateTime maxDateTime = DateTime.MaxValue;
            if (maxOperand.HasValue)
            {
                maxDateTime = currentDateTime.AddHours(maxOperand.Value);
            }

            // The lower bound is inclusive and the upper bound is exclusive. Example: at 19:00
            // with (-24, 4), the range is from 19:00 the previous day up to, but not including,
            // 23:00 today.
            return date >= minDateTime && date < maxDateTime;
        }

        /// <inheritdoc />
        public string Name
        {
            get
            {
                return FUNCTION_OPERATOR_NAME;
            }
        }

        /// <inheritdoc />
        public Type ResultType(params Type[] operands)
        {
            return typeof(bool);
        }

        #endregion

        #region ICustomFunctionOperatorFormattable Members

        /// <inheritdoc />
        public string Format(Type providerType, params string[] operands)
        {
            // SQL is produced only for MSSql providers. Any other provider throws
            // NotSupportedException.
            if (typeof(MSSqlConnectionProvider).IsAssignableFrom(providerType))
            {
                string result = string.Empty;
                if (!IsNullOperand(operands[1]))
                {
                    // The SQL side measures hours from the server's local GETDATE, as Evaluate
                    // uses DateTime.Now.
                    result = string.Format("{0} >= DATEADD(HOUR, {1}, GETDATE())", operands[0], operands[1]);
                }
                if (!IsNullOperand(operands[2]))
                {
                    // " AND " is added only when a lower clause was written. With both bounds
                    // null, the result is an empty string.
                    result += IsNullOperand(operands[1]) ? string.Empty : " AND ";
                    result += string.Format("{0} < DATEADD(HOUR, {1}, GETDATE())", operands[0], operands[2]);
                }
                return result;
            }

            throw new NotSupportedException(string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_FunctionOperators_IsWithinRelativeInterval_Format_ProviderNotSupported, providerType.Name));
        }

        #endregion

        #region ICustomFunctionOperatorBrowsable Members

        /// <inheritdoc />
        public FunctionCategory Category
        {
            get
            {
                return FunctionCategory.DateTime;
            }
        }

        /// <inheritdoc />
        public string Description
        {
            get { return LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_FunctionOperators_IsWithinRelativeInterval_Description_Message; }
        }

        /// <inheritdoc />
        public bool IsValidOperandCount(int count)
        {
            return count == 3;
        }

        /// <summary>
        /// Built lazily and cached per instance. Indexes 0 to 2 map to DateTime, double? and
        /// double?.
        /// </summary>
        private Dictionary<int, Type> OperandTypes
        {
            get
            {
                if (operandTypes == null)
                {
                    operandTypes = new Dictionary<int, Type>();
                    operandTypes.Add(0, typeof(DateTime));
                    operandTypes.Add(1, typeof(double?));
                    operandTypes.Add(2, typeof(double?));
                }
                return operandTypes;
            }
        }

        /// <inheritdoc />
        public bool IsValidOperandType(int operandIndex, int operandCount, Type type)
        {
            // Any index other than 0 to 2 throws KeyNotFoundException; IsValidOperandCount keeps
            // the count at 3.
            return OperandTypes[operandIndex] == type;
        }

        /// <inheritdoc />
        public int MaxOperandCount => 3;

        /// <inheritdoc />
        public int MinOperandCount => 3;

        #endregion
    }
}
