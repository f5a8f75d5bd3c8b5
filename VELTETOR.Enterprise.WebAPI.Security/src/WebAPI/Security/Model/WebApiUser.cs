/*
 * In-memory API user that extends SecurityUserInMemory with login-related fields and the token the
 * request authenticated with. It can produce a claims identity and a copy without the stored
 * password.
 */
namespace VELTETOR.Enterprise.WebAPI.Security.Model;

using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.WebAPI.Security.Abstractions;

using System.ComponentModel;
using System.Security.Claims;

public class WebApiUser : SecurityUserInMemory, IWebApiUser {
    public string IdOriginal { get; set; }
    public string UserPrincipalName { get; set; }

    [Browsable(false)]
    public string StoredPassword { get; set; }
    public bool IsLDAPUser { get; set; }

    public VELTETOR.Enterprise.WebAPI.Security.Abstractions.IWebApiToken Token { get; set; }

    public WebApiUser() {
    }

    public WebApiUser(string username) {
        UserName = username;
    }

    #region implemented members of IWebApiUser

    /// <summary>
    /// The identity name combines the user name and the Id: UserName "alice" with Id 7 gives
    /// "alice(7)".
    /// </summary>
    public virtual ClaimsIdentity ToIdentity(bool isAuthenticated = false) => new ApiUserIdentity($"{UserName}({Id})", isAuthenticated);

    public virtual IWebApiUser Copy() {
        // MemberwiseClone is shallow, so the copy shares Token with the original; only the copy's
        // StoredPassword is cleared, and the original keeps it.
        var copy = MemberwiseClone() as WebApiUser;
        copy.StoredPassword = null;
        return copy;
    }

    #endregion implemented members of IWebApiUser

    public override string ToString() {
        return UserName;
    }
}
