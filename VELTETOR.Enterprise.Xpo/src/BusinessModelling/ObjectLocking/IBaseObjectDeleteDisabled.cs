/*
 * Extends IGuidIdentifiedObject with a delete-disabled flag and an enumeration of
 * DeleteDisabledReason items.
 */
using System.Collections.Generic;

namespace VELTETOR.Enterprise.BusinessModelling.ObjectLocking
{
    public interface IBaseObjectDeleteDisabled : IGuidIdentifiedObject
    {
        bool IsDeleteDisabled { get; }

        IEnumerable<DeleteDisabledReason> GetDeleteDisabledReasons();
    }
}
