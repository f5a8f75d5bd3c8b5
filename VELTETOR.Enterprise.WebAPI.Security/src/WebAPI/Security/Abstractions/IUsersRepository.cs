/*
 * Supplies the known API users and converts a persisted PermissionPolicyUser into an IWebApiUser.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.WebAPI.Security.Abstractions;

public interface IUsersRepository
{
    public IWebApiUser[] Users { get; }
    IWebApiUser UserToWebApiUser(PermissionPolicyUser user);
}
