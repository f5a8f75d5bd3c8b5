/*
 * Holds the field rules shared by Zapsi log line items. Parts are split on ';', the marker "x"
 * stands for an unchanged value, and the date and time parts are rejoined and parsed with fixed
 * invariant-culture formats.
 */
#region Using directives

using System;
using System.Globalization;

using VELTETOR.Utils;

#endregion

namespace VELTETOR.BOMES.Interoperability.BomesConnector.Zapsi.FileTypes;

public abstract class BaseFileItem
{
    #region Constants

    public const char PART_SEPARATOR = ';';
    public const string NO_CHANGE_STRING = "x";
    public const string FALSE_STRING = "0";

    public static readonly string[] DATETIME_FORMAT_STRING =
        { "d.M.yyyy;H:m:s", "d.M.yyyy;H:m:s.f", "d.M.yyyy;H:m:s.ff", "d.M.yyyy;H:m:s.fff" };

    #endregion

    #region Methods

    #region Protected Methods

    /// <summary>
    /// Returns null for "x", false only for exactly "0", and true for any other text.
    /// </summary>
    protected virtual bool? GetDigitalInputState(string value) => value == NO_CHANGE_STRING ? null : value != FALSE_STRING;

    protected virtual int GetIntValue(string value) => value == NO_CHANGE_STRING ? 0 : int.Parse(value);

    protected virtual double GetRealValue(string value) =>
        value == NO_CHANGE_STRING ? 0.0 : double.Parse(StringUtils.CorrectNumberDecimalSeparator(value));

    /// <summary>
    /// The two parts are rejoined with ';' to match the formats, which accept one- or two-digit
    /// day, month and time fields and zero to three fractional-second digits; anything else throws
    /// FormatException.
    /// </summary>
    protected virtual DateTime GetTimestamp(string dateTimePart, string timePart) => DateTime.ParseExact(
        dateTimePart + PART_SEPARATOR + timePart, DATETIME_FORMAT_STRING, CultureInfo.InvariantCulture,
        DateTimeStyles.None);

    #endregion

    #endregion
}
