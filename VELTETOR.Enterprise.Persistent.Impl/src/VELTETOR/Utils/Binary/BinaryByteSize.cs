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
    /// A size of the given number of bytes.
    /// </summary>
    public static BinaryByteSize FromBytes(long bytes) => new BinaryByteSize(bytes);

    /// <summary>
    /// Reads a size from a number (a byte count) or from text as <see cref="Parse"/> reads it.
    /// Text that is no size throws when <paramref name="throwOnInvalidText"/> is set, else counts as zero bytes.
    /// </summary>
    public static BinaryByteSize FromObject(object value, BinarySizeOverflowMode overflowMode, bool throwOnInvalidText)
    {
        switch (value)
        {
            case BinaryByteSize size:
                return size;
            case string text:
                if (string.IsNullOrWhiteSpace(text))
                {
                    return FromBytes(0);
                }

                try
                {
                    return Parse(text);
                }
                catch (FormatException) when (!throwOnInvalidText)
                {
                    return FromBytes(0);
                }
            default:
                // Numbers outside the range of a long overflow with an exception.
                return FromBytes(Convert.ToInt64(value, CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// The size in the largest unit that keeps the number at least 1, e.g. "1.5 MB", "1.5 M" or "1.5 MiB".
    /// </summary>
    public string ToString(BinaryPostfix postfix)
    {
        var exponent = 0;
        double number = Bytes;
        while (Math.Abs(number) >= 1024 && exponent < Units.Length - 1)
        {
            number /= 1024;
            exponent++;
        }

        var unit = exponent == 0
            ? "B"
            : postfix switch
            {
                BinaryPostfix.OneLetter => Units[exponent].Substring(0, 1),
                BinaryPostfix.IEC => Units[exponent].Substring(0, 1) + "iB",
                _ => Units[exponent]
            };
        return $"{Math.Round(number, 2).ToString(CultureInfo.InvariantCulture)} {unit}";
    }

    public override string ToString() => ToString(BinaryPostfix.B);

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

        // "K", "KB" and "KiB" all name kilobytes.
        var unit = value.Substring(unitStart).ToUpperInvariant().Replace("IB", "B");
        if (unit.Length == 1 && unit != "B")
        {
            unit += "B";
        }

        var exponent = unit.Length == 0 ? 0 : Array.IndexOf(Units, unit);
        if (exponent < 0)
        {
            throw new FormatException($"'{text}' is not a size; the unit must be one of {string.Join(", ", Units)}.");
        }

        var number = double.Parse(value.Substring(0, unitStart).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
        return new BinaryByteSize((long)Math.Round(number * Math.Pow(1024, exponent)));
    }
}

/// <summary>
/// How <see cref="BinaryByteSize.ToString(BinaryPostfix)"/> writes the unit.
/// </summary>
public enum BinaryPostfix
{
    /// <summary>B, KB, MB, GB, TB.</summary>
    B,
    /// <summary>B, K, M, G, T.</summary>
    OneLetter,
    /// <summary>B, KiB, MiB, GiB, TiB.</summary>
    IEC
}

/// <summary>
/// What <see cref="BinaryByteSize.FromObject"/> does with a number outside the range of a size.
/// </summary>
public enum BinarySizeOverflowMode
{
    /// <summary>No rule is set: the conversion throws an <see cref="OverflowException"/>.</summary>
    Undefined
}
