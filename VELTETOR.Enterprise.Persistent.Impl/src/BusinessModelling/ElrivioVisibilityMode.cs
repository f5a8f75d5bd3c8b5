/*
 * Public, private or shared visibility as byte values 0 to 2; an unset field reads as Public.
 */
using DevExpress.Persistent.Base;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public enum ElrivioVisibilityMode : byte
    {
        [ImageName("Enum_ElrivioVisibilityMode_Public")]
        Public = 0,
        [ImageName("Enum_ElrivioVisibilityMode_Private")]
        Private = 1,
        [ImageName("Enum_ElrivioVisibilityMode_Shared")]
        Shared = 2,
    }
}
