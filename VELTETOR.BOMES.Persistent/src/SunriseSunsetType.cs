/*
 * Byte-backed horizon definition: plain horizon or civil, nautical or astronomical twilight,
 * numbered 0 to 3, each with an image name.
 */
using DevExpress.Persistent.Base;

namespace VELTETOR.BOMES.Persistent;

public enum SunriseSunsetType : byte
{
    [ImageName("Enum_SunriseSunsetType_Horizon")]
    Horizon = 0,
    [ImageName("Enum_SunriseSunsetType_Civil")]
    Civil = 1,
    [ImageName("Enum_SunriseSunsetType_Nautical")]
    Nautical = 2,
    [ImageName("Enum_SunriseSunsetType_Astronomical")]
    Astronomical = 3,
}
