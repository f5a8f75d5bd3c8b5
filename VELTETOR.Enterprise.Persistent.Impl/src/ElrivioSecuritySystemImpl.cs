/*
 * Loads the logged-in user record from the database through an IElrivioDataAccessor, using either
 * the current user id or the id of the auditable user reported by security. Both generic methods
 * share one flow. A missing or non-positive id returns null or throws, and a valid id is looked up
 * as T, where a missing row returns null or throws depending on throwExceptionIfUserNotFound.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo;
using System;

namespace VELTETOR.Enterprise;

public static class ElrivioSecuritySystemImpl
{
    /// <summary>
    /// A non-generic shortcut that loads the user as PermissionPolicyUser.
    /// </summary>
    public static PermissionPolicyUser? GetCurrentUserFromDatabase(this IElrivioDataAccessor accessor, bool throwExceptionIfUserNotFound = false)
        => accessor.GetCurrentUserFromDatabase<PermissionPolicyUser>(throwExceptionIfUserNotFound);
    public static T? GetCurrentUserFromDatabase<T>(this IElrivioDataAccessor accessor, bool throwExceptionIfUserNotFound = false) where T : PermissionPolicyUser
    {
        var userId = accessor.GetCurrentUserId();
        // The id is nullable, so a null id makes this lifted comparison false and is treated like
        // an id of zero or below.
        if (userId > 0)
        {
            var user = accessor.GetObjectByIdentifier<T>(userId.Value);
            if (user == null && throwExceptionIfUserNotFound)
            {
                throw new InvalidOperationException($"Currently logged user with id {userId.Value} was not found in the database!");
            }
            return user;
        }
        if (throwExceptionIfUserNotFound)
        {
            throw new InvalidOperationException($"There is not logged user for current Session!");
        }
        return null;
    }

    public static T? GetAuditableCurrentUserFromDatabase<T>(this IElrivioDataAccessor accessor, bool throwExceptionIfUserNotFound = false) where T : PermissionPolicyUser
    {
        // The null-conditional access leaves the id null when security reports no auditable user,
        // and that null then takes the no-user branch below.
        var userId = accessor.GetAuditableCurrentUserFromSecurity()?.Id;
        if (userId > 0)
        {
            var user = accessor.GetObjectByIdentifier<T>(userId.Value);
            if (user == null && throwExceptionIfUserNotFound)
            {
                throw new InvalidOperationException($"Currently logged user with id {userId.Value} was not found in the database!");
            }
            return user;
        }
        if (throwExceptionIfUserNotFound)
        {
            throw new InvalidOperationException($"There is not logged user for current Session!"); ;
        }
        return null;
    }
}
