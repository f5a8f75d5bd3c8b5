using System;
using System.Globalization;

namespace VELTETOR.Enterprise.UI.Formatting
{
    /// <summary>
    /// A standard display format offered for a column: its caption, the format string and an
    /// example of a value written with it.
    /// </summary>
    public class StringFormat
    {
        /// <summary>
        /// The value the example is written from.
        /// </summary>
        private readonly object _sampleValue;

        /// <summary>
        /// Gets the kind of values the format is for.
        /// </summary>
        public StringFormatType FormatType { get; }

        /// <summary>
        /// Gets the name of the format.
        /// </summary>
        public string Caption { get; }

        /// <summary>
        /// Gets the display format string ("{0:...}").
        /// </summary>
        public string DisplayFormat { get; }

        /// <summary>
        /// Gets the sample value written with this format in the current culture.
        /// </summary>
        public string Example => string.Format(CultureInfo.CurrentCulture, DisplayFormat, _sampleValue);

        public StringFormat(StringFormatType formatType, string caption, string displayFormat, object sampleValue)
        {
            FormatType = formatType;
            Caption = caption;
            DisplayFormat = displayFormat ?? throw new ArgumentNullException(nameof(displayFormat));
            _sampleValue = sampleValue;
        }
    }
}
