/*
 * Converts an option's raw string into T and writes it, by reflection, into a property of the
 * command that owns the option. Missing or empty input yields default(T) for nullable types and
 * string, and a ConsoleException otherwise; other input goes through DefaultConverter. The write
 * uses the public setter if there is one, else InvokeMember.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

using VELTETOR.UniversalConsole.Exceptions;
using VELTETOR.UniversalConsole.Options;
using VELTETOR.Utils;
using VELTETOR.Utils.Converters;

namespace VELTETOR.UniversalConsole.Reflection.Options;

/// <summary>
///     Option executor for reflection
/// </summary>
[RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
internal sealed class ReflectionGenericOptionExecutor<T>(PropertyInfo propertyInfo) : OptionExecutor
{
    private PropertyInfo PropertyInfo { get; } = propertyInfo ?? throw new ArgumentNullException(nameof(propertyInfo));

    /// <inheritdoc />
    public override ConsoleOptionType Type => ConsoleOptionType.Option;

    /// <inheritdoc />
    public override void Execute(string? value)
    {
        var convertedValue = default(T);
        if (string.IsNullOrEmpty(value))
        {
            Type type = typeof(T);
            // With T as int and an argument such as '--count=', the value arrives null and this
            // throws before any property is touched.
            var isNullable = type.IsNullable() || type == typeof(string);
            if (!isNullable)
            {
                throw new ConsoleException(Option.Command!.Application!, Option.Command!,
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

        // Conversion finishes before the setter is looked up, so a failed conversion leaves the
        // property unchanged.
        MethodInfo? setMethod = PropertyInfo.GetSetMethod(false);
        if (setMethod is null)
        {
            PropertyInfo.DeclaringType?.InvokeMember(PropertyInfo.Name,
                BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.SetProperty,
                binder: null, target: Option.Command, args: [convertedValue]);
        }
        else
        {
            setMethod.Invoke(obj: Option.Command, parameters: [convertedValue]);
        }
    }
}
