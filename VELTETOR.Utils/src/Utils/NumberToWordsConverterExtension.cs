/*
 * Spells a number out in words. The int, long, float and double overloads cast to decimal and pass
 * it to the decimal overload, which picks the converter by language.
 */
using VELTETOR.Utils.Text;

namespace VELTETOR.Utils;

public static class NumberToWordsConverterExtension
{
    public static string ConvertToWords(this int number, ConvertLanguage convertLanguage)
    {
        return ((decimal) number).ConvertToWords(convertLanguage);
    }

    public static string ConvertToWords(this long number, ConvertLanguage convertLanguage)
    {
        return ((decimal) number).ConvertToWords(convertLanguage);
    }

    /// <summary>
    /// A float that is NaN, infinite or outside decimal's range throws OverflowException on this
    /// cast, before any converter runs; the double overload behaves the same.
    /// </summary>
    public static string ConvertToWords(this float number, ConvertLanguage convertLanguage)
    {
        return ((decimal) number).ConvertToWords(convertLanguage);
    }

    public static string ConvertToWords(this double number, ConvertLanguage convertLanguage)
    {
        return ((decimal) number).ConvertToWords(convertLanguage);
    }

    public static string ConvertToWords(this decimal number, ConvertLanguage convertLanguage)
    {
        // Only Czech is matched here; every other ConvertLanguage value, including undefined ones,
        // falls back to English.
        return convertLanguage switch
        {
            ConvertLanguage.Czech => NumberToCzechWordsConverter.Convert(number),
            _ => NumberToEnglishWordsConverter.Convert(number)
        };
    }
}
