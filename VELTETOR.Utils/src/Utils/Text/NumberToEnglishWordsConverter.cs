using System.Globalization;
using System.Text;

namespace VELTETOR.Utils.Text;

/// <summary>
/// Writes a number in English words, e.g. -1234.05 as "minus one thousand two hundred thirty-four point zero five".
/// The digits after the decimal point are read one by one.
/// </summary>
public static class NumberToEnglishWordsConverter
{
    private static readonly string[] Units =
    {
        "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine", "ten",
        "eleven", "twelve", "thirteen", "fourteen", "fifteen", "sixteen", "seventeen", "eighteen", "nineteen"
    };

    private static readonly string[] Tens = { "", "", "twenty", "thirty", "forty", "fifty", "sixty", "seventy", "eighty", "ninety" };

    private static readonly string[] Scales =
    {
        "", "thousand", "million", "billion", "trillion", "quadrillion", "quintillion", "sextillion", "septillion", "octillion"
    };

    public static string Convert(decimal number)
    {
        return Convert(number, "minus", "point", Units, ConvertScaledGroup);
    }

    /// <summary>
    /// Writes the sign word, the integer part by groups of thousands (<paramref name="convertScaledGroup"/> gets a
    /// group and its power of thousand), then <paramref name="point"/> and the fraction digits in <paramref name="units"/>.
    /// Shared by the Czech and English converters.
    /// </summary>
    internal static string Convert(decimal number, string minus, string point, string[] units, Func<int, int, string> convertScaledGroup)
    {
        var words = new List<string>();
        if (number < 0)
        {
            words.Add(minus);
            number = -number;
        }

        decimal integerPart = decimal.Truncate(number);
        words.Add(ConvertInteger(integerPart, units[0], convertScaledGroup));

        string fraction = GetFractionDigits(number - integerPart);
        if (fraction.Length > 0)
        {
            words.Add(point);
            words.AddRange(fraction.Select(digit => units[digit - '0']));
        }

        return string.Join(" ", words);
    }

    private static string ConvertInteger(decimal number, string zero, Func<int, int, string> convertScaledGroup)
    {
        if (number == 0)
        {
            return zero;
        }

        var groups = new List<string>();
        int scale = 0;
        while (number > 0)
        {
            int group = (int)(number % 1000);
            if (group != 0)
            {
                groups.Insert(0, convertScaledGroup(group, scale));
            }

            number = decimal.Truncate(number / 1000);
            scale++;
        }

        return string.Join(" ", groups);
    }

    private static string ConvertScaledGroup(int group, int scale)
    {
        string groupWords = ConvertGroup(group);
        return scale == 0 ? groupWords : $"{groupWords} {Scales[scale]}";
    }

    private static string ConvertGroup(int number)
    {
        var builder = new StringBuilder();
        int hundreds = number / 100;
        int rest = number % 100;
        if (hundreds > 0)
        {
            builder.Append(Units[hundreds]).Append(" hundred");
        }

        if (rest > 0)
        {
            if (builder.Length > 0)
            {
                builder.Append(' ');
            }

            if (rest < 20)
            {
                builder.Append(Units[rest]);
            }
            else
            {
                builder.Append(Tens[rest / 10]);
                if (rest % 10 > 0)
                {
                    builder.Append('-').Append(Units[rest % 10]);
                }
            }
        }

        return builder.ToString();
    }

    /// <summary>
    /// Digits of a fraction (0 &lt;= fraction &lt; 1) without trailing zeros; empty for zero.
    /// </summary>
    internal static string GetFractionDigits(decimal fraction)
    {
        if (fraction == 0)
        {
            return string.Empty;
        }

        string text = fraction.ToString(CultureInfo.InvariantCulture);
        int separator = text.IndexOf('.');
        return separator < 0 ? string.Empty : text.Substring(separator + 1).TrimEnd('0');
    }
}
