using System.Diagnostics.CodeAnalysis;


namespace VELTETOR.UniversalConsole.Options;

/// <summary>
///     Option value executor and parser (parameter without specified value)
/// </summary>
internal sealed class FlagOptionExecutor(Action action) : OptionExecutor
{
    /// <summary>
    /// A flag takes no value; the constructor rejects a null action.
    /// </summary>
    public Action Action { get; } = action ?? throw new ArgumentNullException(nameof(action));

    /// <inheritdoc />
    public override ConsoleOptionType Type => ConsoleOptionType.Flag;

    /// <inheritdoc />
    public override void Execute(string? value)
    {
        // The value is ignored, so "--flag=x" still only runs the action.
        Action();
    }
}
