namespace VELTETOR.Enterprise.BusinessModelling.Attributes;

/// <summary>
/// An empty value of the member is stored as null.
/// </summary>
[AttributeUsage(AttributeTargets.Property, Inherited = true)]
public sealed class NullifierAttribute : Attribute
{
}
