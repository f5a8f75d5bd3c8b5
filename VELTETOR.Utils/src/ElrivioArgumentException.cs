/*
 * Guard helpers that check a method argument and throw ArgumentNullException or ArgumentException
 * carrying the parameter name. CallerArgumentExpression fills that name with the caller's own
 * argument text, so ThrowIfNull(order.Customer) reports "order.Customer". The NotNull attributes
 * let the compiler treat the argument as non-null once a check returns. Apart from ThrowIfNull
 * itself, each check settles null through ThrowIfNull first, so a null argument always gives
 * ArgumentNullException. The file and directory checks return the FileInfo or DirectoryInfo they
 * built.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace VELTETOR;

public static class ElrivioArgumentException
{
	public static void ThrowIfNull([NotNull] object? argument, [CallerArgumentExpression("argument")] string? paramName = null)
	{
		if (argument == null)
			throw new ArgumentNullException(paramName, "Argument cannot be null!");
	}

	public static void ThrowIfNullOrEmpty([NotNull] string? argument,
		[CallerArgumentExpression("argument")] string? paramName = null)
	{
		if (String.IsNullOrEmpty(argument))
		{
			// IsNullOrEmpty is true for both null and "", so this call sorts them: null throws
			// ArgumentNullException here, and only "" goes on to the ArgumentException.
			ThrowIfNull(argument, paramName);
			throw new ArgumentException("Argument cannot be empty!", paramName);
		}
	}
	public static void ThrowIfNullOrWhiteSpace([NotNull] string? argument,
		[CallerArgumentExpression("argument")] string? paramName = null)
	{
		if (String.IsNullOrWhiteSpace(argument))
		{
			// An empty string also reaches this line and gets the "white space" message.
			ThrowIfNull(argument, paramName);
			throw new ArgumentException("Argument cannot be white space!", paramName);
		}
	}

	public static void ThrowIfNotAssignableFrom<T>([NotNull] Type? argument,
		[CallerArgumentExpression("argument")] string? paramName = null)
	{
		ThrowIfNull(argument, paramName);

		// Passes when the given type is T or derives from or implements it; for example
		// ThrowIfNotAssignableFrom<Stream>(typeof(MemoryStream)) returns without throwing.
		if (!typeof(T).IsAssignableFrom(argument))
			throw new ArgumentException($"Argument is not assignable from '{typeof(T)}'! Argument value: {argument}", paramName);
	}

	public static DirectoryInfo ThrowIfDirectoryDoesNotExist([NotNull] string? directoryPath,
		[CallerArgumentExpression("directoryPath")] string? paramName = null)
	{
		ThrowIfNullOrWhiteSpace(directoryPath, paramName);
		var directory = new DirectoryInfo(directoryPath);
		// Exists is also false when the path names a file rather than a directory; a relative path
		// is shown in the message as its full path.
		if (!directory.Exists)
			throw new ArgumentException($"Directory '{directory.FullName}' does not exists! Argument value: {directoryPath}", paramName);

		return directory;
	}

	/// <summary>
	/// Declared as an extension, so it can also be called as filePath.ThrowIfFileDoesNotExist().
	/// </summary>
	public static FileInfo ThrowIfFileDoesNotExist([NotNull] this string? filePath,
		[CallerArgumentExpression("filePath")] string? paramName = null)
	{
		ThrowIfNullOrWhiteSpace(filePath, paramName);
		var file = new FileInfo(filePath);
		if (!file.Exists)
			throw new ArgumentException($"File '{file.FullName}' does not exists! Argument value: {filePath}", paramName);

		return file;
	}

	public static T ThrowIfNotType<T>([NotNull] object? argument, [CallerArgumentExpression("argument")] string? paramName = null)
	{
		ThrowIfNull(argument, paramName);

		if (argument is T typedArgument)
			return typedArgument;

		throw new ArgumentException($"Argument is not '{typeof(T).FullName}'! Argument value: {argument}, Argument type: {argument.GetType().FullName}", paramName);
	}


	public static void ThrowIfNullOrEmpty<T>([NotNull] ICollection<T> argument,
		[CallerArgumentExpression("argument")] string? paramName = null)
	{
		ThrowIfNull(argument, paramName);
		// Only the count is checked; null elements pass.
		if (argument.Count == 0)
			throw new ArgumentException("Collection is empty!", paramName);
	}

	public static void ThrowIfGreaterThan<T>(T argument, T limit,
		[CallerArgumentExpression("argument")] string? paramName = null) where T : IComparable<T>
	{
		// A non-nullable value type is never null here, so for those types only the comparison can
		// throw.
		ThrowIfNull(argument, paramName);
		// Strictly greater throws: ThrowIfGreaterThan(5, 5) passes, while ThrowIfGreaterThan(6, 5)
		// throws.
		if (argument.CompareTo(limit) > 0)
			throw new ArgumentException($"Argument cannot be greater than {limit}! Value: {argument}", paramName);
	}

	public static void ThrowIfGreaterOrEqualThan<T>(T argument, T limit,
		[CallerArgumentExpression("argument")] string? paramName = null) where T : IComparable<T>
	{
		ThrowIfNull(argument, paramName);
		// Unlike ThrowIfGreaterThan, an equal value also throws: ThrowIfGreaterOrEqualThan(5, 5)
		// throws.
		if (argument.CompareTo(limit) >= 0)
			throw new ArgumentException($"Argument cannot be greater or equal than {limit}! Value: {argument}", paramName);
	}

	public static void ThrowIfLesserThan<T>(T argument, T limit,
		[CallerArgumentExpression("argument")] string? paramName = null) where T : IComparable<T>
	{
		ThrowIfNull(argument, paramName);
		if (argument.CompareTo(limit) < 0)
			throw new ArgumentException($"Argument cannot be lesser than {limit}! Value: {argument}", paramName);
	}

	public static void ThrowIfLesserOrEqualThan<T>(T argument, T limit,
		[CallerArgumentExpression("argument")] string? paramName = null) where T : IComparable<T>
	{
		ThrowIfNull(argument, paramName);
		if (argument.CompareTo(limit) <= 0)
			throw new ArgumentException($"Argument cannot be lesser or equal than {limit}! Value: {argument}", paramName);
	}

	public static void ThrowIfEquals<T>(T argument, T? obj,
		[CallerArgumentExpression("argument")] string? paramName = null) where T : IEquatable<T>
	{
		ThrowIfNull(argument, paramName);
		if (argument.Equals(obj))
			throw new ArgumentException($"Argument cannot be equal to {obj}! Value: {argument}", paramName);
	}

	public static void ThrowIfArrayNullOrEmpty([NotNull] string?[]? argument,
		[CallerArgumentExpression("argument")] string? paramName = null)
	{
		ThrowIfNull(argument, paramName);
		// Only the length is checked; null or blank entries pass.
		if (argument.Length == 0)
			throw new ArgumentException("Array is empty!", paramName);
	}
}
