namespace VELTETOR.Utils;

/// <summary>
/// Extensions for <see cref="bool"/> values.
/// </summary>
public static class BooleanExtension
{
    /// <summary>
    /// The negation of the value, readable at the end of a call chain: <c>IsPersistent.Not()</c>.
    /// </summary>
    public static bool Not(this bool value) => !value;
}
