using System.Collections.Frozen;
using System.Globalization;
using VELTETOR.Utils.Security;

namespace VELTETOR.Utils.Converters;

/// <summary>
/// Converts loosely typed values to typed ones, raising InputDataProcessingException when input
/// text cannot be read as the target type.
/// </summary>
public static class DefaultConverter
{
    /// <summary>
    /// Entries are upper case because input is trimmed and upper-cased with the invariant culture
    /// before lookup, so "ano" or " Yes " match; any entry added here must be upper case too.
    /// </summary>
    public static readonly string[] TRUE_EXPRESSIONS = ["ANO", "PRAVDA", "TRUE", "YES", "T", "CHECKED", "1"];
    public static readonly string[] FALSE_EXPRESSIONS = ["NE", "NEPRAVDA", "FALSE", "NO", "F", "UNCHECKED", "0"];
    /// <summary>
    /// Separator for flag combinations written as "A;B" in enum input.
    /// </summary>
    private static readonly char[] CollectionSeparator = [';'];

    public static string? ToString(object? obj)
    {
        if (obj == null)
        {
            return null;
        }

        return GetStringFromnotNullValue(obj);
    }

    public static bool ToBoolean(object? obj)
    {
        // Null is rejected, while an empty or whitespace string reaching GetBoolFromNotNullValue
        // becomes false.
        ElrivioArgumentException.ThrowIfNull(obj);

        return GetBoolFromNotNullValue(obj);
    }

    public static bool? ToNullableBoolean(object? obj)
    {
        if (obj == null)
        {
            return null;
        }

        // Blank text counts as no value here, unlike ToBoolean where it yields false.
        if (obj is string str && string.IsNullOrWhiteSpace(str))
        {
            return null;
        }

        return GetBoolFromNotNullValue(obj);
    }

    public static T ToEnum<T>(object obj) where T : struct, Enum
    {
        // A value already of the enum type is returned as is, skipping the text round trip.
        if (obj is T value)
        {
            return value;
        }

        return (T)GetEnumValueFromNotNull(obj, typeof(T));
    }

    public static object ToEnum(object obj, Type enumType)
    {
        ElrivioArgumentException.ThrowIfNull(obj);
        ElrivioArgumentException.ThrowIfNull(enumType);
        // Guards the non-generic path, since Enum.TryParse would otherwise fail on a non-enum
        // type.
        if (enumType.IsEnum == false)
        {
            throw new InvalidOperationException("Type '" + enumType.FullName + "' is not Enum!");
        }

        return GetEnumValueFromNotNull(obj, enumType);
    }

    public static T ConvertToTypeFromNotNull<T>(object value)
    {
        return (T)ConvertToTypeFromNotNull(typeof(T), value);
    }

    /// <summary>
    /// Nullable targets map to the same converters as their underlying types, so a non-null value
    /// never yields null; the string check comes first so text is never parsed.
    /// </summary>
    public static object ConvertToTypeFromNotNull(Type targetType, object value)
    {
        if (targetType == typeof(string))
        {
            return GetStringFromnotNullValue(value);
        }

        if (targetType == typeof(bool) || targetType == typeof(bool?))
        {
            return GetBoolFromNotNullValue(value);
        }

        if (targetType == typeof(Guid) || targetType == typeof(Guid?))
        {
            return GetGuidFromNotNullValue(value);
        }

        if (targetType == typeof(DateTime) || targetType == typeof(DateTime?))
        {
            return GetDateTimeFromNotNullValue(value);
        }

        if (targetType == typeof(int) || targetType == typeof(int?))
        {
            return GetInt32FromNotNullValue(value);
        }

        if (targetType == typeof(decimal) || targetType == typeof(decimal?))
        {
            return GetDecimalFromNotnullValue(value);
        }

        if (targetType == typeof(double) || targetType == typeof(double?))
        {
            return GetDoubleFromNotnullValue(value);
        }

        if (targetType == typeof(float) || targetType == typeof(float?))
        {
            return GetFloatFromNotnullValue(value);
        }

