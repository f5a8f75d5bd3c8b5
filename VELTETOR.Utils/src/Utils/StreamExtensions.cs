/*
 * Converts a stream to a byte array and a byte array to a MemoryStream, passing null through as
 * null.
 */
using System.Diagnostics.CodeAnalysis;

namespace VELTETOR.Utils;

public static class StreamExtensions
{
    [return: NotNullIfNotNull(nameof(stream))]
    public static byte[]? ToByteArray(this Stream? stream)
    {
        if (stream == null)
            return null;

        // MemoryStream.ToArray copies the whole content regardless of Position, while other
        // streams are copied from their current position.
        if (stream is MemoryStream memoryStream)
            return memoryStream.ToArray();

        using (var ms = new MemoryStream())
        {
            stream.CopyTo(ms);
            return ms.ToArray();
        }
    }

    [return: NotNullIfNotNull(nameof(bytes))]
    public static MemoryStream? ToMemoryStream(this byte[]? bytes)
    {
        if (bytes == null)
            return null;

        return new MemoryStream(bytes);
    }
}
