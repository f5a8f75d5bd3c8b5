/*
 * Adds an extension method that registers this library's current-user recipient Guid operator on
 * any custom function register.
 */
using VELTETOR.Enterprise.Xpo;
using DevExpress.Xpo.DB;
using VELTETOR.Enterprise.Persistent.Impl.FunctionOperators;

namespace VELTETOR.Enterprise.Persistent.Impl;

static class FunctionOperatorRegisterExtension {
    public static void RegisterEsentPersistentImplFunctionOperators(this ICustomFunctionOperatorRegister register) {
        register.RegisterCustomFunction<CurrentUserRecipientGuidOperator>();
    }
}
