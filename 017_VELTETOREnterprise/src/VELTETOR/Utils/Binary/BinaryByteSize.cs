using System.Globalization;

namespace VELTETOR.Utils.Binary;

/// <summary>
/// A size in bytes, read from text with binary units (1 KB = 1024 B).
/// </summary>
public readonly struct BinaryByteSize
{
    private static readonly string[] Units = { "B", "KB", "MB", "GB", "TB" };

    public BinaryByteSize(long bytes)
    {
        Bytes = bytes;
    }

    public long Bytes { get; }

    /// <summary>
    /// Reads a number with an optional unit, e.g. "10MB", "1.5 GB" or "512" (bytes).
    /// </summary>
    public static BinaryByteSize Parse(string text)
    {
        var value = text.Trim();
        var unitStart = value.Length;
        while (unitStart > 0 && char.IsLetter(value[unitStart - 1]))
        {
            unitStart--;
        }

        var unit = value.Substring(unitStart).ToUpperInvariant();
        var exponent = unit.Length == 0 ? 0 : Array.IndexOf(Units, unit);
        if (exponent < 0)
        {
            throw new FormatException($"'{text}' is not a size; the unit must be one of {string.Join(", ", Units)}.");
        }

        var number = double.Parse(value.Substring(0, unitStart).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
        return new BinaryByteSize((long)Math.Round(number * Math.Pow(1024, exponent)));
    }
}
