/*
 * Reads typed values from a Quartz JobDataMap, converting stored values whose runtime type differs
 * from the requested one. Both GetData overloads feed GetDataByKey. The overload with a default
 * returns that default for a missing key or a null value. The overload without one throws instead,
 * except that it returns null for a type that IsNullable accepts. A value whose runtime type
 * already equals T is returned unchanged; otherwise its ToString text is parsed for the supported
 * types, and any other type raises InvalidOperationException.
 */
using VELTETOR.Utils;
using Quartz;

namespace VELTETOR;

public static class JobDataMapExtension
{
    public static T GetData<T>(this JobDataMap jobDataMap, string key)
    {
        return (T) GetDataByKey(jobDataMap, key, typeof(T), defaultOfTheType: null, canUseDefaultValue: false);
    }

    public static T GetData<T>(this JobDataMap jobDataMap, string key, T defaultValue)
    {
        return (T) GetDataByKey(jobDataMap, key, typeof(T), defaultValue, canUseDefaultValue: true);
    }

    /// <summary>
    /// The first pattern needs two-digit day and month; the second also accepts one-digit ones.
    /// Both need a four-digit year and a 24-hour time with seconds.
    /// </summary>
    private static readonly string [] dateTimeformats = ["dd.MM.yyyy HH:mm:ss", "d.M.yyyy HH:mm:ss"];

    private static object? GetDataByKey(JobDataMap jobDataMap, string key, Type type, object? defaultOfTheType, bool canUseDefaultValue)
    {
        if (!jobDataMap.TryGetValue(key, out var resultValue))
        {
            if (canUseDefaultValue)
            {
                return defaultOfTheType;
            }

            throw new InvalidOperationException($"Key '{key}' was not found in JobDataMap.");
        }

        if (resultValue is null)
        {
            if (canUseDefaultValue)
            {
                return defaultOfTheType;
            }

            if (!type.IsNullable())
            {
                throw new InvalidOperationException($"Value in JobDataMap with key '{key}' cannot be null. Value type is defined as '{type.FullName}'");
            }

            return null;
        }

        // This is an exact type match. A boxed int read as int? still lands here, because boxing
        // drops the nullable wrapper, and is reparsed: 5 becomes "5" and then 5.
        if (resultValue.GetType() != type)
        {
            if (typeof(int).IsAssignableFrom(type) || typeof(int?).IsAssignableFrom(type))
            {
                // Integer style under the invariant culture allows surrounding whitespace and a
                // sign but no group separators, so "1,000" throws FormatException.
                resultValue = int.Parse(resultValue.ToString() ?? string.Empty, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (typeof(bool).IsAssignableFrom(type) || typeof(bool?).IsAssignableFrom(type))
            {
                // bool.Parse accepts true or false in any letter case; any other text throws
                // FormatException.
                resultValue = bool.Parse(resultValue?.ToString() ?? string.Empty);
            }
            else if (typeof(float).IsAssignableFrom(type) || typeof(float?).IsAssignableFrom(type))
            {
                // Float style under the invariant culture allows a decimal point and an exponent:
                // "1.5e3" gives 1500.
                resultValue = float.Parse(resultValue.ToString() ?? string.Empty, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (typeof(double).IsAssignableFrom(type) || typeof(double?).IsAssignableFrom(type))
            {
                resultValue = double.Parse(resultValue.ToString() ?? string.Empty, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (typeof(decimal).IsAssignableFrom(type) || typeof(decimal?).IsAssignableFrom(type))
            {
                resultValue = decimal.Parse(resultValue.ToString() ?? string.Empty, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (typeof(TimeSpan).IsAssignableFrom(type) || typeof(TimeSpan?).IsAssignableFrom(type))
            {
                resultValue = TimeSpanUtils.FromTimeSpanExpression(resultValue.ToString());
            }
            else if (typeof(Guid).IsAssignableFrom(type) || typeof(Guid?).IsAssignableFrom(type))
            {
                resultValue = Guid.Parse(resultValue.ToString() ?? string.Empty);
            }
            else if (typeof(DateTime).IsAssignableFrom(type) || typeof(DateTime?).IsAssignableFrom(type))
            {
                // The text must match one of dateTimeformats exactly, and the result is marked
                // Local; a stored DateTime read as DateTime never reaches this parse because of
                // the type check.
                resultValue = DateTime.SpecifyKind(DateTime.ParseExact(resultValue.ToString() ?? string.Empty, dateTimeformats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None), DateTimeKind.Local);               
            }
            else if (typeof(List<int>).IsAssignableFrom(type))
            {
                // A list of integers is stored as a comma-separated string, e.g. "3,7".
                resultValue = (resultValue.ToString() ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries).Select(x => int.Parse(x.Trim(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture)).ToList();
            }
            else {
                // Types outside the list end here, for example long, or string when the stored
                // value is not a string.
                throw new InvalidOperationException($"Type is not supported. Type in JobDataMap is '{type.FullName}'");
            }
        }

        return resultValue;
    } 
}
