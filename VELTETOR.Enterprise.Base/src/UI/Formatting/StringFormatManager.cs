/*
 * Holds a fixed catalogue of display formats, each a composite format string paired with a sample
 * value used to preview it, and hands out the ones that suit a member's CLR type. TryGetFormatType
 * maps the type to the DateTime or Numeric kind, and GetFormatStrings filters the catalogue by
 * that kind, keeping declaration order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VELTETOR.Enterprise.UI.Formatting
{
    /// <summary>
    /// The standard display formats offered for date/time and numeric members.
    /// </summary>
    public static class StringFormatManager
    {
        /// <summary>
        /// Because the samples are fixed, every preview is the same on each run. The number's four
        /// decimals make N0, N2 and N4 differ visibly, for example 1,235, 1,234.57 and 1,234.5678
        /// in en-US.
        /// </summary>
        private static readonly DateTime SampleDateTime = new DateTime(2024, 12, 31, 13, 45, 30);
        private const decimal SampleNumber = 1234.5678m;

        /// <summary>
        /// The Percent entry divides the sample by 10000, giving 0.12345678, which {0:P} shows as
        /// about 12.35 % in en-US.
        /// </summary>
        private static readonly StringFormat[] Formats =
        {
            new StringFormat(StringFormatType.DateTime, "Short date", "{0:d}", SampleDateTime),
            new StringFormat(StringFormatType.DateTime, "Long date", "{0:D}", SampleDateTime),
            new StringFormat(StringFormatType.DateTime, "Short date and time", "{0:g}", SampleDateTime),
            new StringFormat(StringFormatType.DateTime, "Date and time", "{0:G}", SampleDateTime),
            new StringFormat(StringFormatType.DateTime, "Long date and time", "{0:F}", SampleDateTime),
            new StringFormat(StringFormatType.DateTime, "Short time", "{0:t}", SampleDateTime),
            new StringFormat(StringFormatType.DateTime, "Long time", "{0:T}", SampleDateTime),
            new StringFormat(StringFormatType.DateTime, "Month and day", "{0:M}", SampleDateTime),
            new StringFormat(StringFormatType.DateTime, "Month and year", "{0:Y}", SampleDateTime),
            new StringFormat(StringFormatType.DateTime, "Sortable", "{0:s}", SampleDateTime),
            new StringFormat(StringFormatType.Numeric, "Integer", "{0:N0}", SampleNumber),
            new StringFormat(StringFormatType.Numeric, "Two decimals", "{0:N2}", SampleNumber),
            new StringFormat(StringFormatType.Numeric, "Four decimals", "{0:N4}", SampleNumber),
            new StringFormat(StringFormatType.Numeric, "Fixed point", "{0:F2}", SampleNumber),
            new StringFormat(StringFormatType.Numeric, "Currency", "{0:C}", SampleNumber),
            new StringFormat(StringFormatType.Numeric, "Percent", "{0:P}", SampleNumber / 10000),
            new StringFormat(StringFormatType.Numeric, "Scientific", "{0:E}", SampleNumber),
        };

        /// <summary>
        /// Finds the kind of formats that suit values of <paramref name="type"/> (nullable types
        /// count as their underlying type).
        /// </summary>
        public static bool TryGetFormatType(Type type, out StringFormatType formatType)
        {
            formatType = default;
            // A null type stays null, and Type.GetTypeCode(null) returns TypeCode.Empty, so the
            // result is false. A type such as int? is reduced to int first.
            type = type == null ? null : Nullable.GetUnderlyingType(type) ?? type;
            // DateTimeOffset has TypeCode.Object, so it has to be tested here, before the switch.
            if (type == typeof(DateTime) || type == typeof(DateTimeOffset))
            {
                formatType = StringFormatType.DateTime;
                return true;
            }

            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    // An enum reports the type code of its underlying integer, so it reaches this
                    // case. It then returns false while formatType is still set to Numeric, so
                    // only the return value tells the two cases apart.
                    formatType = StringFormatType.Numeric;
                    return type != null && !type.IsEnum;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The standard formats for values of <paramref name="type"/>; none when the type has no
        /// standard formats.
        /// </summary>
        public static IEnumerable<StringFormat> GetFormatStrings(Type type) =>
            TryGetFormatType(type, out StringFormatType formatType) ? Formats.Where(f => f.FormatType == formatType) : Enumerable.Empty<StringFormat>();
    }
}
