/*
 * Values are implicit from None at 0 to Both at 3, and IHint pairs this enum with PrimaryImage and
 * SecondaryImage.
 */
namespace VELTETOR.Enterprise.UI.Notification
{
    public enum ImageDisplayType
    {
        None,
        Primary,
        Secondary,
        Both
    }
}
