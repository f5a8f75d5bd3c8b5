/*
 * Authenticates "Bearer" requests by hashing the key from the header and looking it up among
 * cached API tokens, reloading that cache once on a miss. When the cached last-use date of a found
 * token differs from today's UTC date, the new date is written to the database. The token's owner
 * is then looked up in the user cache, again with one reload on a miss. Inactive owners count as
 * not found; otherwise the token is attached to the user that is returned.
 */
namespace VELTETOR.Enterprise.WebAPI.Security.Services;

using VELTETOR.Enterprise.Logging;
using VELTETOR.Enterprise.WebAPI.Security.Abstractions;
using VELTETOR.Enterprise.WebAPI.Security.Model;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

using System;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading.Tasks;

public class WebApiBearerAuthenticationService(
    ILogger<WebApiBearerAuthenticationService> logger,
    IElrivioWebApiSecurityConfiguration configuration,
    IUsersRepository usersProvider,
    IApiTokensRepository tokensProvider,
    IElrivioDataLayerFactory dataLayerFactory) : BaseAuthenticationService(logger, configuration) {
    /// <summary>
    /// Static, so the database write is serialized across all instances of this service, not just
    /// within one.
    /// </summary>
    private static readonly object lockObject = new();

    public IUsersRepository UsersRepository { get; set; } = usersProvider;
    public IApiTokensRepository TokensRepository { get; set; } = tokensProvider;
    public IElrivioDataLayerFactory DataLayerFactory { get; } = dataLayerFactory;

    #region implemented members of BaseAuthenticationService

    public override string AuthorizationScheme => "Bearer";

    public override Task<IWebApiUser> AuthenticateUserAsync(HttpContext context, AuthenticationHeaderValue authenticationHeaderValue) {
        var requestApiKey = authenticationHeaderValue.Parameter;
        var hashedTokenValue = FileUtils.GetBase64EncodedHash(requestApiKey);
        // Matching is done on the hash, so only hashed values need to be held in the token cache.
        var token = TokensRepository.Tokens.FirstOrDefault(i => i.Value == hashedTokenValue);

        // Try reload cache
        if(token is null && TokensRepository is VELTETOR.WebAPI.Abstractions.IApiCache cache) {
            if(Logger.IsEnabled(LogLevel.Debug)) {
                Logger.LogDebug(ElrivioLogSections.SECURITY, $"ApiKey {hashedTokenValue} not found in cache, reloading cache.");
            }
            cache.Load();

            token = TokensRepository.Tokens.FirstOrDefault(i => i.Value == hashedTokenValue);
        }

        // if token found in cache or reloaded cache, retrieve user
        IWebApiUser user = null;
        if(token is not null) {
            // Update metadata
            if(token.DateOfLastUse.Date != DateTime.UtcNow.Date) {
                // Write to DB not very often
                lock(lockObject) {
                    using var uowFactory = DataLayerFactory.CreateUnitOfWorkFactory();
                    using IElrivioUnitOfWork uow = uowFactory.CreateUnitOfWork();

                    // The token is re-read by Id in its own unit of work, so the write goes to the
                    // persisted row, not to the cached snapshot.
                    var persistentToken = uow.GetObjectByKey<VELTETOR.Enterprise.BusinessModelling.ApiToken>(token.Id);
                    // A token deleted since the cache was loaded authenticates no one.
                    if(persistentToken is null) {
                        // Returning inside the lock still releases it and disposes the unit of
                        // work and its factory.
                        return Task.FromResult<IWebApiUser>(null);
                    }
                    persistentToken.DateOfLastUse = DateTime.UtcNow.Date;

                    uow.CommitChanges();
                }
            }

            // Try to retrieve user and if not found reload user cache
            user = UsersRepository.Users.FirstOrDefault(i => i.Id == token.OwnerId);
            // The same one-reload-on-miss rule as for tokens applies here, keyed by the token's
            // OwnerId.
            if(user is null && UsersRepository is VELTETOR.WebAPI.Abstractions.IApiCache cacheUsers) {
                if(Logger.IsEnabled(LogLevel.Debug)) {
                    Logger.LogDebug(ElrivioLogSections.SECURITY, $"User {token.OwnerId} not found in cache, reloading cache.");
                }
                cacheUsers.Load();

                user = UsersRepository.Users.FirstOrDefault(i => i.Id == token.OwnerId);
            }
            // Only WebApiUser instances are checked for IsActive; other IWebApiUser
            // implementations pass through unchanged.
            if(user is WebApiUser { IsActive: false }) {
                if(Logger.IsEnabled(LogLevel.Debug)) {
                    Logger.LogDebug(ElrivioLogSections.SECURITY, $"User {token.OwnerId} is not active.");
                }
                user = null;
            }
            if(user is not null) {
                // Attaching the token lets later code see which key authenticated the user.
                user.Token = token;
            }
        } else {
            if(Logger.IsEnabled(LogLevel.Debug)) {
                Logger.LogDebug(ElrivioLogSections.SECURITY, $"ApiKey {hashedTokenValue} not found in cache.");
            }
        }

        return Task.FromResult(user);
    }

    /// <summary>
    /// No further checks are made here; the token lookup and the owner's active state were settled
    /// in AuthenticateUserAsync.
    /// </summary>
    protected override void ValidateUser(HttpContext context, IWebApiUser user, AuthenticationHeaderValue authenticationHeaderValue) {
    }

    #endregion
}
