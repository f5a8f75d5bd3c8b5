/*
 * Criteria function IsCurrentUserInRoleByCode(code) that asks the static CurrentUser whether it
 * has the given role. It is evaluated in memory, or folded into a LINQ constant when its argument
 * is a constant. Registration follows the same pattern as the other operators: the static
 * constructor registers with CriteriaOperator, and Register registers with XAF.
 */
namespace VELTETOR.Enterprise.Persistent.Impl.FunctionOperators
{
    using System;
    using System.ComponentModel;
    using System.Linq.Expressions;
    using DevExpress.Data.Filtering;
    using DevExpress.Data.Linq;
    using DevExpress.ExpressApp.SystemModule;
    using VELTETOR.Enterprise.BusinessModelling.Security;

    public class IsCurrentUserInRoleByCodeOperator : ICustomFunctionOperatorConvertibleToExpression
    {
        public const string OperatorName = "IsCurrentUserInRoleByCode";

        /// <summary>
        /// While this is null, every evaluation returns false instead of checking roles.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IElrivioPermissionPolicyUser CurrentUser { get; set; }

        private static readonly IsCurrentUserInRoleByCodeOperator instance; // prevent the instance from garbage collection
        static IsCurrentUserInRoleByCodeOperator()
        {
            instance = new IsCurrentUserInRoleByCodeOperator();
            if (CriteriaOperator.GetCustomFunction(OperatorName) == null)
            {
                CriteriaOperator.RegisterCustomFunction(instance);
            }
        }

        public static void Register()
        {
            CustomFunctionOperatorHelper.Register(instance);
        }

        public object Evaluate(params object[] operands)
        {
            ArgumentNullException.ThrowIfNull(operands, nameof(operands));

            // Exactly one operand is accepted, the role code. Any other count throws.
            if (operands.Length != 1)
            {
                throw new ArgumentException("Operands length must be 1!");
            }

            if (CurrentUser == null)
            {
                return false;
            }

            // Convert.ToString turns a null operand into an empty string and a non-string code
            // into its text before HasRole is asked.
            var roleCode = Convert.ToString(operands[0]);
            return CurrentUser.HasRole(roleCode);
        }

        public string Name => OperatorName;

        public Type ResultType(params Type[] operands)
        {
            return typeof(bool);
        }

        Expression ICustomFunctionOperatorConvertibleToExpression.Convert(ICriteriaToExpressionConverter converter, params Expression[] operands)
        {
            // Only a constant operand can be folded. The role check runs here, against CurrentUser
            // at conversion time, and its bool becomes a constant in the expression tree. Any
            // non-constant or missing operand throws.
            if (operands != null && operands.Length == 1 && operands[0] is ConstantExpression)
            {
                var operandValue = ((ConstantExpression)operands[0]).Value;
                return Expression.Constant(this.Evaluate(operandValue));
            }
            else
            {
                throw new ArgumentException("Can be only one operand that is of type ConstatExpression!");
            }
        }
    }
}
