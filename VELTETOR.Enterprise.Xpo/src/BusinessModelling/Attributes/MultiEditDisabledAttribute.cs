#nullable enable
namespace VELTETOR.Enterprise.BusinessModelling.Attributes
{
    using System;

    /// <summary>
    /// Do not allow a certain type or property to be multi-edited.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class MultiEditDisabledAttribute : Attribute
    { }
}
