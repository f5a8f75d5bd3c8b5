/*
 * Color choice for SVG images, stored as a byte. Default is zero, so an unset value selects the
 * default color rather than any listed color.
 */
using DevExpress.Persistent.Base;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public enum SvgImageColor : byte
    {
        [ImageName("Enum_SvgImageColor_Default")]
        Default = 0,
        [ImageName("Enum_SvgImageColor_Black")]
        Black = 1,
        [ImageName("Enum_SvgImageColor_Blue")]
        Blue = 2,
        [ImageName("Enum_SvgImageColor_Green")]
        Green = 3,
        [ImageName("Enum_SvgImageColor_Red")]
        Red = 4,
        [ImageName("Enum_SvgImageColor_Yellow")]
        Yellow = 5,
    }
}
