// Stands in for DevExpress.ExpressApp.Data.KeyAttribute (marks the key property of a class XPO does not store),
// written from this project's callers.
using System;

namespace DevExpress.ExpressApp.Data
{
    /// <summary>The property whose value identifies the object; XAF reads it as the key member of non-persistent classes.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public sealed class KeyAttribute : Attribute
    {
    }
}
