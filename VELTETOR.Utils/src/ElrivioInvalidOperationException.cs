using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace VELTETOR;

/// <summary>
/// Guard helpers for the state of an object rather than its arguments: they throw
/// <see cref="InvalidOperationException"/>, naming the checked member by the caller's expression.
/// </summary>
public static class ElrivioInvalidOperationException
{
	public static void ThrowIfNull([NotNull] object? value, [CallerArgumentExpression("value")] string? name = null)
	{
		if (value == null)
			throw new InvalidOperationException($"'{name}' cannot be null!");
	}

	public static T ThrowIfNotType<T>([NotNull] object? value, [CallerArgumentExpression("value")] string? name = null)
	{
		ThrowIfNull(value, name);

		if (value is T typedValue)
			return typedValue;

		throw new InvalidOperationException($"'{name}' is not '{typeof(T).FullName}'! Value: {value}, Type: {value.GetType().FullName}");
	}

	public static DirectoryInfo ThrowIfDirectoryDoesNotExist([NotNull] string? directoryPath, [CallerArgumentExpression("directoryPath")] string? name = null)
	{
		if (string.IsNullOrWhiteSpace(directoryPath))
			throw new InvalidOperationException($"'{name}' cannot be null or white space!");

		var directory = new DirectoryInfo(directoryPath);
		if (!directory.Exists)
			throw new InvalidOperationException($"Directory '{directory.FullName}' does not exist! ('{name}')");

		return directory;
	}
}
