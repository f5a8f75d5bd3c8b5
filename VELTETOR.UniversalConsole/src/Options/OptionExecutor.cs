namespace VELTETOR.UniversalConsole.Options;

/// <summary>
///     Option value executor and parser
/// </summary>
public abstract class OptionExecutor
{
    /// <summary>
    /// Shared no-op executor used until a real executor is assigned.
    /// </summary>
    internal static OptionExecutor Empty { get; } = new EmptyOptionExecutor();

    /// <summary>
    ///     Response option
    /// </summary>
    public abstract ConsoleOptionType Type { get; }

    /// <summary>
    ///     Labeled option
    /// </summary>
    public ConsoleOption Option { get; internal set; }

    /// <inheritdoc />
    protected internal OptionExecutor()
    {
        // Every executor starts bound to ConsoleOption.Empty; OptionSet.Add reassigns the executor
        // on the new option.
        Option = ConsoleOption.Empty;
    }

    /// <summary>
    ///     Performs operation
    /// </summary>
    /// <param name="value">Value in string format</param>
    public abstract void Execute(string? value);

    /// <summary>
    ///     Empty option. Returns back <see cref="ConsoleOptionType.Flag" /> option.
    /// </summary>
    private class EmptyOptionExecutor : OptionExecutor
    {
        /// <inheritdoc />
        public override ConsoleOptionType Type => ConsoleOptionType.Flag;

        /// <inheritdoc />
        public override void Execute(string? value)
        {
        }
    }
}
