/*
 * Property attribute carrying one option for the checked combo box editor: whether every item
 * starts checked when the view loads. The parameterless constructor leaves it false, and only one
 * attribute may be applied per property.
 */
namespace VELTETOR.Enterprise.Persistent.Impl.UI.CheckedComboBoxPropertyEditor;

/// <summary> Options: CheckAllItemsOnLoad - check all items when load view.
/// </summary>
[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
public sealed class CheckedProviderOptionsAttribute : Attribute
{
    public bool CheckAllItemsOnLoad { get; set; }

    public CheckedProviderOptionsAttribute()
    {
    }

    public CheckedProviderOptionsAttribute(bool checkAllItemsOnLoad)
    {
        CheckAllItemsOnLoad = checkAllItemsOnLoad;
    }
}
