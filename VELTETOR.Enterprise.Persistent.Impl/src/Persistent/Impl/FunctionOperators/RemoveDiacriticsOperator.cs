/*
 * Criteria function RemoveDiacritics(text). In memory it strips diacritics with
 * StringUtils.StripDiacritics. For PostgreSQL providers, Format emits an unaccent call so the same
 * criteria can run in SQL, and any other provider makes Format throw NotSupportedException. The
 * static constructor creates the single instance and registers it with CriteriaOperator if the
 * name is free.
 */
namespace VELTETOR.Enterprise.Persistent.Impl.FunctionOperators
{
    using System;

    using DevExpress.Data.Filtering;
    using DevExpress.ExpressApp.SystemModule;
    using DevExpress.Xpo.DB;

    using VELTETOR.Utils;

    /// <summary>
    /// Represents an instance that removes diacritics from a string.
    /// </summary>
    public sealed class RemoveDiacriticsOperator : ICustomFunctionOperator, ICustomFunctionOperatorFormattable
    {
        public const string OperatorName = "RemoveDiacritics";

        private static readonly RemoveDiacriticsOperator instance;

        /// <inheritdoc cref="ICustomFunctionOperator.Evaluate"/>
        object ICustomFunctionOperator.Evaluate(params object[] operands)
        {
            // A non-string operand becomes null through the as cast and is returned as null.
            string text = operands[0] as string;
            // Null, empty or whitespace-only text is returned unchanged without calling
            // StripDiacritics.
            if (string.IsNullOrWhiteSpace(text))
            {
                return text;
            }

            return StringUtils.StripDiacritics(text);
        }

        /// <inheritdoc cref="ICustomFunctionOperatorFormattable.Format"/>
        public string Format(Type providerType, params string[] operands)
        {
            if (typeof(PostgreSqlConnectionProvider).IsAssignableFrom(providerType))
            {
                var result = string.Empty;

                // Operands arrive here as SQL text. When the first one is the text null, in any
                // letter case, no unaccent call is written and the empty result is returned.
                if (!this.IsNullOperand(operands[0]))
                {
                    // For example, operand t.Name gives " unaccent(t.Name)", with a leading space.
                    result = string.Format(" unaccent({0})", operands[0]);
                }

                return result;
            }

            throw new NotSupportedException(providerType.Name + " is not supported in RemoveDiacritics operator !");
        }

        private bool IsNullOperand(string operand)
        {
            return operand.ToString().Equals("null", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <inheritdoc cref="ICustomFunctionOperator.Name"/>
        string ICustomFunctionOperator.Name => OperatorName;

        /// <inheritdoc cref="ICustomFunctionOperator.ResultType"/>
        Type ICustomFunctionOperator.ResultType(params Type[] operands) => typeof(string);

        public static void Register()
        {
            // Reading instance runs the static constructor first, so the value passed here is the
            // one created there.
            CustomFunctionOperatorHelper.Register(instance);
        }

        /// <summary>
        /// Initializes the <see cref="RemoveDiacriticsOperator"/> class.
        /// </summary>
        static RemoveDiacriticsOperator()
        {
            instance = new RemoveDiacriticsOperator();

            if (CriteriaOperator.GetCustomFunction(OperatorName) == null)
            {
                CriteriaOperator.RegisterCustomFunction(instance);
            }
        }
    }
}