        if (targetType == typeof(TimeSpan) || targetType == typeof(TimeSpan?))
        {
            return GetTimeSpanFromNotNulLValue(value);
        }

        // Any enum type is matched here; other types fall back to Convert.ChangeType, which can
        // throw InvalidCastException or FormatException rather than InputDataProcessingException.
        if (targetType.IsEnum)
        {
            return GetEnumValueFromNotNull(value, targetType);
        }

        return Convert.ChangeType(value, targetType);
    }

    /// <summary>
    /// Matching is exact against the word lists after trimming, so "2" or "yes!" throws rather than
    /// being guessed.
    /// </summary>
    public static bool ToBoolean(this string boolStringValue, bool evaluateEmptyValueAsFalse = false)
    {
        if (string.IsNullOrWhiteSpace(boolStringValue))
        {
            if (evaluateEmptyValueAsFalse)
            {
                return false;
            }

            throw new InputDataProcessingException("There is no string provided to be converted to boolean.");
        }

        string upperCaseValue = boolStringValue.Trim().ToUpperInvariant();
        if (TRUE_EXPRESSIONS.Contains(upperCaseValue))
        {
            return true;
        }

        if (FALSE_EXPRESSIONS.Contains(upperCaseValue))
        {
            return false;
        }

        throw new InputDataProcessingException("Unable to convert '" + boolStringValue + "' to Boolean.");
    }

    private static bool GetBoolFromNotNullValue(object objValue)
    {
        if (objValue is bool value)
        {
            return value;
        }

        // Non-bool values go through their text form with empty treated as false, so ToBoolean("")
        // and ToBoolean(" ") return false.
        return objValue.ToString()!.ToBoolean(true);
    }
    
    private static Guid GetGuidFromNotNullValue(object objValue)
    {
        string valueStr = objValue.ToString()!;
        if (string.IsNullOrWhiteSpace(valueStr) || !Guid.TryParse(valueStr, out Guid value))
        {
            throw new InputDataProcessingException("Unable to convert '" + valueStr + "' to Guid.");
        }

        return value;
    }

    private static DateTime GetDateTimeFromNotNullValue(object objValue)
    {
        if (objValue is DateTime value)
        {
            return value;
        }

        string valueString = objValue.ToString()!;
        try
        {
            // Invariant culture keeps parsing independent of the machine, so "2024-03-05" reads
            // the same everywhere, while a day-first form such as "05.03.2024" may be read
            // month-first or rejected.
            return DateTime.Parse(valueString, CultureInfo.InvariantCulture);
        }
        catch (FormatException ex)
        {
            throw new InputDataProcessingException("Unable to convert '" + valueString + "' to DateTime.", ex);
        }
    }

    private static int GetInt32FromNotNullValue(object objValue)
    {
        if (objValue is int value)
        {
            return value;
        }

        string valueString = objValue.ToString()!;
        try
        {
            // Parses with the current culture; an OverflowException for values beyond Int32 range
            // passes through unwrapped.
            return int.Parse(valueString);
        }
        catch (FormatException ex)
        {
            throw new InputDataProcessingException("Unable to convert '" + valueString + "' to Int32.", ex);
        }
    }

    private static string GetStringFromnotNullValue(object objValue)
    {
        if (objValue is string value)
        {
            return value;
        }

        return objValue.ToString()!;
    }

    private static decimal GetDecimalFromNotnullValue(object objValue)
    {
        if (objValue is decimal value)
        {
            return value;
        }

        string valueString = objValue.ToString()!;

        // Separator correction is skipped for empty text, which then fails in decimal.Parse and is
        // wrapped as a conversion error.
        if (valueString.Length > 0)
        {
            valueString = StringUtils.CorrectNumberDecimalSeparator(valueString);
        }

        try
        {
            // Current culture is used after the separator has been adjusted, so "1.5" and "1,5"
            // both give one and a half.
            return decimal.Parse(valueString);
        }
        catch (FormatException ex)
        {
            throw new InputDataProcessingException("Unable to convert '" + valueString + "' to Decimal.", ex);
        }
    }

