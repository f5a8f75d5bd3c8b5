using VELTETOR.UniversalConsole.Exceptions;

namespace VELTETOR.UniversalConsole.Options;

/// <summary>
///     Contains the data of the setting option provided by user
/// </summary>
public class ConsoleOption
{
    /// <summary>
    /// Options built here always carry the owning command and the executor's type; the executor is
    /// replaced after construction.
    /// </summary>
    internal ConsoleOption(ConsoleCommand command,
        ConsoleOptionType optionType)
    {
        Command = command;
        Type = optionType;
        Executor = OptionExecutor.Empty;
    }

    /// <summary>
    /// The flag parameter only separates this constructor from the internal one; it leaves Command
    /// as ConsoleCommand.Empty and Type as Flag.
    /// </summary>
    private ConsoleOption(bool c)
    {
        Executor = OptionExecutor.Empty;
    }


    /// <summary>
    /// Placeholder option, so an executor that is not yet attached to a real option never holds
    /// null.
    /// </summary>
    internal static ConsoleOption Empty { get; } = new ConsoleOption(true);


    /// <summary>
    ///     Console command that contains this setting
    /// </summary>
    public ConsoleCommand Command { get; } = ConsoleCommand.Empty;

    /// <summary>
    ///     Description for the option
    /// </summary>
    public string Description { get; internal set; } = default!;

    /// <summary>
    ///     Executor that represents this option
    /// </summary>
    public OptionExecutor Executor { get; internal set; }

    /// <summary>
    ///     Complete setting ID, contain all specified parameters.
    ///     For example: -param1:val1|--param2:val2
    /// </summary>
    public string FullId { get; internal set; } = string.Empty;

    /// <summary>
    ///     Raw parameter setting symbol that has been set.
    ///     For example: -param1:val1
    /// </summary>
    public string Original { get; internal set; } = string.Empty;

    /// <summary>
    ///     Value entered in the description (can be <see langword="null" />)
    /// </summary>
    public OptionValue? Value { get; internal set; }

    /// <summary>
    ///     Indicates if this setting is required.
    /// </summary>
    public bool IsRequired { get; internal set; }

    /// <summary>
    ///     List of parameter names entered in the description
    /// </summary>
    public string[] Names { get; internal set; } = default!;

    /// <summary>
    ///     Type of option.
    ///     <see cref="ConsoleOptionType.Flag" /> - Option does not need a specified value
    ///     <see cref="ConsoleOptionType.Option" /> - The Option must have a specified value
    /// </summary>
    public ConsoleOptionType Type { get; }
}
