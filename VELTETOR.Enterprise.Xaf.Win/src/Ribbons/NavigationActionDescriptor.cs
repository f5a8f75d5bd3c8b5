using DevExpress.ExpressApp;
using VELTETOR.Enterprise.Xaf.Win.UI;

namespace VELTETOR.Enterprise.Xaf.Win.Ribbons;

/// <summary>
/// Describes a navigation action; the item is located by matching NavigationItemRepresentation
/// according to NavigationSearchType.
/// </summary>
public class NavigationActionDescriptor : ActionDescriptor
{
    public Type ViewObjectType { get; set; }
    
    /// <summary>
    /// Gets or sets a string representation of the favorite navigation item. This can be a caption, Id or a Name of the navigation item.
    /// </summary>
    public string NavigationItemRepresentation { get; set; }
    /// <summary>
    /// Gets or sets a type of the navigation items searching.
    /// </summary>
    public NavigationSearchType NavigationSearchType { get; set; }
}