    private static double GetDoubleFromNotnullValue(object objValue)
    {
        if (objValue is double value)
        {
            return value;
        }

        string valueString = objValue.ToString()!;

        if (!string.IsNullOrWhiteSpace(valueString))
        {
            valueString = StringUtils.CorrectNumberDecimalSeparator(valueString);
        }

        try
        {
            return double.Parse(valueString);
        }
        catch (FormatException ex)
        {
            throw new InputDataProcessingException("Unable to convert '" + valueString + "' to Double.", ex);
        }
    }

    private static float GetFloatFromNotnullValue(object objValue)
    {
        if (objValue is float value)
        {
            return value;
        }

        string valueString = objValue.ToString()!;

        if (!string.IsNullOrWhiteSpace(valueString))
        {
            valueString = StringUtils.CorrectNumberDecimalSeparator(valueString);
        }

        try
        {
            return float.Parse(valueString);
        }
        catch (FormatException ex)
        {
            throw new InputDataProcessingException("Unable to convert '" + valueString + "' to Single.", ex);
        }
    }

    /// <summary>
    /// Numbers are read in the converter's unit, so with hours 1.5 becomes 1 h 30 min. Text goes
    /// first through the converter's expression parser, and every failure except overflow is
    /// swallowed so that the plain number and TimeSpan.Parse fallbacks below get a chance.
    /// </summary>
    public static TimeSpan? GetTimeSpanFromNotNulLValue(this object objValue, TimeSpanConverter converter)
    {
        TimeSpan? result = null;
        if (objValue is TimeSpan value)
        {
            result = value;
        }
        else if (objValue is int i)
        {
            result = converter.ConvertDoubleToTimeSpan(i);
        }
        else if (objValue is double d)
        {
            result = converter.ConvertDoubleToTimeSpan(d);
        }
        else if (objValue is decimal m)
        {
            result = converter.ConvertDoubleToTimeSpan(decimal.ToDouble(m));
        }
        else
        {
            string valueString = objValue as string ?? (objValue.ToString() ?? string.Empty);
            try
            {
                result = converter.ConvertToTimeSpan(valueString, false, false, TimeSpanOverflowMode.ThrowException)!.Value;
            }
            catch (OverflowException ex)
            {
                // Overflow is reported at once instead of trying the fallbacks, which would not
                // make an out-of-range value fit.
                throw new InputDataProcessingException("Unable to convert '" + valueString + "' to TimeSpan.", ex);
            }
            catch (Exception)
            {
            }

            if (result == null)
            {
                if (double.TryParse(valueString, out double doubleValue))
                {
                    result = converter.ConvertToTimeSpan(doubleValue, false, false, TimeSpanOverflowMode.ThrowException);
                }
                else if (double.TryParse(valueString.Replace('.', ','), out doubleValue))
                {
                    result = converter.ConvertToTimeSpan(doubleValue, false, false, TimeSpanOverflowMode.ThrowException);
                }
                else
                {
                    try
                    {
                        result = TimeSpan.Parse(valueString);
                    }
                    catch (FormatException ex)
                    {
                        throw new InputDataProcessingException("Unable to convert '" + valueString + "' to TimeSpan.", ex);
                    }
                }
            }
        }

        return result;
    }
    
    /// <summary>
    /// Used by ConvertToTypeFromNotNull: numbers here are always seconds, so 90 becomes 1 min 30 s,
    /// unlike the converter-based overload.
    /// </summary>
    private static TimeSpan GetTimeSpanFromNotNulLValue(object objValue)
    {
        TimeSpan? result = null;
        if (objValue is TimeSpan value)
        {
            result = value;
        }
        else if (objValue is int i)
        {
            result = TimeSpan.FromSeconds(i);
        }
        else if (objValue is double d)
        {
            result = TimeSpan.FromSeconds(d);
        }
        else if (objValue is decimal m)
        {
            result = TimeSpan.FromSeconds(decimal.ToDouble(m));
        }
        else
        {
            string valueString = objValue as string ?? objValue.ToString()!;
            if (double.TryParse(valueString, out double doubleValue))
            {
                result = TimeSpan.FromSeconds(doubleValue);
            }
            else if (double.TryParse(valueString.Replace('.', ','), out doubleValue))
            {
                result = TimeSpan.FromSeconds(doubleValue);
            }
            else
            {
                try
                {
                    result = TimeSpan.Parse(valueString);
                }
                catch (FormatException ex)
                {
                    throw new InputDataProcessingException("Unable to convert '" + valueString + "' to TimeSpan.", ex);
                }
            }
        }

        // Every branch either assigns the result or throws, so Value is always present.
        return result.Value;
    }
    
