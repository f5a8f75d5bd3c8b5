// Stands in for DevExpress.Xpo (value conversions between stored and member values), written from this project's callers.
using System;
using System.Globalization;

namespace DevExpress.Xpo
{
    /// <summary>Converts stored values to member types (numbers of another width, enums, Guid and time values from text).</summary>
    internal static class ValueConversion
    {
        public static object ConvertTo(object value, Type target)
        {
            if (value == null || value is DBNull || target == null)
            {
                return value is DBNull ? null : value;
            }

            var underlying = Nullable.GetUnderlyingType(target) ?? target;
            if (underlying.IsInstanceOfType(value))
            {
                return value;
            }

            try
            {
                if (underlying.IsEnum)
                {
                    if (value is string s)
                    {
                        return Enum.Parse(underlying, s);
                    }

                    return Enum.ToObject(underlying, Convert.ChangeType(value, Enum.GetUnderlyingType(underlying), CultureInfo.InvariantCulture));
                }

                if (underlying == typeof(Guid))
                {
                    return value is string gs ? Guid.Parse(gs) : value is byte[] bytes ? new Guid(bytes) : value;
                }

                if (underlying == typeof(TimeSpan))
                {
                    switch (value)
                    {
                        case string ts: return TimeSpan.Parse(ts, CultureInfo.InvariantCulture);
                        case double d: return TimeSpan.FromSeconds(d);
                        case long l: return TimeSpan.FromTicks(l);
                        default: return value;
                    }
                }

                if (underlying == typeof(DateTimeOffset))
                {
                    return value is DateTime dt ? new DateTimeOffset(dt) : value is string ds ? DateTimeOffset.Parse(ds, CultureInfo.InvariantCulture) : value;
                }

                if (underlying == typeof(DateTime) && value is DateTimeOffset dto)
                {
                    return dto.DateTime;
                }

                if (underlying == typeof(byte[]) && value is string b64)
                {
                    return Convert.FromBase64String(b64);
                }

                if (value is Enum)
                {
                    value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()), CultureInfo.InvariantCulture);
                }

                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(underlying))
                {
                    return Convert.ChangeType(value, underlying, CultureInfo.InvariantCulture);
                }
            }
            catch (FormatException)
            {
            }
            catch (InvalidCastException)
            {
            }
            catch (OverflowException)
            {
            }
            catch (ArgumentException)
            {
            }

            return value;
        }
    }
}
