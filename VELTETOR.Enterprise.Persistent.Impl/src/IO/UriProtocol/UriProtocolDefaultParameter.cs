/*
 * Names of the standard parameters an application URI can carry: target object, view, action,
 * window, filter and navigation item.
 */
namespace VELTETOR.Enterprise.IO.UriProtocol
{
    public enum UriProtocolDefaultParameter
    {
        ObjectType,
        ObjectId,
        TargetWindow,
        ActionId,
        ActionModule,
        ActionParameter,
        ActionItemId,
        ViewId,
        ViewIdSuffix,
        HandleAction,
        FilterCriteria,
        NavigationItemSuffix,
        NavigationItemId,
        NavigationItemPath,
    }
}
