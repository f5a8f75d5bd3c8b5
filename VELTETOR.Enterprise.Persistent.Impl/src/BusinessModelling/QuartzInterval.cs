/*
 * Units for a repeat interval, from seconds to years, stored as a byte with implicit values 0 to
 * 6.
 */
using VELTETOR.Enterprise.BusinessModelling.NotificationManagement;
using DevExpress.Persistent.Base;
using VELTETOR.Enterprise.BusinessModelling.General;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public enum QuartzInterval : byte
    {
        /// <summary>
        /// The values are implicit, so inserting a member here shifts the stored number of every
        /// later member.
        /// </summary>
        [ImageName("Enum_QuartzInterval_Seconds")]
        Seconds,
        [ImageName("Enum_QuartzInterval_Minutes")]
        Minutes,
        [ImageName("Enum_QuartzInterval_Hours")]
        Hours,
        [ImageName("Enum_QuartzInterval_Days")]
        Days,
        [ImageName("Enum_QuartzInterval_Weeks")]
        Weeks,
        [ImageName("Enum_QuartzInterval_Months")]
        Months,
        [ImageName("Enum_QuartzInterval_Years")]
        Years
    }
}
