/*
 * Byte-backed result choice: Sunrise (0), Sunset (1) or DayLength (2), each with a DevExpress
 * image name.
 */
using DevExpress.Persistent.Base;


namespace VELTETOR.BOMES.Persistent;

public enum SunriseSunsetResult : byte
{
    [ImageName("Enum_SunriseSunsetResult_Sunrise")]
    Sunrise = 0,
    [ImageName("Enum_SunriseSunsetResult_Sunset")]
    Sunset = 1,
    [ImageName("Enum_SunriseSunsetResult_DayLength")]
    DayLength = 2,
}
