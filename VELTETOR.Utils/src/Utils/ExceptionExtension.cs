using System.Text;

namespace VELTETOR.Utils;

/// <summary>
/// Extension methods for <see cref="Exception"/>.
/// </summary>
public static class ExceptionExtension
{
    /// <summary>
    /// Text of the exception with all its inner exceptions (each with type, message and stack trace),
    /// for logs and error reports.
    /// </summary>
    public static string ToFullString(this Exception exception)
    {
        var builder = new StringBuilder();
        Append(builder, exception, 0);
        return builder.ToString().TrimEnd();
    }

    private static void Append(StringBuilder builder, Exception exception, int level)
    {
        if (level > 0)
        {
            builder.AppendLine();
            builder.AppendLine($"---> Inner exception ({level}):");
        }

        builder.AppendLine($"{exception.GetType().FullName}: {exception.Message}");
        if (!string.IsNullOrWhiteSpace(exception.StackTrace))
        {
            builder.AppendLine(exception.StackTrace);
        }

        if (exception is AggregateException aggregateException)
        {
            foreach (Exception inner in aggregateException.InnerExceptions)
            {
                Append(builder, inner, level + 1);
            }
        }
        else if (exception.InnerException != null)
        {
            Append(builder, exception.InnerException, level + 1);
        }
    }
}
