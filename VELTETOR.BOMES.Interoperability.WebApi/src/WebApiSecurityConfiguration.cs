/*
 * Adds one rule on top of the default logon validation: after the base checks pass, a user named
 * exactly "anonymous" is rejected with a 405 WebApiException.
 */
using VELTETOR.Enterprise.WebAPI.Security;
using VELTETOR.Enterprise.WebAPI.Security.Abstractions;
using System.Net.Http.Headers;
using Microsoft.AspNetCore.Http;
using VELTETOR.WebAPI.Exceptions;
using System.Net;

namespace VELTETOR.BOMES.Interoperability.WebApi;

/// <summary>
/// WebAPI security configuration.
/// IMPORTANT: To use it you have to make all necessary changes to <see cref="Startup"/> too. 
/// </summary>
public class WebApiSecurityConfiguration : ElrivioWebApiSecurityConfiguration
{
    public override void ValidateUserOnLogon(HttpContext context, IWebApiUser user, AuthenticationHeaderValue authenticationHeaderValue)
    {
        // example of overriding default protection against anonymouse logon
        base.ValidateUserOnLogon(context, user, authenticationHeaderValue);

        // The comparison is exact and case-sensitive, so "Anonymous" is not caught here.
        if (user.UserName == "anonymous")
        {
            throw new WebApiException("Logon for anonymous user failed - not allowed!", HttpStatusCode.MethodNotAllowed, "apiException");
        }
    }
}
