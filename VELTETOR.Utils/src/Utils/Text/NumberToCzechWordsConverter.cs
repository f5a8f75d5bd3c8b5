/*
 * Spells decimals in Czech by passing Czech words and a callback to the generic converter in
 * NumberToEnglishWordsConverter. ConvertScaledGroup chooses the scale noun of each group in its
 * grammatical number. ConvertGroup spells a group of up to three digits. GetUnit switches one and
 * two to their feminine forms when the scale noun is feminine.
 */
using System.Text;

namespace VELTETOR.Utils.Text;

/// <summary>
/// Writes a number in Czech words, e.g. 2345 as "dva tisíce tři sta čtyřicet pět" and -1.5 as
/// "mínus jeden celá pět". The digits after the decimal point are read one by one.
/// </summary>
public static class NumberToCzechWordsConverter
{
    private static readonly string[] Units =
    {
        "nula", "jeden", "dva", "tři", "čtyři", "pět", "šest", "sedm", "osm", "devět", "deset",
        "jedenáct", "dvanáct", "třináct", "čtrnáct", "patnáct", "šestnáct", "sedmnáct", "osmnáct", "devatenáct"
    };

    /// <summary>
    /// Entries 0 and 1 stay empty because ConvertGroup reads this table only for rests of 20 or
    /// more.
    /// </summary>
    private static readonly string[] Tens = { "", "", "dvacet", "třicet", "čtyřicet", "padesát", "šedesát", "sedmdesát", "osmdesát", "devadesát" };

    private static readonly string[] Hundreds = { "", "sto", "dvě stě", "tři sta", "čtyři sta", "pět set", "šest set", "sedm set", "osm set", "devět set" };

    /// <summary>
    /// Forms of each power of thousand: for 1, for 2-4, for 5 and more; and whether the noun is feminine.
    /// </summary>
    private static readonly (string One, string Few, string Many, bool Feminine)[] Scales =
    {
        ("", "", "", false),
        ("tisíc", "tisíce", "tisíc", false),
        ("milion", "miliony", "milionů", false),
        ("miliarda", "miliardy", "miliard", true),
        ("bilion", "biliony", "bilionů", false),
        ("biliarda", "biliardy", "biliard", true),
        ("trilion", "triliony", "trilionů", false),
        ("triliarda", "triliardy", "triliard", true),
        ("kvadrilion", "kvadriliony", "kvadrilionů", false),
        ("kvadriliarda", "kvadriliardy", "kvadriliard", true),
    };

    public static string Convert(decimal number)
    {
        return NumberToEnglishWordsConverter.Convert(number, "mínus", "celá", Units, ConvertScaledGroup);
    }

    /// <summary>
    /// For group 2 at scale 3 the feminine flag gives "dvě miliardy". For 25 at scale 2 the noun
    /// takes the many form, giving "dvacet pět milionů". Scale must be below ten, the length of
    /// Scales.
    /// </summary>
    private static string ConvertScaledGroup(int group, int scale)
    {
        var (one, few, many, feminine) = Scales[scale];
        if (scale == 0)
        {
            return ConvertGroup(group, false);
        }

        // "tisíc" rather than "jeden tisíc"
        if (group == 1 && scale == 1)
        {
            return one;
        }

        // Only the whole group value chooses the form, so 22 takes the many form as well and reads
        // "dvacet dva tisíc".
        string noun = group == 1 ? one : group >= 2 && group <= 4 ? few : many;
        return $"{ConvertGroup(group, feminine)} {noun}";
    }

    private static string ConvertGroup(int number, bool feminine)
    {
        var builder = new StringBuilder();
        // Number must be below 1000, since Hundreds has ten entries, and 0 yields an empty string.
        // For 345 the result is "tři sta", a space, "čtyřicet", then " pět".
        int hundreds = number / 100;
        int rest = number % 100;
        if (hundreds > 0)
        {
            builder.Append(Hundreds[hundreds]);
        }

        if (rest > 0)
        {
            if (builder.Length > 0)
            {
                builder.Append(' ');
            }

            if (rest < 20)
            {
                builder.Append(GetUnit(rest, feminine));
            }
            else
            {
                builder.Append(Tens[rest / 10]);
                if (rest % 10 > 0)
                {
                    builder.Append(' ').Append(GetUnit(rest % 10, feminine));
                }
            }
        }

        return builder.ToString();
    }

    private static string GetUnit(int number, bool feminine)
    {
        if (feminine && number == 1)
        {
            return "jedna";
        }

        if (feminine && number == 2)
        {
            return "dvě";
        }

        return Units[number];
    }
}