    private static object GetEnumValueFromNotNull(object value, Type enumType)
    {
        object? enumValue = null;
        // Replace dot enum names (support for Dot and Coma)
        string valueString = StringUtils.CorrectNumberDecimalSeparator((value as string ?? value.ToString()!).Trim());

        // Ignores case and also accepts numeric text and comma-separated flag names.
#if NETFRAMEWORK
        try { enumValue = Enum.Parse(enumType, valueString, true); } catch (Exception ex) when (ex is ArgumentException or OverflowException) { enumValue = null; }
        if(enumValue == null)
#else
        if(Enum.TryParse(enumType, valueString, true, out enumValue) == false)
#endif
        {
            // Try to parse combination of flags (ignores case)
            HashSet<string> enumValues = GetCollectionValues(valueString, toLower: false);
            // A single item has already failed TryParse above, so only real multi-item lists are
            // retried; Enum.Parse throws ArgumentException if any name is unknown.
            if (enumValues.Count > 1)
            {
                enumValue = Enum.Parse(enumType, string.Join(",", enumValues), true);
            }
        }

        if (enumValue == null)
        {
            throw new InvalidCastException($"Value '{value}' is not a valid enum value! Type: {enumType}");
        }

        return enumValue;
    }

    /// <summary>
    /// Items are trimmed, blanks dropped and duplicates collapsed, so "A; A;;B" gives {A, B}.
    /// </summary>
    private static HashSet<string> GetCollectionValues(string collectionValues, bool toLower)
    {
        HashSet<string> values = new HashSet<string>();
        if (!string.IsNullOrWhiteSpace(collectionValues))
        {
            foreach (string part in collectionValues.Split(CollectionSeparator, StringSplitOptions.RemoveEmptyEntries))
            {
                string? item = StringUtils.TrimToNull(part);
                if (item != null)
                {
                    if (toLower)
                    {
                        item = item.ToLowerInvariant();
                    }

                    values.Add(item);
                }
            }
        }

        return values;
    }
}

/// <summary>
/// Converts between durations and plain numbers in one unit (seconds, minutes or hours), with text
/// expressions that use a custom day length.
/// </summary>
public class TimeSpanConverter
{
    /// <summary>
    /// Text shown for a zero or missing value on a non-nullable converter, and read back as zero.
    /// </summary>
    public const string DefaultEmptyNotNullValue = "0h";

    public string EmptyNotNullValue { get; }
    public int NumberOfHoursInOneDay { get; }
    public bool IsNullable { get; }
    public TimeSpanUnit TimeSpanUnit { get; }
    /// <summary>
    /// Bounds used only when a caller passes considerMinMax; values outside are clamped, not
    /// rejected.
    /// </summary>
    public TimeSpan MaxValue { get; set; }
    public TimeSpan MinValue { get; set; }

    private Func<double, TimeSpan> TimeSpanFromDoubleFunction { get; }
    private Func<TimeSpan, double> DoubleFromTimeSpanFunction { get; }

