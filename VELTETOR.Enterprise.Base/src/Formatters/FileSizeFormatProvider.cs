using System;
using System.Globalization;

namespace VELTETOR.Utils.Formatters
{
    /// <summary>
    /// Formats a byte count as a file size with the "fs" format, e.g. 1536 as "1.50 KB". An
    /// optional digit count may follow ("fs0", "fs1"); the default is two decimals. Other
    /// formats and non-numeric values are formatted as usual.
    /// </summary>
    public class FileSizeFormatProvider : IFormatProvider, ICustomFormatter
    {
        private const string FileSizeFormat = "fs";

        private static readonly string[] Units = { "B", "KB", "MB", "GB", "TB", "PB" };

        public object? GetFormat(Type? formatType)
        {
            // Only ICustomFormatter requests are answered, which lets string.Format route
            // arguments to Format below.
            if (formatType != typeof(ICustomFormatter)) return null;

            return this;
        }

        public string Format(string? format, object? arg, IFormatProvider? formatProvider)
        {
            if (format == null || !format.StartsWith(FileSizeFormat, StringComparison.OrdinalIgnoreCase) || !IsNumber(arg))
            {
                return DefaultFormat(format, arg);
            }

            int decimals = 2;
            string precision = format.Substring(FileSizeFormat.Length);
            if (precision.Length > 0 && !int.TryParse(precision, NumberStyles.None, CultureInfo.InvariantCulture, out decimals))
            {
                return DefaultFormat(format, arg);
            }

            // Binary units: each step is 1024 times the previous one.
            decimal size = Convert.ToDecimal(arg, CultureInfo.InvariantCulture);
            int unit = 0;
            while (Math.Abs(size) >= 1024 && unit < Units.Length - 1)
            {
                size /= 1024;
                unit++;
            }

            // Whole bytes get no decimals.
            string number = unit == 0
                ? size.ToString("0", CultureInfo.CurrentCulture)
                : size.ToString("N" + decimals.ToString(CultureInfo.InvariantCulture), CultureInfo.CurrentCulture);
            return number + " " + Units[unit];
        }

        private static bool IsNumber(object? arg)
        {
            return arg is sbyte || arg is byte || arg is short || arg is ushort || arg is int || arg is uint
                || arg is long || arg is ulong || arg is float || arg is double || arg is decimal;
        }

        private static string DefaultFormat(string? format, object? arg)
        {
            if (arg is IFormattable formattable)
            {
                return formattable.ToString(format, CultureInfo.CurrentCulture);
            }
            return arg?.ToString() ?? string.Empty;
        }
    }
}
