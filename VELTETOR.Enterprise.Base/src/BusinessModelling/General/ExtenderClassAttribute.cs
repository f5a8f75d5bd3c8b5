/*
 * Parameterless class marker attribute, allowed once per class, carrying no data.
 */
using System;

namespace VELTETOR.Enterprise.BusinessModelling.General
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ExtenderClassAttribute : Attribute
    {
        public ExtenderClassAttribute()
        {}
    }
}
