// Stands in for DevExpress.Persistent.Base.ImageSizeMode (how an image editor sizes its image), written from this
// project's callers.
namespace DevExpress.Persistent.Base
{
    public enum ImageSizeMode
    {
        Normal,
        Zoom
    }
}
