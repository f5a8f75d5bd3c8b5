/*
 * Turns each persistent user handed over by the base repository into an ApiUser. It copies the
 * identity, password, notification and account fields, so authentication works with a plain object
 * instead of the persistent one.
 */
using VELTETOR.Enterprise.Security;
using VELTETOR.Enterprise.WebAPI.Security.Providers;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.WebAPI.Exceptions;
using Microsoft.Extensions.Logging;
using DevExpress.Data.Filtering;
using VELTETOR.BOMES.Interoperability.WebApi.DataTransferModel;
using VELTETOR.Enterprise.WebAPI.Security.Abstractions;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.BOMES.Persistent;

namespace VELTETOR.BOMES.Interoperability.WebApi.Providers;

/// <summary>
/// Provider of users for the WebAPI system.
/// I.e. source of users for Basic and JWT authentication, but NOT for "VELTETOR HTTP Authentication".
/// </summary>
public class ApiUsersRepository : ElrivioApiUsersRepository
{
    public ApiUsersRepository(ILogger<ElrivioApiUsersRepository> logger, IElrivioDataLayerFactory dataLayerFactory) : base(logger, dataLayerFactory)
    {
    }

    public override IWebApiUser UserToWebApiUser(PermissionPolicyUser user)
    {
        // The cast throws InvalidCastException for any PermissionPolicyUser that is not a User.
        var userElrivio = (User)user;

        var apiUser = new DataTransferModel.ApiUser(user.UserName)
        {
            Id = user.Id,
            Guid = user.Guid,
            UserPrincipalName = user.UserPrincipalName,
            IsLDAPUser = user.IsLDAPUser,
            StoredPassword = user.GetEncryptedPassword(),
            IdOriginal = user.IdOriginal,
            Name = user.Name,
            NotificationRecipientGuid = user.NotificationRecipientGuid,
            NotificationAboutMyChangesEnabled = user.IsNotificationAboutMyChangesEnabled,
            AccountType = user.AccountType,
            IsActive = user.IsActive,
            UserName = user.UserName
        };

        return apiUser;
    }
}
