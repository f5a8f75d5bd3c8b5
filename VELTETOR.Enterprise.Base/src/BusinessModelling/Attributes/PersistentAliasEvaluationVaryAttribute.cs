/*
 * Parameterless marker for properties. It carries no data, is inherited by overriding properties
 * and may appear once.
 */
using System;

namespace VELTETOR.Enterprise.BusinessModelling.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class PersistentAliasEvaluationVaryAttribute : Attribute
    {
        public PersistentAliasEvaluationVaryAttribute()
        {
        }
    }
}
