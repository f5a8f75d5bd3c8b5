/*
 * Describes an API user that also meets the ELRIVIO and XAF security-user contracts. It carries
 * identity, LDAP and stored-password data plus an attached token, and it can copy itself and build
 * a claims identity.
 */
using VELTETOR.Enterprise.BusinessModelling.Security;
using DevExpress.ExpressApp.Security;
using System;
using System.Security.Claims;

namespace VELTETOR.Enterprise.WebAPI.Security.Abstractions;

/// <summary>
/// Web API user combining the ELRIVIO and XAF security user contracts.
/// </summary>
public interface IWebApiUser : IElrivioSecurityUser, ISecurityUser
{
    int Id { get; set; }
    Guid Guid { get; set; }
    string IdOriginal { get; set; }
    string UserPrincipalName { get; set; }
    string UserName { get; set; }
    bool IsLDAPUser { get; set; }
    string StoredPassword { get; set; }
    IWebApiToken Token { get; set; }
    IWebApiUser Copy();
    ClaimsIdentity ToIdentity(bool isAuthenticated = false);
}
