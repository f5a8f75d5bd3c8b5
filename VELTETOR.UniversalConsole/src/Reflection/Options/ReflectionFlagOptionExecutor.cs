/*
 * Sets a property on the option's command to true when a flag option is seen, ignoring the value
 * string. The property is written through its public setter when one exists, and otherwise through
 * Type.InvokeMember with public and non-public instance binding.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

using VELTETOR.UniversalConsole.Options;

namespace VELTETOR.UniversalConsole.Reflection.Options;

/// <summary>
///     Option executor for reflection
/// </summary>
[RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
internal sealed class ReflectionFlagOptionExecutor(PropertyInfo propertyInfo) : VELTETOR.UniversalConsole.Options.OptionExecutor
{
    public PropertyInfo PropertyInfo { get; } = propertyInfo ?? throw new ArgumentNullException(nameof(propertyInfo));


    /// <inheritdoc />
    public override ConsoleOptionType Type => ConsoleOptionType.Flag;

    /// <inheritdoc />
    public override void Execute(string? value)
    {
        // GetSetMethod(false) returns only a public setter, so a private or internal setter yields
        // null here and the write falls through to InvokeMember.
        MethodInfo? setMethod = PropertyInfo.GetSetMethod(false);
        if (setMethod is null)
        {
            PropertyInfo.DeclaringType?.InvokeMember(PropertyInfo.Name,
                BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.SetProperty,
                binder: null, target: Option.Command, args: [true]);
        }
        else
        {
            setMethod.Invoke(obj: Option.Command, parameters: [true]);
        }
    }
}
