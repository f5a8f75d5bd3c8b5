/*
 * Basic or advanced recurrence mode in one byte; Basic is 0 and therefore the default.
 */
using DevExpress.Persistent.Base;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public enum ElrivioRecurrenceMode : byte
    {
        [ImageName("Enum_ElrivioRecurrenceMode_Basic")]
        Basic = 0,
        [ImageName("Enum_ElrivioRecurrenceMode_Advanced")]
        Advanced = 1,
    }
}
