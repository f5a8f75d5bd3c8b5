/*
 * Hooks the security layer consults: whether SSO is on for a request, checks on a user at SSO
 * logon and at password logon, and the names of the default ASP.NET Core authenticate and
 * challenge schemes.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using System.Net.Http.Headers;

namespace VELTETOR.Enterprise.WebAPI.Security.Abstractions;

public interface IElrivioWebApiSecurityConfiguration
{
    bool GetSSOStatus(HttpContext context);
    void ValidateUserOnSsoLogon(HttpContext context, IWebApiUser webApiUser);
    void ValidateUserOnLogon(HttpContext context, IWebApiUser user, AuthenticationHeaderValue authenticationHeaderValue);
    string DefaultChallengeScheme();
    string DefaultAuthenticateScheme();
}
