using VELTETOR.Enterprise.Xpo.Localization;

namespace VELTETOR.Enterprise.BusinessModelling.UI;

/// <summary>
/// AppNavigation system use this attribute to determine name of the child node collection.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
public sealed class TreeNodeChildCollectionNameAttribute : Attribute
{
    private string childCollectionName;

    /// <summary>
    /// Initializes a new instance of the <see cref="TreeNodeChildCollectionNameAttribute"/> class.
    /// </summary>
    public TreeNodeChildCollectionNameAttribute(string childCollectionName)
    {
        // Blank names are rejected as well as null ones, yet the exception is still
        // ArgumentNullException. Its argument is a localised message passed as the parameter name.
        if (string.IsNullOrWhiteSpace(childCollectionName))
        {
            throw new ArgumentNullException(LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_UI_TreeNodeChildCollectionNameAttribute_TreeNodeChildCollectionNameAttribute_NotDefined);
        }

        this.childCollectionName = childCollectionName;
    }

    /// <summary>
    /// Name of the collection which holds the child nodes.
    /// </summary>
    public string ChildCollectionName
    {
        get
        {
            return childCollectionName;
        }
    }
}
