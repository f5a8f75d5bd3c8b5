/*
 * Thumbnail size levels whose numeric values are 16, 32, 128 and 256.
 */
namespace VELTETOR.Enterprise.Drawing
{
    public enum ThumbnailSize
    {
        Small = 16,
        Medium = 32,
        Large = 128,
        ExtraLarge = 256
    }
}
