/*
 * Typed scalar readers for IAdoWrapper, each in a sync and async form and a nullable and
 * non-nullable form. Every method runs the SQL through GetScalarCore or GetScalarCoreAsync. These
 * turn DBNull into null and, when a non-nullable result was requested, throw
 * InvalidOperationException on null. Non-nullable variants then hand the object to a
 * System.Convert method. Nullable variants return null first and convert only a non-null value.
 * Boolean results use DefaultConverter.ToBoolean instead of Convert.
 */
using VELTETOR.Utils;
using VELTETOR.Utils.Converters;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VELTETOR
{
    public static class IAdoWrapperExtension
    {
        /// <summary>
        /// Database NULL can arrive as DBNull.Value or as a plain null. Both end up as null here,
        /// so callers test only one case. With nullable false, either one throws instead of being
        /// returned.
        /// </summary>
        private static object? GetScalarCore(VELTETOR.Data.IAdoWrapper ado, string sql, bool nullable, TimeSpan? connectionTimeout = null)
        {
            var scalar = ado.GetScalar(sql, connectionTimeout);
            if (scalar is DBNull)
            {
                scalar = null;
            }
            if (nullable == false && scalar == null)
            {
                throw new InvalidOperationException("GetScalar from database returned NULL!");
            }
            return scalar;
        }

        private static async Task<object?> GetScalarCoreAsync(VELTETOR.Data.IAdoWrapper ado, string sql, bool nullable, TimeSpan? connectionTimeout = null, CancellationToken cancellationToken = default)
        {
            // Picks the GetScalarAsync overload by whether a timeout was given, unwrapping the
            // TimeSpan only when it has a value. The cancellation token is passed on either way.
            var scalar = connectionTimeout == null
                ? await ado.GetScalarAsync(sql, cancellationToken)
                : await ado.GetScalarAsync(sql, connectionTimeout.Value, cancellationToken);
            if (scalar is DBNull)
            {
                scalar = null;
            }
            if (nullable == false && scalar == null)
            {
                throw new InvalidOperationException("GetScalar from database returned NULL!");
            }
            return scalar;
        }

        /// <summary>
        /// Convert.ToInt32 works on the boxed runtime type. For example, a long 5 becomes 5, a
        /// decimal 2.5 rounds to even and gives 2, the string "42" is parsed, and a value above
        /// int.MaxValue throws OverflowException.
        /// </summary>
        public static int GetScalarInt32(this VELTETOR.Data.IAdoWrapper ado, string sql, TimeSpan? connectionTimeout = null) =>
            Convert.ToInt32(GetScalarCore(ado, sql, false, connectionTimeout));

        /// <summary>
        /// Returns null for a database NULL, such as SQL MAX over no rows. Any other value is
        /// converted exactly as in GetScalarInt32, so the same overflow and format errors still
        /// apply.
        /// </summary>
        public static int? GetScalarInt32Nullable(this VELTETOR.Data.IAdoWrapper ado, string sql, TimeSpan? connectionTimeout = null)
        {
            var retVal = GetScalarCore(ado, sql, true, connectionTimeout);
            if (retVal == null)
            {
                return null;
            }
            return Convert.ToInt32(retVal);
        }

        /// <summary>
        /// Same conversion as GetScalarInt32, applied after the awaited core call. A NULL result
        /// therefore faults the task with InvalidOperationException.
        /// </summary>
        public static async Task<int> GetScalarInt32Async(this VELTETOR.Data.IAdoWrapper ado, string sql, TimeSpan? connectionTimeout = null, CancellationToken cancellationToken = default) =>
            Convert.ToInt32(await GetScalarCoreAsync(ado, sql, false, connectionTimeout, cancellationToken));

        public static async Task<int?> GetScalarInt32NullableAsync(this VELTETOR.Data.IAdoWrapper ado, string sql, TimeSpan? connectionTimeout = null, CancellationToken cancellationToken = default)
        {
            var retVal = await GetScalarCoreAsync(ado, sql, true, connectionTimeout, cancellationToken);
            if (retVal == null)
            {
                return null;
            }
            return Convert.ToInt32(retVal);
        }

        /// <summary>
        /// Any value that fits in 64 bits converts. An int such as 7 widens to 7L without loss,
        /// while a fractional value rounds to the nearest even integer.
        /// </summary>
        public static long GetScalarInt64(this VELTETOR.Data.IAdoWrapper ado, string sql, TimeSpan? connectionTimeout = null) =>
            Convert.ToInt64(GetScalarCore(ado, sql, false, connectionTimeout));

        public static long? GetScalarInt64Nullable(this VELTETOR.Data.IAdoWrapper ado, string sql, TimeSpan? connectionTimeout = null)
        {
            var retVal = GetScalarCore(ado, sql, true, connectionTimeout);
            if (retVal == null)
            {
                return null;
            }
            return Convert.ToInt64(retVal);
        }

        public static async Task<long> GetScalarInt64Async(this VELTETOR.Data.IAdoWrapper ado, string sql, TimeSpan? connectionTimeout = null, CancellationToken cancellationToken = default) =>
            Convert.ToInt64(await GetScalarCoreAsync(ado, sql, false, connectionTimeout, cancellationToken));

        public static async Task<long?> GetScalarInt64NullableAsync(this VELTETOR.Data.IAdoWrapper ado, string sql, TimeSpan? connectionTimeout = null, CancellationToken cancellationToken = default)
        {
            var retVal = await GetScalarCoreAsync(ado, sql, true, connectionTimeout, cancellationToken);
            if (retVal == null)
            {
                return null;
            }
            return Convert.ToInt64(retVal);
        }

        /// <summary>
        /// Range is -32768 to 32767. A scalar of 40000 passes the null check in the core but then
        /// throws OverflowException during the conversion.
        /// </summary>
        public static short GetScalarInt16(this VELTETOR.Data.IAdoWrapper ado, string sql, TimeSpan? connectionTimeout = null) =>
            Convert.ToInt16(GetScalarCore(ado, sql, false, connectionTimeout));

        public static short? GetScalarInt16Nullable(this VELTETOR.Data.IAdoWrapper ado, string sql, TimeSpan? connectionTimeout = null)
        {
            var retVal = GetScalarCore(ado, sql, true, connectionTimeout);
            if (retVal == null)
            {
                return null;
            }
            return Convert.ToInt16(retVal);
        }

        public static async Task<short> GetScalarInt16Async(this VELTETOR.Data.IAdoWrapper ado, string sql, TimeSpan? connectionTimeout = null, CancellationToken cancellationToken = default) =>
            Convert.ToInt16(await GetScalarCoreAsync(ado, sql, false, connectionTimeout, cancellationToken));

        public static async Task<short?> GetScalarInt16NullableAsync(this VELTETOR.Data.IAdoWrapper ado, string sql, TimeSpan? connectionTimeout = null, CancellationToken cancellationToken = default)
        {
            var retVal = await GetScalarCoreAsync(ado, sql, true, connectionTimeout, cancellationToken);
            if (retVal == null)
            {
                return null;
            }
            return Convert.ToInt16(retVal);
        }

        /// <summary>
        /// A decimal result is widened to double and can lose digits. A string is parsed with the
        /// current culture, so "1,5" may mean 1.5 or fifteen depending on the thread culture.
        /// </summary>
        public static double GetScalarDouble(this VELTETOR.Data.IAdoWrapper ado, string sql, TimeSpan? connectionTimeout = null) =>
            Convert.ToDouble(GetScalarCore(ado, sql, false, connectionTimeout));

        public static double? GetScalarDoubleNullable(this VELTETOR.Data.IAdoWrapper ado, string sql, TimeSpan? connectionTimeout = null)
        {
            var retVal = GetScalarCore(ado, sql, true, connectionTimeout);
            if (retVal == null)
            {
                return null;
            }
            return Convert.ToDouble(retVal);
        }

        public static async Task<double> GetScalarDoubleAsync(this VELTETOR.Data.IAdoWrapper ado, string sql, TimeSpan? connectionTimeout = null, CancellationToken cancellationToken = default) =>
            Convert.ToDouble(await GetScalarCoreAsync(ado, sql, false, connectionTimeout, cancellationToken));

        public static async Task<double?> GetScalarDoubleNullableAsync(this VELTETOR.Data.IAdoWrapper ado, string sql, TimeSpan? connectionTimeout = null, CancellationToken cancellationToken = default)
        {
            var retVal = await GetScalarCoreAsync(ado, sql, true, connectionTimeout, cancellationToken);
            if (retVal == null)
            {
                return null;
            }
            return Convert.ToDouble(retVal);
        }

        /// <summary>
        /// Decimal keeps exact base-10 values from numeric columns. A double input is converted to
        /// decimal by Convert, and a string is parsed with the current culture.
        /// </summary>
        public static decimal GetScalarDecimal(this VELTETOR.Data.IAdoWrapper ado, string sql, TimeSpan? connectionTimeout = null) =>
            Convert.ToDecimal(GetScalarCore(ado, sql, false, connectionTimeout));

        public static decimal? GetScalarDecimalNullable(this VELTETOR.Data.IAdoWrapper ado, string sql, TimeSpan? connectionTimeout = null)
        {
            var retVal = GetScalarCore(ado, sql, true, connectionTimeout);
            if (retVal == null)
            {
                return null;
            }
            return Convert.ToDecimal(retVal);
        }

        public static async Task<decimal> GetScalarDecimalAsync(this VELTETOR.Data.IAdoWrapper ado, string sql, TimeSpan? connectionTimeout = null, CancellationToken cancellationToken = default) =>
            Convert.ToDecimal(await GetScalarCoreAsync(ado, sql, false, connectionTimeout, cancellationToken));

        public static async Task<decimal?> GetScalarDecimalNullableAsync(this VELTETOR.Data.IAdoWrapper ado, string sql, TimeSpan? connectionTimeout = null, CancellationToken cancellationToken = default)
        {
            var retVal = await GetScalarCoreAsync(ado, sql, true, connectionTimeout, cancellationToken);
            if (retVal == null)
            {
                return null;
            }
            return Convert.ToDecimal(retVal);
        }

        /// <summary>
        /// Converts to a 32-bit float, so a double such as 0.1 comes back as the nearest float
        /// value, not the exact double.
        /// </summary>
        public static float GetScalarFloat(this VELTETOR.Data.IAdoWrapper ado, string sql, TimeSpan? connectionTimeout = null) =>
            Convert.ToSingle(GetScalarCore(ado, sql, false, connectionTimeout));

        public static float? GetScalarFloatNullable(this VELTETOR.Data.IAdoWrapper ado, string sql, TimeSpan? connectionTimeout = null)
        {
            var retVal = GetScalarCore(ado, sql, true, connectionTimeout);
            if (retVal == null)
            {
                return null;
            }
            return Convert.ToSingle(retVal);
        }

        public static async Task<float> GetScalarFloatAsync(this VELTETOR.Data.IAdoWrapper ado, string sql, TimeSpan? connectionTimeout = null, CancellationToken cancellationToken = default) =>
            Convert.ToSingle(await GetScalarCoreAsync(ado, sql, false, connectionTimeout, cancellationToken));

        public static async Task<float?> GetScalarFloatNullableAsync(this VELTETOR.Data.IAdoWrapper ado, string sql, TimeSpan? connectionTimeout = null, CancellationToken cancellationToken = default)
        {
            var retVal = await GetScalarCoreAsync(ado, sql, true, connectionTimeout, cancellationToken);
            if (retVal == null)
            {
                return null;
            }
            return Convert.ToSingle(retVal);
        }

        /// <summary>
        /// A DateTime scalar passes through unchanged, and a string is parsed with the current
        /// culture. A numeric scalar throws InvalidCastException, because Convert has no
        /// number-to-DateTime path.
        /// </summary>
        public static DateTime GetScalarDateTime(this VELTETOR.Data.IAdoWrapper ado, string sql, TimeSpan? connectionTimeout = null) =>
            Convert.ToDateTime(GetScalarCore(ado, sql, false, connectionTimeout));

        public static DateTime? GetScalarDateTimeNullable(this VELTETOR.Data.IAdoWrapper ado, string sql, TimeSpan? connectionTimeout = null)
        {
            var retVal = GetScalarCore(ado, sql, true, connectionTimeout);
            if (retVal == null)
            {
                return null;
            }
            return Convert.ToDateTime(retVal);
        }

        public static async Task<DateTime> GetScalarDateTimeAsync(this VELTETOR.Data.IAdoWrapper ado, string sql, TimeSpan? connectionTimeout = null, CancellationToken cancellationToken = default) =>
            Convert.ToDateTime(await GetScalarCoreAsync(ado, sql, false, connectionTimeout, cancellationToken));

        public static async Task<DateTime?> GetScalarDateTimeNullableAsync(this VELTETOR.Data.IAdoWrapper ado, string sql, TimeSpan? connectionTimeout = null, CancellationToken cancellationToken = default)
        {
            var retVal = await GetScalarCoreAsync(ado, sql, true, connectionTimeout, cancellationToken);
            if (retVal == null)
            {
                return null;
            }
            return Convert.ToDateTime(retVal);
        }

        /// <summary>
        /// The core has already thrown on NULL, so this always gets a non-null object. Numbers are
        /// formatted with the current culture, for example 3.5 as "3.5" or "3,5".
        /// </summary>
        public static string GetScalarString(this VELTETOR.Data.IAdoWrapper ado, string sql, TimeSpan? connectionTimeout = null) =>
            Convert.ToString(GetScalarCore(ado, sql, false, connectionTimeout));

        public static string? GetScalarStringNullable(this VELTETOR.Data.IAdoWrapper ado, string sql, TimeSpan? connectionTimeout = null)
        {
            var retVal = GetScalarCore(ado, sql, true, connectionTimeout);
            if (retVal == null)
            {
                return null;
            }
            return Convert.ToString(retVal);
        }

        public static async Task<string> GetScalarStringAsync(this VELTETOR.Data.IAdoWrapper ado, string sql, TimeSpan? connectionTimeout = null, CancellationToken cancellationToken = default) =>
            Convert.ToString(await GetScalarCoreAsync(ado, sql, false, connectionTimeout, cancellationToken));

        public static async Task<string?> GetScalarStringNullableAsync(this VELTETOR.Data.IAdoWrapper ado, string sql, TimeSpan? connectionTimeout = null, CancellationToken cancellationToken = default)
        {
            var retVal = await GetScalarCoreAsync(ado, sql, true, connectionTimeout, cancellationToken);
            if (retVal == null)
            {
                return null;
            }
            return Convert.ToString(retVal);
        }

        /// <summary>
        /// Goes through DefaultConverter.ToBoolean instead of Convert, so the values accepted as
        /// true or false are those that converter defines. A database NULL is rejected by
        /// GetScalarCore before any conversion.
        /// </summary>
        public static bool GetScalarBoolean(this VELTETOR.Data.IAdoWrapper ado, string sql, TimeSpan? connectionTimeout = null)
        {
            var retVal = GetScalarCore(ado, sql, false, connectionTimeout);
            if (retVal == null)
            {
                throw new InvalidOperationException("Method 'GetScalar' returned null and null cannot be converted to boolean!");
            }
            return DefaultConverter.ToBoolean(retVal);
        }

        /// <summary>
        /// Returns null for a database NULL; otherwise it uses the same DefaultConverter.ToBoolean
        /// rules as the non-nullable form.
        /// </summary>
        public static bool? GetScalarBooleanNullable(this VELTETOR.Data.IAdoWrapper ado, string sql, TimeSpan? connectionTimeout = null)
        {
            var retVal = GetScalarCore(ado, sql, true, connectionTimeout);
            if (retVal == null)
            {
                return null;
            }
            return DefaultConverter.ToBoolean(retVal);
        }

        public static async Task<bool> GetScalarBooleanAsync(this VELTETOR.Data.IAdoWrapper ado, string sql, TimeSpan? connectionTimeout = null, CancellationToken cancellationToken = default)
        {
            var retVal = await GetScalarCoreAsync(ado, sql, false, connectionTimeout, cancellationToken);
            if (retVal == null)
            {
                throw new InvalidOperationException("Method 'GetScalarCoreAsync' returned null and null cannot be converted to boolean!");
            }
            return DefaultConverter.ToBoolean(retVal);
        }

        /// <summary>
        /// The async form of GetScalarBooleanNullable; the core call is awaited with the token, and
        /// the result is mapped the same way.
        /// </summary>
        public static async Task<bool?> GetScalarBooleanNullableAsync(this VELTETOR.Data.IAdoWrapper ado, string sql, TimeSpan? connectionTimeout = null, CancellationToken cancellationToken = default)
        {
            var retVal = await GetScalarCoreAsync(ado, sql, true, connectionTimeout, cancellationToken);
            if (retVal == null)
            {
                return null;
            }
            return DefaultConverter.ToBoolean(retVal);
        }
    }
}
