/*
 * Lets criteria call functions about the current user. Visit replaces each recognized function
 * call with a constant computed from GetCurrentUser() and hands any other operator to the base
 * patcher. With no current user, the Guid functions yield null constants and the comparisons yield
 * false.
 */
using DevExpress.Data.Filtering;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo;
// ReSharper disable once CheckNamespace

namespace VELTETOR.Enterprise.Persistent.Impl.Security.Patcher;

/// <summary>Patcher with added support for current user functions.</summary>
public class ElrivioCriteriaOperatorPatcher(IElrivioSecurityUser currentUser) : XpoCriteriaPatcher(currentUser)
{
    protected override CriteriaOperator Visit(FunctionOperator theOperator)
    {
        if (IsOperand(theOperator, "CurrentUserGuid", 1))
        {
            return new ConstantValue(GetCurrentUser()?.Guid);
        }

        if (IsOperand(theOperator, "CurrentUserRecipientGuid", 1))
        {
            return new ConstantValue(GetCurrentUser()?.NotificationRecipientGuid);
        }

        if (IsOperand(theOperator, "IsCurrentUserAdministrative", 1))
        {
            // True only for Service accounts, not for Admin.
            return new ConstantValue(GetCurrentUser()?.AccountType == SecurityAccountType.Service);
        }

        if (IsOperand(theOperator, "IsCurrentUserAdministrator", 1))
        {
            // Relies on the enum order: Admin and any value declared above it count as
            // administrators.
            return new ConstantValue(GetCurrentUser()?.AccountType >= SecurityAccountType.Admin);
        }

        if (IsOperand(theOperator, "IsCurrentUserInRoleByCode", 2))
        {
            // Only a constant role code is resolved here; any other second operand falls through
            // to base.Visit unchanged.
            var preferredRoleCriteria = theOperator.Operands[1] as ConstantValue;
            if (preferredRoleCriteria != null)
            {
                // A user that does not implement IElrivioPermissionPolicyUser gives false.
                return new ConstantValue((GetCurrentUser() as IElrivioPermissionPolicyUser)?.HasRole(((OperandValue)preferredRoleCriteria).Value as string) == true);
            }
        }

        return base.Visit(theOperator);
    }
}
