/*
 * Exposes a static shared instance, null until SetInstance is called, holding two replaceable
 * delegates: one supplying the current identity, one producing a domain name.
 */
using System.Security.Principal;

namespace VELTETOR.Enterprise.Persistent.Impl.Security.CustomAuthentication;

public class SsoIdentityResolver
{
    public static SsoIdentityResolver Instance { get; private set; } = null!;

    public static void SetInstance(SsoIdentityResolver value) => Instance = value;

    public Func<IIdentity?> GetIdentity { get; set; } = null!;

    public Func<string, string> GetDomainNameForDirectoryContext { get; set; } = null!;
}
