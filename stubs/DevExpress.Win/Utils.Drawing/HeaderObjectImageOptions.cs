// Stands in for DevExpress.Utils.Drawing.HeaderObjectImageOptions, written from this project's callers: the image
// options of a grid column's header.
namespace DevExpress.Utils.Drawing
{
    public class HeaderObjectImageOptions : DevExpress.Utils.ImageOptions
    {
    }
}
