/*
 * Exposes a nullable safe-deletion date, read-only here; ISafeDeleting adds the setter.
 */
using System;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public interface IBaseSafeDeleting
    {
        DateTime? DateSafelyDeleted { get; }
    }
}
