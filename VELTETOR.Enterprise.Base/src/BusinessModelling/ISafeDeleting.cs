/*
 * Re-declares DateSafelyDeleted from IBaseSafeDeleting with a setter added.
 */
using System;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public interface ISafeDeleting : IBaseSafeDeleting
    {
        new DateTime? DateSafelyDeleted { get; set; }
    }
}