    /// <summary>
    /// Hours is the default unit, so a bare number such as 8 means eight hours unless another unit
    /// is given.
    /// </summary>
    public TimeSpanConverter(
        bool isNullable,
        int numberOfHoursInOneDay = 24,
        string emptyNotNullValue = DefaultEmptyNotNullValue,
        TimeSpanUnit timeSpanUnit = TimeSpanUnit.Hours
    )
    {
        NumberOfHoursInOneDay = numberOfHoursInOneDay;
        EmptyNotNullValue = emptyNotNullValue;
        IsNullable = isNullable;
        TimeSpanUnit = timeSpanUnit;
        MaxValue = TimeSpan.MaxValue;
        MinValue = TimeSpan.MinValue;
        switch (timeSpanUnit)
        {
            case TimeSpanUnit.Seconds:
                TimeSpanFromDoubleFunction = TimeSpan.FromSeconds;
                DoubleFromTimeSpanFunction = x => x.TotalSeconds;
                break;
            case TimeSpanUnit.Minutes:
                TimeSpanFromDoubleFunction = TimeSpan.FromMinutes;
                DoubleFromTimeSpanFunction = x => x.TotalMinutes;
                break;
            case TimeSpanUnit.Hours:
                TimeSpanFromDoubleFunction = TimeSpan.FromHours;
                DoubleFromTimeSpanFunction = x => x.TotalHours;
                break;
            case TimeSpanUnit.Day:
                TimeSpanFromDoubleFunction = TimeSpan.FromDays;
                DoubleFromTimeSpanFunction = x => x.TotalDays;
                break;
            case TimeSpanUnit.Milisecond:
                TimeSpanFromDoubleFunction = TimeSpan.FromMilliseconds;
                DoubleFromTimeSpanFunction = x => x.TotalMilliseconds;
                break;
            case TimeSpanUnit.Ticks:
                TimeSpanFromDoubleFunction = x => TimeSpan.FromTicks((long)x);
                DoubleFromTimeSpanFunction = x => x.Ticks;
                break;
            // The unit fixes both conversion functions, so an unsupported unit is refused here
            // instead of failing on the first conversion.
            default:
                throw new InvalidOperationException($"Enum value '{nameof(TimeSpanUnit)}.{timeSpanUnit}' is not supported!");
        }
    }

    public string? ConvertFromDoubleToString(double? doubleValue, bool explicitlyNullable = false)
    {
        string? result = null;

        // NaN is treated like a missing value.
        if (doubleValue == null || double.IsNaN(doubleValue.Value))
        {
            if (explicitlyNullable == false && IsNullable == false)
            {
                result = EmptyNotNullValue;
            }
        }
        else if (doubleValue == 0)
        {
            result = EmptyNotNullValue;
        }
        else
        {
            result = TimeSpanUtils.ToTimeSpanExpression(ConvertDoubleToTimeSpan(doubleValue.Value), NumberOfHoursInOneDay);
        }

        return result;
    }

    public TimeSpan? ConvertToTimeSpan(object? obj, bool considerMinMax = false, bool explicitlyNullable = false, TimeSpanOverflowMode overflowMode = TimeSpanOverflowMode.ThrowException)
    {
        TimeSpan? tsValue = null;
        
        if (obj != null)
        {
            if (obj is TimeSpan value)
            {
                tsValue = value;
            }
            else if (obj is double doubleValue)
            {
                if (double.IsNaN(doubleValue) == false)
                {
                    tsValue = ConvertDoubleToTimeSpan(doubleValue);
                }
            }
            else if (obj is string str)
            {
                tsValue = ConvertToTimeSpan(str, considerMinMax, explicitlyNullable, overflowMode);
            }
            else
            {
                tsValue = ConvertToTimeSpan(obj.ToString()!, considerMinMax, explicitlyNullable, overflowMode);
            }
        }

        if (tsValue.HasValue && considerMinMax) //Setting min and max value
        {
            tsValue = CompareMinMax(tsValue.Value);
        }

        return tsValue;
    }

