/*
 * Criteria function IsCurrentUserAdministrative() that returns a static flag set from outside the
 * criteria. The static constructor creates one shared instance and registers it with
 * CriteriaOperator unless the name is already taken. Register then passes that instance to XAF's
 * CustomFunctionOperatorHelper.
 */
namespace VELTETOR.Enterprise.Persistent.Impl.FunctionOperators
{
    using System;
    using System.ComponentModel;
    using DevExpress.Data.Filtering;
    using DevExpress.ExpressApp.SystemModule;

    public class IsCurrentUserAdministrativeOperator : ICustomFunctionOperator
    {
        public const string OperatorName = "IsCurrentUserAdministrative";

        /// <summary>
        /// Static, so every evaluation in the process reads the same value until it is set again.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool IsCurrentUserAdministrative { get; set; }

        private static readonly IsCurrentUserAdministrativeOperator instance; // prevent the instance from garbage collection
        static IsCurrentUserAdministrativeOperator()
        {
            instance = new IsCurrentUserAdministrativeOperator();
            // Skipping a name that is already registered avoids registering the same function
            // twice.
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
            return IsCurrentUserAdministrative;
        }

        public string Name => OperatorName;

        public Type ResultType(params Type[] operands)
        {
            return typeof(bool);
        }
    }
}
