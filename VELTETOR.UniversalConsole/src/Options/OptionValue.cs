namespace VELTETOR.UniversalConsole.Options;

/// <summary>
///     Contains the value read for the setting
/// </summary>
public class OptionValue(string value)
{
    /// <summary>
    ///     Value read for the setting
    /// </summary>
    public string Value { get; } = value;

    /// <summary>
    /// Returns the raw value, which can be null when a blank value followed '='.
    /// </summary>
    public override string ToString()
    {
        return Value;
    }
}
