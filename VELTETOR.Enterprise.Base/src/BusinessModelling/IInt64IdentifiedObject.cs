/*
 * Identifies an object by a read-only 64-bit integer Id.
 */
using System;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public interface IInt64IdentifiedObject
    {
        Int64 Id { get; }
    }
}