    /// <summary>
    /// A blank string is null only for a nullable converter or with explicitlyNullable; otherwise
    /// it is zero. Plain numbers are read in the converter's unit and other text is parsed as an
    /// expression.
    /// </summary>
    public TimeSpan? ConvertToTimeSpan(string stringValue, bool considerMinMax = false, bool explicitlyNullable = false, TimeSpanOverflowMode overflowMode = TimeSpanOverflowMode.ThrowException)
    {
        TimeSpan? result = null;
        stringValue = StringUtils.TrimToNull(stringValue);
        if (stringValue == null)
        {
            if (explicitlyNullable == false && IsNullable == false)
            {
                result = TimeSpan.Zero;
            }
        }
        else
        {
            // Exact, case-sensitive match against the empty text; other spellings of zero take the
            // expression path.
            if (stringValue == EmptyNotNullValue)
            {
                result = TimeSpan.Zero;
            }
            else
            {
                if (double.TryParse(StringUtils.CorrectNumberDecimalSeparator(stringValue), out double doubleResult))
                {
                    if (double.IsNaN(doubleResult))
                    {
                        if (explicitlyNullable == false && IsNullable == false)
                        {
                            result = TimeSpan.Zero;
                        }
                    }
                    else
                    {
                        result = ConvertDoubleToTimeSpan(doubleResult);
                    }
                }
                else
                {
                    result = TimeSpanUtils.FromTimeSpanExpression(stringValue, NumberOfHoursInOneDay, overflowMode);
                }
            }
        }

        if (considerMinMax && result != null) //Setting min and max value
        {
            if (MinValue > result)
            {
                result = MinValue;
            }
            else if (MaxValue < result)
            {
                result = MaxValue;
            }
        }

        return result;
    }

    /// <summary>
    /// Unlike ConvertToTimeSpan, text always goes through the expression parser, with no
    /// plain-number shortcut.
    /// </summary>
    public double? ConvertFromStringToDouble(string? stringValue, bool considerMinMax = false, bool explicitlyNullable = false, TimeSpanOverflowMode overflowMode = TimeSpanOverflowMode.ThrowException)
    {
        double? doubleResult = null;

        stringValue = StringUtils.TrimToNull(stringValue);
        TimeSpan? tsValue = null;

        if (stringValue == null)
        {
            if (explicitlyNullable == false && IsNullable == false)
            {
                tsValue = TimeSpan.Zero;
            }
        }
        else
        {
            tsValue = TimeSpanUtils.FromTimeSpanExpression(stringValue, NumberOfHoursInOneDay, overflowMode);
        }

        if (considerMinMax && tsValue != null) //Setting min and max value
        {
            tsValue = CompareMinMax(tsValue.Value);
        }

        if (tsValue != null)
        {
            doubleResult = ConvertTimeSpanToDouble(tsValue.Value);
        }

        return doubleResult;
    }

    public string? ConvertToDisplayText(object? value, bool considerMinMax = false, bool explicitlyNullable = false, TimeSpanOverflowMode overflowMode = TimeSpanOverflowMode.ThrowException)
    {
        double? doubleValue = null;
        if (value is double d)
        {
            doubleValue = d;
        }
        else if (value is string str)
        {
            doubleValue = ConvertFromStringToDouble(str, considerMinMax, explicitlyNullable, overflowMode);
        }
        else if (value is TimeSpan ts)
        {
            doubleValue = ConvertTimeSpanToDouble(ts);
        }

        if (doubleValue.HasValue)
        {
            return ConvertFromDoubleToString(doubleValue.Value, explicitlyNullable);
        }

        // Values that are neither a double, a string nor a TimeSpan, including null, end up here.
        return IsNullable || explicitlyNullable ? null : EmptyNotNullValue;
    }

    private TimeSpan CompareMinMax(TimeSpan value)
    {
        if (MinValue > value)
        {
            value = MinValue;
        }
        else if (MaxValue < value)
        {
            value = MaxValue;
        }

        return value;
    }

    /// <summary>
    /// NaN gives zero instead of throwing; out-of-range values throw from the TimeSpan factory.
    /// </summary>
    public TimeSpan ConvertDoubleToTimeSpan(double value)
    {
        if (double.IsNaN(value))
        {
            return TimeSpan.Zero;
        }

        return TimeSpanFromDoubleFunction.Invoke(value);
    }

    public double ConvertTimeSpanToDouble(TimeSpan timeSpan) => DoubleFromTimeSpanFunction.Invoke(timeSpan);
}
