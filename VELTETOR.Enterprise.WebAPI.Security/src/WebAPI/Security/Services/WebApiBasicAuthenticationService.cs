/*
 * Authenticates Basic credentials against an in-memory user list: it decodes the header, makes
 * sure the users repository has loaded its cache, finds the user by case-insensitive name and
 * validates it. Validation adds to the base checks a ban on LDAP users and a comparison against
 * the stored password. ResetCache clears the repository cache so a later request reloads users.
 * The lookup path relies on the repository also implementing IApiCache.
 */
using DevExpress.ExpressApp.Security;
using VELTETOR.Enterprise.WebAPI.Security.Abstractions;
using VELTETOR.Enterprise.WebAPI.Security.Exceptions;
using VELTETOR.Enterprise.WebAPI.Security.Model;
using VELTETOR.Enterprise.WebAPI.Security.Providers;
using VELTETOR.Enterprise.WebAPI.Security.Utils;
using VELTETOR.WebAPI.Abstractions;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace VELTETOR.Enterprise.WebAPI.Security.Services
{
    public class WebApiBasicAuthenticationService : BaseAuthenticationService
    {
        public IUsersRepository UsersRepository { get; set; }
        public WebApiBasicAuthenticationService(ILogger<WebApiBasicAuthenticationService> logger, IElrivioWebApiSecurityConfiguration configuration, IUsersRepository usersProvider)
            : base(logger, configuration)
        {
            UsersRepository = usersProvider;
        }

        public override string AuthorizationScheme => "Basic";

        public override Task<IWebApiUser> AuthenticateUserAsync(HttpContext context, AuthenticationHeaderValue authenticationHeaderValue)
        {
            // Decoding comes first, so a blank header parameter throws ArgumentException, and
            // invalid Base64 a FormatException, before any repository access.
            var credentials = new BasicAuthCredentials(authenticationHeaderValue.Parameter);
            var cachedProvider = UsersRepository as IApiCache;
            // The cache is loaded only when it holds no data under the key Users.
            if (!cachedProvider.HasCachedData(nameof(ElrivioApiUsersRepository.Users)))
            {
                if (Logger.IsEnabled(LogLevel.Trace))
                    Logger.LogTrace($"UsersRepository:Loading data");
                cachedProvider.Load();
                if (Logger.IsEnabled(LogLevel.Trace))
                    Logger.LogTrace($"UsersRepository: {UsersRepository?.Users?.Length ?? 0} users loaded.");
            }
            var repositoryUsers = UsersRepository.Users?.ToList();
            // A second load is tried only when the user list is still null and the cache still
            // reports no Users data.
            if (repositoryUsers == null && !cachedProvider.HasCachedData(nameof(ElrivioApiUsersRepository.Users)))
            {
                if (Logger.IsEnabled(LogLevel.Trace))
                    Logger.LogTrace($"UsersRepository:Empty cache, loading data");
                cachedProvider.Load();
                if (Logger.IsEnabled(LogLevel.Trace))
                    Logger.LogTrace($"UsersRepository: {UsersRepository?.Users?.Length ?? 0} users loaded.");
                repositoryUsers = UsersRepository.Users?.ToList();
            }
            if (Logger.IsEnabled(LogLevel.Trace))
                Logger.LogTrace(repositoryUsers == null || repositoryUsers.Count == 0 ? "Empty users repository." : $"There are {repositoryUsers.Count} users in repository.");
            // Matching ignores case with the invariant culture, so 'Admin' in the header finds a
            // stored 'admin'; if several names differ only by case, the first in the list wins.
            var repositoryUser = repositoryUsers?.FirstOrDefault(i => i.UserName.Equals(credentials.Username, StringComparison.InvariantCultureIgnoreCase));
            // A missing user is only logged here; the null is rejected by ValidateUserInternal
            // below.
            if (repositoryUser == null)
            {
                if (Logger.IsEnabled(LogLevel.Debug))
                    Logger.LogDebug($"The user '{credentials.Username}' trying to log in was not found in the database.");
            }
            // Validation also runs inside the lookup, so calling AuthenticateUserAsync on its own
            // still yields only users that passed the checks.
            ValidateUserInternal(context, repositoryUser, authenticationHeaderValue);
            return Task.FromResult(repositoryUser);
        }
        /// <summary>
        /// Clears the repository cache when the repository is an IApiCache; the next authentication
        /// then reloads users.
        /// </summary>
        public void ResetCache() => FlushAuthenticationData();
        private void FlushAuthenticationData()
        {
            if (UsersRepository is IApiCache cachedProvider)
            {
                cachedProvider.ResetCache();
            }
        }
        protected override void ValidateUser(HttpContext context, IWebApiUser user, AuthenticationHeaderValue authenticationHeaderValue)
        {
            var credentials = new BasicAuthCredentials(authenticationHeaderValue.Parameter);
            // LDAP users are refused here even when their password would match.
            if (user.IsLDAPUser)
                throw new UnauthorizedLoginException(InvalidCredentialsMessage, "ldapuser-not-allowed");
            // The password is compared only for WebApiUser instances, whose StoredPassword is
            // checked with SecurityUserBase.ComparePassword against the decoded password.
            if (user is WebApiUser webApiUser && !SecurityUserBase.ComparePassword(webApiUser.StoredPassword, credentials.Password))
                throw new UnauthorizedLoginException(InvalidCredentialsMessage, "unauthorized");
        }
    }
}
