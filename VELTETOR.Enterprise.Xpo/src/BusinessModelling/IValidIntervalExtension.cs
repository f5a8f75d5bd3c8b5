using System;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Extensions for objects with a validity interval.
    /// </summary>
    public static class IValidIntervalExtension
    {
        /// <summary>
        /// A ValidTo entered as a date means valid through that whole day, so it is moved to the last
        /// second of its day. A null ValidTo (open end) stays null.
        /// </summary>
        public static void RoundValidTo(this IValidInterval validInterval)
        {
            if (validInterval.ValidTo.HasValue)
            {
                validInterval.ValidTo = validInterval.ValidTo.Value.Date.AddDays(1).AddSeconds(-1);
            }
        }
    }
}
