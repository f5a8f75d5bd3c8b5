/*
 * Registers a custom criteria function by type; the new() constraint requires a parameterless
 * constructor.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;

namespace VELTETOR.Enterprise.Xpo
{
    public interface ICustomFunctionOperatorRegister
    {
        void RegisterCustomFunction<T>() where T : ICustomFunctionOperator, new();
    }
}
