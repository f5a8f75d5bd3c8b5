/*
 * Source of a column header's image: the business object's image, a custom image, or a gradient.
 */
namespace VELTETOR.Enterprise.Persistent.Impl.UI
{
    public enum ColumnHeaderImageVariant
    {
        BusinessObjectImage,
        CustomImage,
        Gradient,
        Custom = CustomImage,
        UseDefault = BusinessObjectImage,
        UseCustom = CustomImage
    }
}
