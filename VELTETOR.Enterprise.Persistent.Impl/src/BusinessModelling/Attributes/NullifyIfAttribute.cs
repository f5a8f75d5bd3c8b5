namespace VELTETOR.Enterprise.BusinessModelling.Attributes;

/// <summary>
/// Says when a numeric member is stored as null: when it is zero, when it is negative.
/// </summary>
[AttributeUsage(AttributeTargets.Property, Inherited = true)]
public sealed class NullifyIfAttribute : Attribute
{
    public NullifyIfAttribute(bool ifZero, bool ifNegative)
    {
        IfZero = ifZero;
        IfNegative = ifNegative;
    }

    public bool IfZero { get; }

    public bool IfNegative { get; }
}
