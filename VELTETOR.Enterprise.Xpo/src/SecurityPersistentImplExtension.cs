/*
 * Makes an in-memory user from a security user by copying nine of its properties into a new
 * SecurityUserInMemory or a subtype of it.
 */
using System;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise;

public static class SecurityPersistentImplExtension
{
    public static SecurityUserInMemory ToInMemoryUser(this IElrivioSecurityUser user)
    {
        return user.ToInMemoryUser<SecurityUserInMemory>();
    }
    /// <summary>
    /// The new() constraint lets a subtype be created here; any extra properties of that subtype
    /// keep their defaults, because only the base properties are copied.
    /// </summary>
    public static T ToInMemoryUser<T>(this IElrivioSecurityUser user)
        where T : SecurityUserInMemory, new()
    {
        var inMemoryUser = new T();
        inMemoryUser.AccountType = user.AccountType;
        inMemoryUser.Language = user.Language;
        inMemoryUser.Guid = user.Guid;
        inMemoryUser.Id = user.Id;
        inMemoryUser.IsActive = user.IsActive;
        inMemoryUser.NotificationAboutMyChangesEnabled = user.NotificationAboutMyChangesEnabled;
        inMemoryUser.NotificationRecipientGuid = user.NotificationRecipientGuid;
        inMemoryUser.UserName = user.UserName;
        inMemoryUser.Name = user.Name;
        return inMemoryUser;
    }
}
