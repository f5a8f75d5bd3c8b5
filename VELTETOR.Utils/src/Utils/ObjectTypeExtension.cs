#region Using directives

using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

#endregion

namespace VELTETOR.Utils
{
/// <summary>
/// The type check that callers (004's connector repositories, 007's MQTT mapping) make on a value as an extension;
/// it is the one of <see cref="ElrivioArgumentException.ThrowIfNotType{T}"/>.
/// </summary>
public static class ObjectTypeExtension
{
    public static T ThrowIfNotType<T>([NotNull] this object? value, [CallerArgumentExpression("value")] string? paramName = null)
        => ElrivioArgumentException.ThrowIfNotType<T>(value, paramName);
}
}
