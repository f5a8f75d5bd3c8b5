/*
 * Data-free marker attribute for classes, properties or fields; only its presence matters.
 */
using System;

namespace VELTETOR.Enterprise.BusinessModelling.General
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class FullValidToDateTimeFormatAttribute : Attribute
    {
    }
}
