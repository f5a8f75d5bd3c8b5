/*
 * Fixed or floating schedule kind as a byte; Fixed is 0, so it is the default.
 */
using DevExpress.Persistent.Base;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public enum ElrivioScheduleType : byte
    {
        [ImageName("Enum_ElrivioScheduleType_Fixed")]
        Fixed = 0,
        [ImageName("Enum_ElrivioScheduleType_Floating")]
        Floating = 1,
    }
}
