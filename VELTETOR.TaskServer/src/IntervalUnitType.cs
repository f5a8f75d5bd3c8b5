namespace VELTETOR.TaskServer;

/// <summary>
/// The interval unit of the trigger.
/// </summary>
public enum IntervalUnitType
{
    /// <summary>
    /// A milisecond interval base unit.
    /// </summary>
    Millisecond,

    /// <summary>
    /// A second interval base unit.
    /// </summary>
    Second,

    /// <summary>
    /// A minute interval base unit.
    /// </summary>
    Minute,

    /// <summary>
    /// A hour interval base unit.
    /// </summary>
    Hour,

    /// <summary>
    /// A days interval base unit.
    /// </summary>
    Day,

    /// <summary>
    /// A week interval base unit.
    /// </summary>
    Week,

    /// <summary>
    /// A month interval base unit.
    /// </summary>
    Month,

    /// <summary>
    /// A year interval base unit.
    /// </summary>
    Year
}
