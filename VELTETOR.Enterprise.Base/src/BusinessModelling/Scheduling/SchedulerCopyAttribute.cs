/*
 * Data-free marker for properties or fields, inherited by overriding members.
 */
using System;

namespace VELTETOR.Enterprise.BusinessModelling.Scheduling
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public sealed class SchedulerCopyAttribute : Attribute
    {
    }

}
