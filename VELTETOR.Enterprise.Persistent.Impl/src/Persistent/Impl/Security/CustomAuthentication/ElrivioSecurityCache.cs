/*
 * Builds one user's navigation rules from its roles and answers navigation permission checks,
 * caching each answer. The constructor merges the type and item-path navigate states of every role
 * into shared allow and deny sets and picks the default policy. CanNavigate reads or fills a
 * result cache that both overloads share, and calls CalculateNavigate on a miss. CalculateNavigate
 * tries the object-type overrides, then the item path, then the type hierarchy, then the default
 * policy, and takes the first non-null answer.
 */
using System.Collections.Concurrent;
using System.Collections.Frozen;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Security.Dummy;
using VELTETOR.Enterprise.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Security;
using DevExpress.Persistent.Base;

namespace VELTETOR.Enterprise.Persistent.Impl.Security.CustomAuthentication;

public sealed class ElrivioSecurityCache
{
    /// <summary>
    /// Item paths are matched against role rules only when they start with this prefix, and the
    /// prefix also bounds the ancestor walk in GetByNavigationItem.
    /// </summary>
    private const string NavigationPermissionPrefix = "Application/NavigationItems/Items";
    /// <summary>
    /// This is the result cache, keyed by item path or type full name. Both CanNavigate overloads
    /// fill it lazily, and nothing in this class removes entries.
    /// </summary>
    private Dictionary<string, bool> NavigationPermissions { get; }
    public List<DummyPermissionPolicyRole> Roles { get; }
    private FrozenSet<Type> HiddenInApplication { get; }
    private FrozenSet<Type> ExcludedTypesFromSecurity { get; }
    /// <summary>
    /// The constructor raises this to the largest policy value among the roles. CalculateNavigate
    /// falls back to Allow only when it ends as AllowAllByDefault.
    /// </summary>
    private SecurityPermissionPolicy DefaultPermissionPolicy { get; set; } = SecurityPermissionPolicy.DenyAllByDefault;
    private HashSet<string> AllowedNavigationList { get; }
    private HashSet<string> DeniedNavigationList { get; }
    private HashSet<Type> AllowedNavigationTypesList { get; }
    private HashSet<Type> DeniedNavigationTypesList { get; }

    private bool IsSysAdmin { get; set; }

    public ElrivioSecurityCache(IEnumerable<DummyPermissionPolicyRole> roles, HashSet<Type>? hiddenInApplication, HashSet<Type>? excludedFromSecuritySystem, bool isSysAdmin)
    {
        NavigationPermissions = new Dictionary<string, bool>(200);
        AllowedNavigationList = new HashSet<string>(100);
        DeniedNavigationList = new HashSet<string>(100);
        AllowedNavigationTypesList = new HashSet<Type>(100);
        DeniedNavigationTypesList = new HashSet<Type>(100);
        // Null sets become empty frozen sets, so the lookups in CalculateNavigateByObjectType need
        // no null checks.
        HiddenInApplication = (hiddenInApplication ?? []).ToFrozenSet();
        ExcludedTypesFromSecurity = (excludedFromSecuritySystem ?? []).ToFrozenSet();
        // These are seeded as cached true results, so CanNavigate allows these two paths for every
        // user whatever the roles say. CalculateNavigate itself does not see these entries.
        NavigationPermissions.Add($"{NavigationPermissionPrefix}/MySpace/Items/ELRIVIO_MyDetails", true);
        NavigationPermissions.Add($"{NavigationPermissionPrefix}/MySpace/Items/MyDetails", true);
        IsSysAdmin = isSysAdmin;
        Roles = [.. roles];
        foreach (var role in Roles)
        {
            if (role.PermissionPolicy > DefaultPermissionPolicy)
            {
                DefaultPermissionPolicy = role.PermissionPolicy;
            }
            if (role.TypePermissionsList.Count > 0)
            {
                // States from all roles land in the same sets, and lookups test the allow set
                // first. So a type or path allowed by any role wins over a deny from another role.
                // States other than Allow and Deny are not recorded.
                foreach (var typePermission in role.TypePermissionsList.Where(x => x.TargetType is not null))
                {
                    if (typePermission.NavigateState == SecurityPermissionState.Allow)
                    {
                        AllowedNavigationTypesList.Add(typePermission.TargetType!);
                    }
                    else if (typePermission.NavigateState == SecurityPermissionState.Deny)
                    {
                        DeniedNavigationTypesList.Add(typePermission.TargetType!);
                    }
                }
            }
            if (role.NavigationPermissionsList.Count > 0)
            {
                foreach (var navPermission in role.NavigationPermissionsList.Where(x => !string.IsNullOrWhiteSpace(x.ItemPath)))
                {
                    if (navPermission.NavigateState == SecurityPermissionState.Allow)
                    {
                        AllowedNavigationList.Add(navPermission.ItemPath!);
                    }
                    else if (navPermission.NavigateState == SecurityPermissionState.Deny)
                    {
                        DeniedNavigationList.Add(navPermission.ItemPath!);
                    }
                }
            }
        }
    }

    public bool CanNavigate(NavigationPermissionRequest request)
    {
        var key = GetNavigationRequestId(request);
        if (NavigationPermissions.TryGetValue(key, out var result))
        {
            return result;
        }
        // On a miss the result is computed once and stored, so later requests with the same key
        // skip CalculateNavigate.
        var calculateResult = CalculateNavigate(request) == SecurityPermissionState.Allow;
        NavigationPermissions[key] = calculateResult;
        return calculateResult;
    }

