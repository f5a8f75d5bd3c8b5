/*
 * Re-declares Guid from IGuidIdentifiedObject with a setter added.
 */
using System;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public interface IGuidIdentifiedEditableObject : IGuidIdentifiedObject
    {
        new Guid Guid { get; set; }
    }
}
