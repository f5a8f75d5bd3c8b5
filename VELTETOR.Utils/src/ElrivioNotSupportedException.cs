using System.Runtime.CompilerServices;

namespace VELTETOR;

/// <summary>
/// Builds the <see cref="NotSupportedException"/> thrown for a value (mostly an enum member) that a
/// switch or a branch does not handle; the caller throws what it gets.
/// </summary>
public static class ElrivioNotSupportedException
{
	public static NotSupportedException Create(object? value, [CallerArgumentExpression("value")] string? name = null)
	{
		string typeName = value?.GetType().FullName ?? "null";
		return new NotSupportedException($"Value '{value}' of '{name}' ({typeName}) is not supported!");
	}
}
