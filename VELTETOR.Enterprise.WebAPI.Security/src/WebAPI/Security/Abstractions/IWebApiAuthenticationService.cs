/*
 * Authenticates a request from its parsed Authorization header value and yields the matching API
 * user, for the scheme named by AuthorizationScheme.
 */
using Microsoft.AspNetCore.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace VELTETOR.Enterprise.WebAPI.Security.Abstractions;

public interface IWebApiAuthenticationService
{
    string AuthorizationScheme { get; }
    Task<IWebApiUser> AuthenticateAsync(HttpContext context, AuthenticationHeaderValue authenticationHeaderValue);
}
