/*
 * Replaces each single-quoted '@This.name' token in a string, quotes included, with the factory's
 * result for that name; '@This.Owner.Name' passes Owner.Name, and a null result becomes an empty
 * string.
 */
using System;
using System.Text.RegularExpressions;

namespace VELTETOR.Enterprise.Xpo;

public static class ThisInplaceReplacer
{
    private static readonly Regex QuotedThisPattern = new(
        @"'@This\.(?<name>[A-Za-z_][A-Za-z0-9_\.]*)'",
        RegexOptions.Compiled);

    public static string Replace(string input, Func<string, string> replacementFactory)
    {
        return QuotedThisPattern.Replace(
            input,
            m =>
            {
                var name = m.Groups["name"].Value;
                return replacementFactory(name) ?? string.Empty;
            });
    }
}
