/*
 * Identity whose IsAuthenticated comes from the constructor flag, false by default, instead of
 * GenericIdentity's non-empty-name rule.
 */
namespace VELTETOR.Enterprise.WebAPI.Security.Model;

using System.Security.Principal;

public class ApiUserIdentity(string name, bool isAuthenticated = false) : GenericIdentity(name) {
    private readonly bool isAuthenticated = isAuthenticated;

    public override bool IsAuthenticated => isAuthenticated;
}
