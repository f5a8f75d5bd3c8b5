using System;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Organization;
using VELTETOR.Enterprise.BusinessModelling.Security;

namespace VELTETOR.Enterprise;

/// <summary>
/// Расширения для объекта <see cref="ICurrentUserProvider"/>
/// </summary>
public static class ICurrentUserProviderExtension
{
    /// <summary>
    /// Возвращает идентификатор текущего пользователя.
    /// </summary>
    /// <remarks>
    /// Возвращает null для незалогиненных в системе.
    /// </remarks>
    public static int? GetCurrentUserId(this ICurrentUserProvider provider)
    {
        var user = provider.GetCurrentUserFromSecurity();
        // Returns null both when nobody is signed in and when the user has no Id.
        return user?.Id;
    }

    /// <summary>
    /// Возвращает имя текущего пользователя.
    /// </summary>
    public static string GetCurrentUsername(this ICurrentUserProvider provider)
    {
        var user = provider.GetCurrentUserFromSecurity();
        return user?.UserName;
    }

    /// <summary>
    /// Возвращает уникальный идентификатор текущего пользователя.
    /// </summary>
    public static Guid? GetCurrentUserGuid(this ICurrentUserProvider provider)
    {
        var user = provider.GetCurrentUserFromSecurity();
        return user?.Guid;
    }

    /// <summary>
    /// Проверяет, является ли текущий пользователь системным.
    /// </summary>
    public static bool HasCurrentUserSystemAccount(this ICurrentUserProvider provider)
    {
        var user = provider.GetCurrentUserFromSecurity();
        if (user == null)
        {
            return false;
        }
        // Only the System account type matches; with no signed-in user the answer is false.
        return user.AccountType == SecurityAccountType.System;
    }

    /// <summary>
    /// Проверяет, является ли текущий пользователь администратором.
    /// </summary>
    public static bool HasCurrentUserAdministratorAccount(this ICurrentUserProvider provider)
    {
        var user = provider.GetCurrentUserFromSecurity();
        if (user == null)
        {
            return false;
        }
        return user.AccountType == SecurityAccountType.Administrator;
    }

    /// <summary>
    /// Проверяет, связан ли текущий пользователь с физическим лицом.
    /// </summary>
    public static bool HasCurrentUserPerson(this ICurrentUserProvider provider)
    {
        // Users whose type does not implement IElrivioUserWithPerson never have a person, so the
        // answer is false for them.
        return provider.GetCurrentUserFromSecurity() is IElrivioUserWithPerson user && user.Person != null;
    }

    /// <summary>
    /// Возвращает физическое лицо, связанное с текущим пользователем.
    /// </summary>
    public static IPerson GetCurrentUserPerson(this ICurrentUserProvider provider)
    {
        return (provider.GetCurrentUserFromSecurity() as IElrivioUserWithPerson)?.Person;
    }

    /// <summary>
    /// Возвращает аудитируемого текущего пользователя
    /// </summary>
    /// <remarks>
    /// В случае, если текущий пользователь подменен, вернет исходного пользователя
    /// </remarks>
    public static IElrivioSecurityUser GetAuditableCurrentUserFromSecurity(this ICurrentUserProvider provider)
    {
        IElrivioSecurityUser currentUser = provider.GetCurrentUserFromSecurity();

        if (currentUser == null)
        {
            return null;
        }
        
        // During impersonation the original user is returned, so audit records name the real user
        // rather than the impersonated one.
        UserImpersonation impersonation = currentUser.GetCurrentImpersonation();
        if (impersonation != null)
        {
            return impersonation.OriginalUser;
        }
        return currentUser;
    }

    /// <summary>
    /// Проверяет, есть ли у текущего пользователя роль с указанным кодом.
    /// </summary>
    public static bool HasCurrentUserRole(this ICurrentUserProvider provider, string roleCode)
    {
        // Only users that implement IElrivioPermissionPolicyUser can hold roles; anyone else, and an
        // anonymous session, gets false.
        return (provider.GetCurrentUserFromSecurity() as IElrivioPermissionPolicyUser)?.HasRole(roleCode) ?? false;
    }
}
