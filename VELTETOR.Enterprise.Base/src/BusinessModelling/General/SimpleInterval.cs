/*
 * In-memory IValidInterval that checks both bounds against the local DateTime.Now.
 */
using System;

namespace VELTETOR.Enterprise.BusinessModelling.General
{
    public class SimpleInterval : IValidInterval
    {
        public DateTime? ValidFrom { get; set; }

        public DateTime? ValidTo { get; set; }

        public bool IsValid
        {
            get
            {
                var now = DateTime.Now;
                // Valid when ValidFrom is unset or not after now, and ValidTo is unset or after
                // now. A ValidTo equal to now already counts as invalid.
                return
                    !(ValidFrom.HasValue && ValidFrom.Value > now) && (!ValidTo.HasValue || ValidTo.Value > now);
            }
        }
    }
}
