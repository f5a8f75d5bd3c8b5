/*
 * Builds a DevExpress filter that limits records to those the current user may see. With no user
 * the filter matches nothing, and account types at or above Admin match everything. Anyone else
 * sees records they own, public records, and shared records linked to them directly or through a
 * role.
 */
namespace VELTETOR.Enterprise.BusinessModelling;

using DevExpress.Data.Filtering;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Utils;

public static class ElrivioVisibilityHelper
{
    public static CriteriaOperator ComposeCriteriaForCurrentUser(ICurrentUserProvider provider,
        string? propertyPath = null)
    {
        IElrivioSecurityUser? user = provider.GetCurrentUserFromSecurity();
        
        if (user == null)
        {
            return CriteriaOperator.Parse("False");
        }
        
        if (user.AccountType >= SecurityAccountType.Admin)
        {
            return CriteriaOperator.Parse("True");
        }

        propertyPath = propertyPath.TrimToNull();
        
        // A path such as "Order" becomes "Order.", giving "Order.ObjectOwner.Id"; a null path
        // leaves bare field names.
        if (!string.IsNullOrWhiteSpace(propertyPath) && propertyPath[^1] != '.')
        {
            propertyPath += ".";
        }
        
        CriteriaOperator isOwnerCriteria = new BinaryOperator(propertyPath + "ObjectOwner.Id", user.Id, BinaryOperatorType.Equal);
        CriteriaOperator isPublicCriteria = new BinaryOperator(propertyPath + "VisibilityMode", (byte)ElrivioVisibilityMode.Public, BinaryOperatorType.Equal);
        CriteriaOperator isSelectedCriteria = new BinaryOperator(propertyPath + "VisibilityMode", (byte)ElrivioVisibilityMode.Shared, BinaryOperatorType.Equal);
        // Both ? placeholders take user.Id in order; the bracketed collection condition holds when
        // any link matches.
        CriteriaOperator isSelectedAndSelectedCriteria = CriteriaOperator.Parse(
            $"{propertyPath}VisibilityLinks[User.Id = ?" +
            $"   OR (Role IS NOT NULL AND Role.UserToRoleLinks[User.Id = ?])]",
            user.Id, user.Id);
        
        CriteriaOperator result = CriteriaOperator.Or(isOwnerCriteria, 
            isPublicCriteria, CriteriaOperator.And(isSelectedCriteria, isSelectedAndSelectedCriteria));
        
        return result;
    }
}
