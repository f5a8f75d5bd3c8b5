/*
 * Base for authentication services: AuthenticateAsync asks the subclass to find a user from the
 * Authorization header, then runs shared checks, the subclass's own ValidateUser, and finally the
 * configuration's ValidateUserOnLogon hook. Any failed check throws UnauthorizedLoginException, so
 * a user returned from AuthenticateAsync has passed every one of them.
 */
using VELTETOR.Enterprise.WebAPI.Security.Abstractions;
using VELTETOR.Enterprise.WebAPI.Security.Exceptions;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace VELTETOR.Enterprise.WebAPI.Security.Services
{
    public abstract class BaseAuthenticationService : IWebApiAuthenticationService
    {
        protected const string InvalidCredentialsMessage = "The username or password is invalid.";
        protected IElrivioWebApiSecurityConfiguration SecurityConfiguration { get; private set; }
        protected ILogger Logger { get; private set; }
        public BaseAuthenticationService(ILogger logger, IElrivioWebApiSecurityConfiguration configuration)
        {
            Logger = logger;
            SecurityConfiguration = configuration;
        }

        public async Task<IWebApiUser> AuthenticateAsync(HttpContext context, AuthenticationHeaderValue authenticationHeaderValue)
        {
            var user = await AuthenticateUserAsync(context, authenticationHeaderValue);
            // A null user from the subclass lookup ends here with an exception instead of being
            // returned.
            ValidateUserInternal(context, user, authenticationHeaderValue);
            return user;
        }

        protected void ValidateUserInternal(HttpContext context, IWebApiUser user, AuthenticationHeaderValue authenticationHeaderValue)
        {
            // Checks run in order null, system-id match, inactive; all three share one message and
            // differ only in the second argument, and the null check comes first so ValidateUser
            // below never receives a null user.
            if (user == null)
                throw new UnauthorizedLoginException(InvalidCredentialsMessage, "unauthorized");
            // A user whose IdOriginal equals the value from GenerateSystemIdOriginal is refused
            // even when the rest of its data is valid.
            if (user.IdOriginal == BusinessModelling.PermissionPolicyUser.GenerateSystemIdOriginal())
                throw new UnauthorizedLoginException(InvalidCredentialsMessage, "unauthorized");
            if (!user.IsActive)
                throw new UnauthorizedLoginException(InvalidCredentialsMessage, "user-not-active");
            ValidateUser(context, user, authenticationHeaderValue);
            // The configuration hook runs last and is skipped when no configuration was supplied
            // to the constructor.
            SecurityConfiguration?.ValidateUserOnLogon(context, user, authenticationHeaderValue);
        }

        public abstract string AuthorizationScheme { get; }

        public abstract Task<IWebApiUser> AuthenticateUserAsync(HttpContext context, AuthenticationHeaderValue authenticationHeaderValue);

        protected abstract void ValidateUser(HttpContext context, IWebApiUser user, AuthenticationHeaderValue authenticationHeaderValue);
    }
}
