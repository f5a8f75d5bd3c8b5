/*
 * Read-only HTML preview text supplied by the implementing object.
 */
namespace VELTETOR.Enterprise.BusinessModelling.General
{
    public interface IHtmlPreview
    {
        string HtmlPreview { get; }
    }
}
