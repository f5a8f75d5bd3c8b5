/*
 * Choice of what a grid column header displays: text, image, both, or nothing.
 */
namespace VELTETOR.Enterprise.Persistent.Impl.UI
{
    public enum ColumnHeaderContentVisibility
    {
        TextOnly,
        TextWithImage,
        ImageOnly,
        Empty,
        All,
        ShowOnlyImage = ImageOnly,
        HeaderOnly,
        ContentHeaderOnly,
        ContentHeaderAndText
    }
}
