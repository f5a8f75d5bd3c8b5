// Stands in for DevExpress.Persistent.Base.CurrentUserIdOperator and DevExpress.ExpressApp.SecuritySystem (the criteria
// function CurrentUserId() and the logged-on user and key it reads), written from this project's callers.
using System;
using DevExpress.Data.Filtering;

namespace DevExpress.ExpressApp
{
    /// <summary>The security of the running application: who is logged on.</summary>
    public static partial class SecuritySystem
    {
        /// <summary>Key of the logged-on user; null while nobody is logged on. Set by the host's logon.</summary>
        public static object CurrentUserId { get; set; }

        /// <summary>The logged-on user; null while nobody is logged on. Set by the host's logon.</summary>
        public static object CurrentUser { get; set; }
    }
}

namespace DevExpress.Persistent.Base
{
    /// <summary>The criteria function <c>CurrentUserId()</c>: the key of the logged-on user.</summary>
    public class CurrentUserIdOperator : ICustomFunctionOperator
    {
        public const string OperatorName = "CurrentUserId";

        public string Name => OperatorName;

        public Type ResultType(params Type[] operands) => typeof(object);

        public object Evaluate(params object[] operands) => DevExpress.ExpressApp.SecuritySystem.CurrentUserId;

        /// <summary>Registers the function with the criteria language (once).</summary>
        public static void Register()
        {
            if (CriteriaOperator.GetCustomFunction(OperatorName) == null)
            {
                CriteriaOperator.RegisterCustomFunction(new CurrentUserIdOperator());
            }
        }
    }
}
