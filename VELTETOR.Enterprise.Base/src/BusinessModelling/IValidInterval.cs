/*
 * Nullable validity bounds plus a computed IsValid flag; SimpleInterval evaluates it against now.
 */
using System;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public interface IValidInterval
    {
        DateTime? ValidFrom { get; set; }
        DateTime? ValidTo { get; set; }
        bool IsValid { get; }
    }
}
