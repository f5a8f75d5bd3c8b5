/*
 * Issues API tokens to users who log on with a user name and password, through SSO, or with a
 * forced password change, and deletes a token on log off. Each logon path authenticates through
 * AuthenticateUserAsync, which logs the user in and out of the unit-of-work factory under a static
 * lock only to learn the user id. It then loads the PermissionPolicyUser in its own unit of work,
 * lets the security configuration validate it, and creates the token with GenerateApiToken before
 * committing. Logoff finds the stored token by hashing the presented bearer value and resets the
 * token repository's cache when that repository supports one.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Logging;
using VELTETOR.Enterprise.Persistent.Impl.Security;
using VELTETOR.Enterprise.WebAPI.Security.Abstractions;
using VELTETOR.Enterprise.WebAPI.Security.Exceptions;
using VELTETOR.Enterprise.WebAPI.Security.Model;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.WebAPI;
using VELTETOR.WebAPI.Abstractions;
using VELTETOR.WebAPI.Exceptions;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Net;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace VELTETOR.Enterprise.WebAPI.Security.Controllers;

/// <summary>
/// The whole controller is gated by the AuthenticationOperationsFeature switch, and
/// SecurityInfoController.AuthenticationOperationsStatus reports the state of that switch through
/// ApiFeatures.
/// </summary>
[ApiController]
[ApiFeatureActivator(SecurityApiConstants.AuthenticationOperationsFeature)]
public class AuthenticationOperationsController : ControllerBase, IDisposable
{
    private ILogger<AuthenticationOperationsController> Logger { get; init; }
    private IConfiguration Configuration { get; set; }
    private IApiTokensRepository ApiTokensRepository { get; set; }
    private IUsersRepository UsersRepository { get; }
    private IElrivioWebApiSecurityConfiguration SecurityConfiguration { get; set; }
    /// <summary>
    /// Serves two roles: it creates units of work, and AuthenticateUserAsync uses it to log a user
    /// in and out to read that user's id.
    /// </summary>
    private Xpo.IUnitOfWorkFactory UnitOfWorkFactory { get; }

    public AuthenticationOperationsController(IConfiguration configuration,
                                                IElrivioWebApiSecurityConfiguration webApiSecurityConfiguration,
                                                ILogger<AuthenticationOperationsController> logger,
                                                IApiTokensRepository tokensRepository,
                                                IUsersRepository usersRepository,
                                                Xpo.IUnitOfWorkFactory unitOfWorkFactory)
    {
        Configuration = configuration;
        Logger = logger;
        SecurityConfiguration = webApiSecurityConfiguration;
        UnitOfWorkFactory = unitOfWorkFactory;
        ApiTokensRepository = tokensRepository;
        UsersRepository = usersRepository;
    }

    [HttpPost("security/LogonSSO")]
    public async Task<IActionResult> LogonSSO()
    {
        using IElrivioUnitOfWork unitOfWork = UnitOfWorkFactory.CreateUnitOfWork();
        // The user name comes from the identity that the request's authentication already
        // established, and an empty string is passed as the password.
        Nullable<int> userId = await AuthenticateUserAsync(UnitOfWorkFactory, User.Identity.Name, string.Empty);
        // A user not found in this unit of work is rejected with the same generic unauthorized
        // error that the other logon paths use.
        PermissionPolicyUser user = unitOfWork.GetObjectByIdentifier<PermissionPolicyUser>(userId); if (user is null)
        {
            throw new UnauthorizedLoginException("Attempted to perform an unauthorized operation.", "unauthorized");
        }
        // Runs before any token is generated, so anything it throws ends the request before
        // CommitChanges is reached.
        SecurityConfiguration.ValidateUserOnSsoLogon(HttpContext, UsersRepository.UserToWebApiUser(user));
        IAuthenticationConfiguration configuration = await SystemSetup.GetAuthenticationConfigurationAsync(unitOfWork);
        // Example identifier: user "admin" becomes "SSO-admin-" followed by the simplified ISO
        // form of the current UTC time, and GenerateApiToken then appends the remote IP address.
        string apiToken = GenerateApiToken(unitOfWork, configuration, user.Id, $"SSO-{user.UserName}-{DateTimeUtils.ToSimplifiedIsoString(DateTime.UtcNow)}");
        // Only the plain token value goes back to the caller; Logoff later finds the stored token
        // by hashing that value.
        unitOfWork.CommitChanges();
        return Ok(new { apiToken });
    }

    [HttpPost("security/Logon")]
    [Microsoft.AspNetCore.Authorization.AllowAnonymous]
    public async Task<IActionResult> Logon([FromBody] LogonRequest logonRequest)
    {
        // Authentication happens before the unit of work exists. A failed logon yields null
        // instead of an exception, and the check below handles it.
        Nullable<int> userId = await AuthenticateUserAsync(UnitOfWorkFactory, logonRequest.Username, logonRequest.Password);
        using IElrivioUnitOfWork unitOfWork = UnitOfWorkFactory.CreateUnitOfWork();

        if (userId.HasValue == false)
        {
            throw new UnauthorizedLoginException("Attempted to perform an unauthorized operation.", "unauthorized");
        }
        PermissionPolicyUser user = unitOfWork.GetObjectByIdentifier<PermissionPolicyUser>(userId); if (user is null)
        {
            throw new UnauthorizedLoginException("Attempted to perform an unauthorized operation.", "unauthorized");
        }
        // Null is passed for the header because this path takes its credentials from the request
        // body, not from an Authorization header.
        SecurityConfiguration.ValidateUserOnLogon(HttpContext, UsersRepository.UserToWebApiUser(user), null);

        // A user flagged to change the password gets status 412 and no token, and must call
        // LogonWithPasswordChange, which clears the flag.
        if (user.ChangePasswordOnFirstLogon)
        {
            return new ContentResult()
            {
                Content = $"Password change required for user '{user.Name}'. Please, use {nameof(LogonWithPasswordChange)} method.",
                StatusCode = (int)HttpStatusCode.PreconditionFailed
            };
        }
        IAuthenticationConfiguration configuration = await SystemSetup.GetAuthenticationConfigurationAsync(unitOfWork);
        // Identifier may be blank, and GenerateApiToken then substitutes "ApiToken" before
        // appending the IP address.
        string apiToken = GenerateApiToken(unitOfWork, configuration, user.Id, logonRequest.Identifier);
        unitOfWork.CommitChanges();

        return Ok(new { apiToken });
    }

    [HttpPost("security/LogonWithPasswordChange")]
    [Microsoft.AspNetCore.Authorization.AllowAnonymous]
    public async Task<IActionResult> LogonWithPasswordChange([FromBody] ChangePasswordLogonRequest changePasswordLogonRequest)
    {
        // The current password is verified first, and the endpoint never checks
        // ChangePasswordOnFirstLogon, so it also works for users who are not flagged.
        Nullable<int> userId = await AuthenticateUserAsync(UnitOfWorkFactory, changePasswordLogonRequest.Username, changePasswordLogonRequest.Password);
        using IElrivioUnitOfWork unitOfWork = UnitOfWorkFactory.CreateUnitOfWork();

        if (userId.HasValue == false)
        {
            throw new UnauthorizedLoginException("Attempted to perform an unauthorized operation.", "unauthorized");
        }
        PermissionPolicyUser user = unitOfWork.GetObjectByIdentifier<PermissionPolicyUser>(userId) ?? throw new UnauthorizedLoginException("Attempted to perform an unauthorized operation.", "unauthorized");
        SecurityConfiguration.ValidateUserOnLogon(HttpContext, UsersRepository.UserToWebApiUser(user), null);

        // The validator is told this is a password change, and any reported error aborts the
        // request before the password is set.
        var validationErrors = ElrivioPasswordValidator.Validate(user, changePasswordLogonRequest.NewPassword, changingPassword: true);

        if (validationErrors.Count > 0)
        {
            throw WebApiPasswordPolicyViolationException.Create(null);
        }
        // The new password, the cleared flag and the new token are all persisted by the single
        // CommitChanges, so a failure before that point leaves the old password in place.
        user.SetPassword(changePasswordLogonRequest.NewPassword);
        user.ChangePasswordOnFirstLogon = false;
        IAuthenticationConfiguration configuration = await SystemSetup.GetAuthenticationConfigurationAsync(unitOfWork);
        var apiToken = GenerateApiToken(unitOfWork, configuration, user.Id, changePasswordLogonRequest.Identifier);
        unitOfWork.CommitChanges();

        return Ok(new { apiToken });
    }

    [HttpPost("security/Logoff")]
    public IActionResult Logoff()
    {
        var authHeader = AuthenticationHeaderValue.Parse(HttpContext.Request.Headers["Authorization"]);

        // The scheme comparison is case-sensitive, so only the exact text "Bearer" passes.
        if (authHeader.Scheme != "Bearer")
        {
            throw new WebApiException("Logoff is available only for a Bearer authentication!", HttpStatusCode.BadRequest);
        }
        // Tokens are matched by the Base64-encoded hash of the presented value, which is the form
        // stored in HashedValue.
        var hashedTokenValue = FileUtils.GetBase64EncodedHash(authHeader.Parameter);
        using IElrivioUnitOfWork unitOfWork = UnitOfWorkFactory.CreateUnitOfWork();
        var token = new ElrivioXPQuery<ApiToken>(unitOfWork)
                              .FirstOrDefault(i => i.HashedValue == hashedTokenValue);
        unitOfWork.Delete(token);
        unitOfWork.CommitChanges();
        // A cached token list would otherwise still hold the deleted token, so the cache is reset
        // whenever the repository implements IApiCache.
        if (ApiTokensRepository is IApiCache cacheable)
        {
            cacheable.ResetCache();
        }

        return Ok(new { message = "User logged off." });
    }

    /// <summary>
    /// The work runs synchronously and its result is wrapped in a completed task. Any exception,
    /// including one from a wrong password, is logged as a security warning and yields null.
    /// </summary>
    private Task<int?> AuthenticateUserAsync(IUnitOfWorkFactory uowfactory, string username, string password)
    {
        // Login, reading the id and logout all go through the current-user state of the one
        // factory. The static lock stops concurrent logons from interleaving those three steps.
        lock (_lock)
        {
            int? userId = null;

            try
            {
                UnitOfWorkFactory
                    .LoginUser(username, password, DifferentUserLoggedAction.Accept);
                userId = UnitOfWorkFactory.GetCurrentUserId();
                // Logging out right after reading the id keeps the factory from staying logged in
                // as this user.
                UnitOfWorkFactory.LogoutUser();
            }
            catch (Exception ex)
            {
                Logger.LogWarning(ElrivioLogSections.SECURITY, ex, null);
            }
            return Task.FromResult(userId);
        }
    }

    /// <summary>
    /// Rejects a null configuration or userId, replaces a blank identifier with "ApiToken", appends
    /// the remote IP address, and returns only the plain token value while the other tuple element
    /// is discarded. Example: a blank identifier from a client with a known address becomes
    /// "ApiToken-" followed by that address.
    /// </summary>
    private string GenerateApiToken(IElrivioUnitOfWork unitOfWork, IAuthenticationConfiguration configuration, int? userId, string identifier)
    {
        ElrivioArgumentException.ThrowIfNull(configuration, "configuration");
        ElrivioArgumentException.ThrowIfNull(userId, "userId");
        identifier = string.IsNullOrWhiteSpace(identifier) ? "ApiToken" : identifier;
        var (_, plainTokenValue) = ApiToken.GenerateApiToken(unitOfWork, configuration, userId, TryToAppendIpAddressToIdentifier(identifier, Request));
        return plainTokenValue;

    }

    /// <summary>
    /// Example: the identifier "mobile" from a client with a known remote address becomes "mobile-"
    /// followed by that address. With no remote address, the identifier comes back unchanged, and a
    /// blank identifier takes the address alone.
    /// </summary>
    private static string TryToAppendIpAddressToIdentifier(string identifier, HttpRequest request)
    {
        string remoteIpAddress = request.HttpContext.Connection.RemoteIpAddress?.ToString();

        if (!string.IsNullOrWhiteSpace(remoteIpAddress))
        {
            if (!string.IsNullOrWhiteSpace(identifier))
            {
                identifier = $"{identifier}-{remoteIpAddress}";
            }
            else
            {
                identifier = remoteIpAddress;
            }
        }
        return identifier;
    }

    private bool IsDisposed { get; set; } = false;

    /// <summary>
    /// Only marks the instance as disposed and suppresses finalization; it releases no resources of
    /// its own.
    /// </summary>
    public void Dispose()
    {
        if (!IsDisposed)
        {
            GC.SuppressFinalize(this);
            IsDisposed = true;
        }
    }

    /// <summary>
    /// Static, so logons are serialized across every controller instance, not just within one
    /// request.
    /// </summary>
    private static readonly object _lock = new object();
}
