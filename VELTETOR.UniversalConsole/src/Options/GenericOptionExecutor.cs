/*
 * Turns an option's raw string into a T and passes it to the supplied action. A missing or empty
 * value becomes default(T) when T is nullable or string, and otherwise raises a ConsoleException
 * naming the option and its command. Any other value goes through DefaultConverter.
 */
using VELTETOR.UniversalConsole.Exceptions;
using VELTETOR.Utils;
using VELTETOR.Utils.Converters;

namespace VELTETOR.UniversalConsole.Options;

/// <summary>
///     Option value executor and parser
/// </summary>
internal sealed class GenericOptionExecutor<T>(Action<T> action) : OptionExecutor
{
    private Action<T> Action { get; } = action ?? throw new ArgumentNullException(nameof(action));

    /// <inheritdoc />
    public override ConsoleOptionType Type => ConsoleOptionType.Option;

    /// <inheritdoc />
    public override void Execute(string? value)
    {
        T? convertedValue = default;
        if (string.IsNullOrEmpty(value))
        {
            Type type = typeof(T);
            // Because string counts as nullable here, an argument such as '--name=' passes a null
            // string to the action instead of failing.
            var isNullable = type.IsNullable() || type == typeof(string);
            if (!isNullable)
            {
                throw new ConsoleException(Option.Command!.Application ?? new ConsoleApplication(), Option.Command!,
                    "Option '" + Option.Original + "' doesn't have value. Type '" + type.FullName +
                    "' is not nullable! " + "Command: " +
                    Option.Command?
                        .Name);
            }
        }
        else
        {
            convertedValue = DefaultConverter.ConvertToTypeFromNotNull<T>(value);
        }

        Action(convertedValue!);
    }
}
