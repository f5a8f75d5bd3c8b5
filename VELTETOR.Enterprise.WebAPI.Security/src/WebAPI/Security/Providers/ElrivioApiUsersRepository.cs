/*
 * Caches every persisted PermissionPolicyUser as a WebApiUser. The users are read through an
 * XPQuery on a session that is disposed once loading ends. Inactive users are kept in the cache;
 * the bearer authentication service filters them out when it looks up a token's owner.
 */
namespace VELTETOR.Enterprise.WebAPI.Security.Providers;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.WebAPI.Security.Abstractions;
using VELTETOR.Enterprise.WebAPI.Security.Model;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.WebAPI.Caching;

using Microsoft.Extensions.Logging;

using System.Linq;

public class ElrivioApiUsersRepository(
        ILogger<ElrivioApiUsersRepository> logger,
        IElrivioDataLayerFactory dataLayerFactory
    ) : ApiCache(logger), IUsersRepository {
    public IWebApiUser[] Users {
        get => GetValue<IWebApiUser[]>();
        set => SetValue(value);
    }

    public IElrivioDataLayerFactory DataLayerFactory { get; } = dataLayerFactory;

    #region overrides
    public override void LoadCacheData() {
        // Load users from data source
        using var uowFactory = DataLayerFactory.CreateUnitOfWorkFactory();
        using IElrivioSession session = uowFactory.CreateSession();

        var xpQuery = new ElrivioXPQuery<VELTETOR.Enterprise.BusinessModelling.PermissionPolicyUser>(session);

        // ToList materializes the query while the session is still open; the mapping then runs in
        // memory, and ToArray stores a fixed array as the cached value.
        Users = xpQuery
            .ToList()
            .Select(UserToWebApiUser)
            .ToArray();
    }
    #endregion

    /// <summary>
    /// Virtual, so a subclass can map extra fields. StoredPassword is copied into the cache;
    /// WebApiUser.Copy is what strips it from a copy of a user.
    /// </summary>
    public virtual IWebApiUser UserToWebApiUser(VELTETOR.Enterprise.BusinessModelling.PermissionPolicyUser user) => new WebApiUser() {
        Id = user.Id,
        IdOriginal = user.IdOriginal,
        UserPrincipalName = user.UserPrincipalName,
        UserName = user.UserName,
        StoredPassword = user.StoredPassword,
        IsActive = user.IsActive,
        AccountType = user.AccountType,
        Language = user.Language,
        RegionalFormat = user.RegionalFormat,
        IsLDAPUser = user.IsLDAPUser,
        Guid = user.Guid,
        Name = user.Name,
        NotificationAboutMyChangesEnabled = user.IsNotificationAboutMyChangesEnabled,
        NotificationRecipientGuid = user.NotificationRecipientGuid,
    };
}
