/*
 * Holds a caption's default text and per-language overrides.
 */
using VELTETOR.Utils;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.Xaf.Win.Code.Layout
{
    public class LayoutLocalizer
    {
        public string DefaultLocalization { get; }
        private Dictionary<string, string> Localization { get; }
        /// <summary>
        /// The default must not be null or whitespace, so a lookup always has text to fall back on.
        /// </summary>
        public LayoutLocalizer(string defaultValue)
        {
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(defaultValue, nameof(defaultValue));
            Localization = new Dictionary<string, string>();
            DefaultLocalization = defaultValue;
        }
        /// <summary>
        /// A second value for the same language replaces the first.
        /// </summary>
        public void AddLocalization(string language, string value)  => Localization[language] = value;
        /// <summary>
        /// Falls back to the default when the language has no entry.
        /// </summary>
        public string GetLocalziation(string language) => Localization.TryGetValue(language, out string? labelValue) ? labelValue : DefaultLocalization;
    }
}