    /// <summary>
    /// This overload uses the same cache as the other one. A PermissionRequest for a type and a
    /// NavigationPermissionRequest with a blank path for that type share the key of its full name,
    /// so whichever comes first decides the stored answer.
    /// </summary>
    public bool CanNavigate(PermissionRequest request)
    {
        var key = GetNavigationRequestId(request);
        if (NavigationPermissions.TryGetValue(key, out var result))
        {
            return result;
        }
        var calculateResult = CalculateNavigate(request) == SecurityPermissionState.Allow;
        NavigationPermissions[key] = calculateResult;
        return calculateResult;
    }

    /// <summary>
    /// Returns null when neither rule applies, so the caller's ?? chain moves on. The sysadmin flag
    /// and excluded types are tested before the hidden set, so a type that is both excluded and
    /// hidden is allowed.
    /// </summary>
    private SecurityPermissionState? CalculateNavigateByObjectType(Type? objectType)
    {
        if (IsSysAdmin || ExcludedTypesFromSecurity.Contains(objectType))
        {
            return SecurityPermissionState.Allow;
        }
        if (HiddenInApplication.Contains(objectType))
        {
            return SecurityPermissionState.Deny;
        }
        return default;
    }

    public SecurityPermissionState CalculateNavigate(NavigationPermissionRequest request)
    {
        // Item-path rules come before type rules, so an explicit grant or deny on the path
        // overrides the navigate state of the type.
        return CalculateNavigateByObjectType(request.ObjectType) ?? GetByNavigationItem(request) ?? GetByNavigationType(request) ?? (DefaultPermissionPolicy == SecurityPermissionPolicy.AllowAllByDefault ? SecurityPermissionState.Allow : SecurityPermissionState.Deny);
    }

    public SecurityPermissionState CalculateNavigate(PermissionRequest request)
    {
        // Without an item path, only type rules and the default policy apply.
        return CalculateNavigateByObjectType(request.ObjectType) ?? GetByNavigationType(request) ?? (DefaultPermissionPolicy == SecurityPermissionPolicy.AllowAllByDefault ? SecurityPermissionState.Allow : SecurityPermissionState.Deny);
    }

    private SecurityPermissionState? GetByNavigationItem(NavigationPermissionRequest request)
    {
        // The bare prefix and paths outside it yield null and defer to the type rules.
        if (!string.IsNullOrWhiteSpace(request.ItemPath) && request.ItemPath != NavigationPermissionPrefix && request.ItemPath.StartsWith(NavigationPermissionPrefix))
        {
            if (AllowedNavigationList.Contains(request.ItemPath))
            {
                return SecurityPermissionState.Allow;
            }
            if (DeniedNavigationList.Contains(request.ItemPath))
            {
                return SecurityPermissionState.Deny;
            }
            var splittedRequestPath = request.ItemPath;
            // Tests each ancestor nearest first, up to and including the prefix itself, and
            // returns on the first hit. For example, Application/NavigationItems/Items/A/B tests
            // Application/NavigationItems/Items/A and then Application/NavigationItems/Items.
            while (splittedRequestPath != NavigationPermissionPrefix)
            {
                var lastIndexOfSplitter = splittedRequestPath.LastIndexOf('/');
                if (lastIndexOfSplitter > 0)
                {
                    splittedRequestPath = splittedRequestPath.Substring(0, lastIndexOfSplitter);
                    if (AllowedNavigationList.Contains(splittedRequestPath))
                    {
                        return SecurityPermissionState.Allow;
                    }
                    if (DeniedNavigationList.Contains(splittedRequestPath))
                    {
                        return SecurityPermissionState.Deny;
                    }
                }
                else
                {
                    // With no slash left past index 0, the path is set to the prefix so the loop
                    // ends instead of repeating.
                    splittedRequestPath = NavigationPermissionPrefix;
                }
            }
        }
        return default;
    }

    private SecurityPermissionState? GetByNavigationType(IObjectTypePermissionRequest request)
    {
        // Stays null when the type is null or when no type in the chain is in either set.
        SecurityPermissionState? findResult = default;
        if (request.ObjectType != null)
        {
            ElrivioTypeInfo requestTypeInfo = XpoCache.FindTypeInfo(request.ObjectType!);
            // Walks the base chain up to, but not including, ElrivioBaseObject; an allow at any level
            // returns at once, while a deny is only noted so a grant on a base type can still win.
            do
            {
                if (AllowedNavigationTypesList.Contains(requestTypeInfo.Type))
                {
                    return SecurityPermissionState.Allow;
                }
                if (DeniedNavigationTypesList.Contains(requestTypeInfo.Type))
                {
                    findResult = SecurityPermissionState.Deny;
                }
                // A null parent ends the walk. The ElrivioBaseObject check stops the walk before
                // that type itself is tested.
                requestTypeInfo = requestTypeInfo.Parent!;
            }
            while (requestTypeInfo != null && requestTypeInfo.Type != typeof(ElrivioBaseObject));
        }
        return findResult;
    }

    private string GetNavigationRequestId(NavigationPermissionRequest request)
    {
        // Uses the item path when present, otherwise the full name of the type. A request with
        // neither maps to the empty key, so all such requests share one cached answer.
        return string.IsNullOrWhiteSpace(request.ItemPath) ? request?.ObjectType?.FullName ?? string.Empty : request.ItemPath;
    }

    private string GetNavigationRequestId(PermissionRequest request)
    {
        return request.ObjectType?.FullName ?? string.Empty;
    }
}
