/*
 * Identifies an object by a single read-only Guid value.
 */
using System;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public interface IGuidIdentifiedObject
    {
        Guid Guid { get; }
    }
}
