/*
 * Exposes a read-only Id whose declared type is Int32.
 */
using System;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public interface IInt16IdentifiedObject
    {
        Int32 Id { get; }
    }
}
