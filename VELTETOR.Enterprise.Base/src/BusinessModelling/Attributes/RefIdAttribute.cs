/*
 * Parameterless marker attribute for a property, allowed at most once per property.
 */
using System;

namespace VELTETOR.Enterprise.BusinessModelling.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class RefIdAttribute : Attribute
    {
        public RefIdAttribute()
        {
        }
    }
}
