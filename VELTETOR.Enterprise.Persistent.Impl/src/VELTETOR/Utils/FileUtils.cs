using System.Security.Cryptography;
using System.Text;

namespace VELTETOR.Utils;

/// <summary>
/// Helpers for files and for hashing text.
/// </summary>
public static class FileUtils
{
    /// <summary>
    /// The hash of the UTF-8 bytes of the text, Base64 encoded.
    /// </summary>
    public static string GetBase64EncodedHash(string stringValue, HashAlgorithmType hashAlgorithmType = HashAlgorithmType.SHA256)
    {
        using HashAlgorithm algorithm = hashAlgorithmType switch
        {
            HashAlgorithmType.SHA256 => SHA256.Create(),
            _ => throw new ArgumentOutOfRangeException(nameof(hashAlgorithmType), hashAlgorithmType, null)
        };
        return Convert.ToBase64String(algorithm.ComputeHash(Encoding.UTF8.GetBytes(stringValue)));
    }

    /// <summary>
    /// Writes the whole content of the stream (from its start) to the file, replacing the file.
    /// </summary>
    public static void SaveStreamToFile(Stream stream, string fileName)
    {
        stream.Position = 0;
        using var file = File.Create(fileName);
        stream.CopyTo(file);
    }

    /// <summary>
    /// The full path of a file named after <paramref name="fileName"/> with the extension that does
    /// not exist yet in the directory: "name.ext", else "name (1).ext", "name (2).ext" and so on.
    /// </summary>
    public static string FindAvailableFileNameInDirectory(string directory, string fileName, string extension)
    {
        var suffix = string.IsNullOrEmpty(extension) ? string.Empty : "." + extension.TrimStart('.');
        var path = Path.Combine(directory, fileName + suffix);
        for (var i = 1; File.Exists(path); i++)
        {
            path = Path.Combine(directory, $"{fileName} ({i}){suffix}");
        }

        return path;
    }
}
