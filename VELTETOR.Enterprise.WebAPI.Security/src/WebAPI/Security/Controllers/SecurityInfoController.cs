/*
 * Reports whether the authentication-operations feature is switched on and whether SSO is active
 * for the request, both without requiring authentication. It also returns the id and user name of
 * the API user attached to the current HttpContext, an endpoint that lacks AllowAnonymous. The
 * feature state comes from ApiFeatures, and the SSO decision comes from the injected security
 * configuration.
 */
using VELTETOR.Enterprise.WebAPI.Security.Abstractions;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.WebAPI.Exceptions;
using VELTETOR.WebAPI.Providers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Net;

namespace VELTETOR.Enterprise.WebAPI.Security.Controllers;

[ApiController]
public class SecurityInfoController : ControllerBase, IDisposable
{
    private IUnitOfWorkFactory UnitOfWorkFactory { get; set; }
    private IElrivioWebApiSecurityConfiguration SecurityConfiguration { get; set; }

    public SecurityInfoController(IElrivioWebApiSecurityConfiguration webApiSecurityConfiguration,
                                IUnitOfWorkFactory unitOfWorkFactory)
    {
        UnitOfWorkFactory = unitOfWorkFactory;
        SecurityConfiguration = webApiSecurityConfiguration;
    }

    [HttpGet("security/AuthenticationOperationsStatus")]
    [Microsoft.AspNetCore.Authorization.AllowAnonymous]
    public ActionResult AuthenticationOperationsStatus()
    {
        return Ok(new { AuthenticationOperationsStatus = ApiFeatures.IsFeatureEnabled(SecurityApiConstants.AuthenticationOperationsFeature) });
    }

    [HttpGet("security/GetCurrentUser")]
    public ActionResult GetCurrentUser()
    {
        // A request with no API user attached gets 404 rather than 401.
        IWebApiUser user = HttpContext.GetCurrentApiUser();

        if (user is null)
        {
            throw new WebApiException("Current user not found!", HttpStatusCode.NotFound);
        }
        // Only the id and the user name are returned, none of the password or token members of
        // IWebApiUser.
        return Ok(new
        {
            user.Id,
            user.UserName
        });
    }

    [HttpGet("security/SSOStatus")]
    [Microsoft.AspNetCore.Authorization.AllowAnonymous]
    public IActionResult SSOStatus()
    {

        // The SSO decision is left entirely to the security configuration, which receives the
        // whole HttpContext.
        bool ssoStatus = SecurityConfiguration.GetSSOStatus(Request.HttpContext);
        return Ok(new { ssoStatus = ssoStatus });
    }

    private bool IsDisposed { get; set; }

    /// <summary>
    /// Disposes the injected unit-of-work factory as well, and the IsDisposed flag limits this to
    /// once per controller instance.
    /// </summary>
    public void Dispose()
    {
        if (!IsDisposed)
        {
            UnitOfWorkFactory?.Dispose();
            GC.SuppressFinalize(this);
            IsDisposed = true;
        }
    }
}
