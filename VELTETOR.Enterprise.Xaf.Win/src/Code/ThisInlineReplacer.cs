/*
 * Replaces each @This.path placeholder in a string with text that a caller-supplied factory builds
 * from the dotted path.
 */
using System;
using System.Text.RegularExpressions;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Win.Code
{
    public static class ThisInlineReplacer
    {
        private static readonly Regex ThisPattern = new Regex(@"@This\.(?<name>[A-Za-z_][A-Za-z0-9_]*(?:\.[A-Za-z_][A-Za-z0-9_]*)*)", RegexOptions.Compiled);

        public static string ReplaceAll(string input, Func<string, string> replacementFactory)
        {
            ElrivioArgumentException.ThrowIfNull(input, nameof(input));
            ElrivioArgumentException.ThrowIfNull(replacementFactory, nameof(replacementFactory));

            return ThisPattern.Replace(input, m =>
            {
                var name = m.Groups["name"].Value;

                // Called once per match, so repeated placeholders invoke the factory repeatedly.
                string value = replacementFactory(name);
                // A null replacement removes the placeholder rather than leaving it in the text.
                return value ?? string.Empty;
            });
        }
    }
}
