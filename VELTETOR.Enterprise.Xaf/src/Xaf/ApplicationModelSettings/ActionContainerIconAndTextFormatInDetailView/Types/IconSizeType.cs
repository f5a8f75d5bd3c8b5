/*
 * Icon sizes whose numeric values equal the edge length of the square icon in pixels, from 12 up
 * to 48.
 */
namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ActionContainerIconAndTextFormatInDetailView.Types
{
    public enum IconSizeType
    {
        SmallIcon_12x12 = 12,
        StandardIcon_16x16 = 16,
        LargeIcon_32x32 = 32,
        DialogIcon_48x48 = 48
    }
}
