// Stands in for DevExpress.ExpressApp.SystemModule (the XAF system module's UI-neutral types: ModificationsHandlingMode,
// CustomFunctionOperatorHelper), written from this project's callers.
using DevExpress.Data.Filtering;

namespace DevExpress.ExpressApp.SystemModule
{
    /// <summary>What happens to unsaved changes when a view closes: the user is asked, they are committed, or dropped.</summary>
    public enum ModificationsHandlingMode
    {
        Confirmation,
        AutoCommit,
        AutoRollback
    }

    public static class CustomFunctionOperatorHelper
    {
        /// <summary>Registers the function with the criteria language, unless a function of its name is registered.</summary>
        public static void Register(ICustomFunctionOperator customFunction)
        {
            if (CriteriaOperator.GetCustomFunction(customFunction.Name) == null)
            {
                CriteriaOperator.RegisterCustomFunction(customFunction);
            }
        }
    }
}
