/*
 * How much content to show: image and text, text only, image only, or all.
 */
namespace VELTETOR.Enterprise.Persistent.Impl.UI
{
    public enum ContentVisibility
    {
        ImageAndText,
        TextOnly,
        ImageOnly,
        All,
        ShowAsMuchContentAsPossible = All,
        Image = ImageOnly,
        NoImage = TextOnly
    }
}
