/*
 * Authenticates every WebAPI request for the scheme this handler is registered under. Two static
 * paths get no result, and endpoints marked allow-anonymous get a synthetic "anonymous" principal.
 * Otherwise the scheme in the Authorization header picks one of the injected
 * IWebApiAuthenticationService instances. A returned user becomes the request principal and, when
 * the unit of work factory supports impersonation, the current data-access user. A request that
 * reaches none of these outcomes ends in an UnauthorizedLoginException rather than a failed
 * result.
 */
namespace VELTETOR.Enterprise.WebAPI.Security.Handlers;

using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.WebAPI.Security.Abstractions;
using VELTETOR.Enterprise.WebAPI.Security.Exceptions;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Security;
using VELTETOR.WebAPI.Exceptions;

using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text.Encodings.Web;
using System.Threading.Tasks;

public class WebApiAuthenticationHandler : AuthenticationHandler<AuthenticationSchemeOptions> {
    private const string ANONYMOUS_USERNAME = "anonymous";
    /// <summary>
    /// Compared against Request.Path exactly and case-sensitively, without the query string, so
    /// "/Index.html" is not matched.
    /// </summary>
    private static readonly string[] AllowedPaths = [
        "/favicon.ico",
        "/index.html",
    ];

    private IEnumerable<IWebApiAuthenticationService> AuthenticationServices;
    private IUnitOfWorkFactory _unitOfWorkFactory;

    public WebApiAuthenticationHandler(IOptionsMonitor<AuthenticationSchemeOptions> options,
        UrlEncoder encoder,
        ILoggerFactory logger,
        IEnumerable<IWebApiAuthenticationService> authenticationServices,
        IUnitOfWorkFactory uowFactory
        ) : base(options, logger, encoder) {
        AuthenticationServices = authenticationServices;
        _unitOfWorkFactory = uowFactory;
    }

    protected override async Task<AuthenticateResult> HandleAuthenticateAsync() {
        var endpoint = Context.GetEndpoint();
        // NoResult leaves Context.User unset, so the authorization layer alone decides whether
        // these files are served.
        if(AllowedPaths.Contains(Context.Request.Path.ToString())) {
            return AuthenticateResult.NoResult();
        }

        // Allow anonymous requests for all methods that have this attribute
        var allowAnonymous = endpoint?.Metadata?.GetMetadata<IAllowAnonymous>();
        // This check comes before the header is read, so an Authorization header sent to an
        // anonymous endpoint is ignored and never validated.
        if(allowAnonymous != null) {
            var claims = new Claim[] {
                new Claim(ClaimTypes.NameIdentifier, ANONYMOUS_USERNAME),
                new Claim(ClaimTypes.Name, ANONYMOUS_USERNAME),
            };
            // Passing ClaimTypes.Name as the name claim type makes Identity.Name return
            // "anonymous".
            ClaimsIdentity identity = new(claims, Scheme.Name, ClaimTypes.Name, ClaimTypes.Role);
            ClaimsPrincipal claimsPrincipal = new(identity);
            AuthenticationTicket ticket = new(claimsPrincipal, Scheme.Name);

            // Set HttpContext to available as ClaimsPrincipal in current and any other code
            Context.User = claimsPrincipal;

            Logger.LogDebug("Authorization ANONYMOUS_USERNAME");

            return AuthenticateResult.Success(ticket);
        }

        if(Request.Headers.TryGetValue("Authorization", out var authorizationHeaderValues)) {
            // StringValues converts to one string, joining repeated headers with commas; a
            // malformed value makes Parse throw a FormatException instead of reaching the
            // unauthorized result.
            var authenticationHeaderValue = AuthenticationHeaderValue.Parse(authorizationHeaderValues);
            var scheme = authenticationHeaderValue.Scheme;

            // The scheme match is exact and case-sensitive: a header starting with "bearer" does
            // not select a service whose scheme is "Bearer". If several services share a scheme,
            // the first one registered wins.
            var authenticationService = AuthenticationServices.FirstOrDefault(i => i.AuthorizationScheme == scheme);
            // The object initializer runs after the constructor, so the thrown exception ends with
            // StatusCode MethodNotAllowed, not the BadRequest passed in.
            if(authenticationService == null)
                throw new WebApiException(
                        $"The authorization scheme '{scheme}' for the WebApi service is not correctly configured " +
                        $"or supported in the current settings. Please review the application's configuration " +
                        $"documentation or check the runtime environment settings.", // Detailed error message
                        HttpStatusCode.BadRequest) {
                            StatusCode = HttpStatusCode.MethodNotAllowed
                        };

            var authenticatedToken = await authenticationService?.AuthenticateAsync(Context, authenticationHeaderValue);
            // A null result falls through to the UnauthorizedLoginException below, just as a
            // missing header does.
            if(authenticatedToken != null) {
                // create principal for current user
                var claimsPrincipal = HttpContextExtensions.ProcessCurrentApiUser(Context, Scheme, authenticatedToken);

                AuthenticationTicket ticket = new(claimsPrincipal, Scheme.Name);

                // The authenticated user becomes the current user for data access, so later unit
                // of work operations apply that user's permissions. The cast assumes the returned
                // object implements IElrivioSecurityUser.
                if(_unitOfWorkFactory is ICurrentUserImpersonation impersonationProvider) {
                    impersonationProvider.Impersonate((IElrivioSecurityUser)authenticatedToken);
                }

                return AuthenticateResult.Success(ticket);
            }
        }

        // API - Indicate unauthorized access
        throw new UnauthorizedLoginException();
    }
}
