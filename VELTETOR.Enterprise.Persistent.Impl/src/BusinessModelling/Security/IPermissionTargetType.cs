/*
 * Exposes, as TargetType, the Type that a permission object applies to.
 */
using System;

namespace VELTETOR.Enterprise.BusinessModelling.Security
{
    public interface IPermissionTargetType
    {
        Type TargetType { get; }
    }
}
