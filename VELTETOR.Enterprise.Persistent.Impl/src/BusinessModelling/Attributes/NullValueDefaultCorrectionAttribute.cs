namespace VELTETOR.Enterprise.BusinessModelling.Attributes;

/// <summary>
/// A null (or unset) duration of the member is corrected to the given default.
/// </summary>
[AttributeUsage(AttributeTargets.Property, Inherited = true)]
public sealed class NullValueDefaultCorrectionAttribute : Attribute
{
    public NullValueDefaultCorrectionAttribute(NewDateTimePreciseDurationSpan defaultValue)
    {
        DefaultValue = defaultValue;
    }

    public NewDateTimePreciseDurationSpan DefaultValue { get; }
}
