// Stand-in for DevExpress DevExpress.Data.Filtering.Helpers (EvalHelpers), written from this project's callers only.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace DevExpress.Data.Filtering.Helpers
{
    /// <summary>
    /// Value rules shared by the evaluator and by code that formats or sorts criteria values: relative dates,
    /// expansion of StartsWith/EndsWith/Contains into Like, comparison and equality across numeric types,
    /// enums, strings, Guids, dates and types.
    /// </summary>
    public static class EvalHelpers
    {
        #region Relative dates

        /// <summary>The date a LocalDateTime* function stands for, in local time (weeks start on the current culture's first day).</summary>
        public static DateTime EvaluateLocalDateTime(FunctionOperatorType type)
        {
            DateTime now = DateTime.Now;
            DateTime today = now.Date;
            DayOfWeek firstDay = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            DateTime weekStart = today.AddDays(-(((int)today.DayOfWeek - (int)firstDay + 7) % 7));
            switch (type)
            {
                case FunctionOperatorType.LocalDateTimeThisYear: return new DateTime(today.Year, 1, 1);
                case FunctionOperatorType.LocalDateTimeThisMonth: return new DateTime(today.Year, today.Month, 1);
                case FunctionOperatorType.LocalDateTimeLastWeek: return weekStart.AddDays(-7);
                case FunctionOperatorType.LocalDateTimeThisWeek: return weekStart;
                case FunctionOperatorType.LocalDateTimeYesterday: return today.AddDays(-1);
                case FunctionOperatorType.LocalDateTimeToday: return today;
                case FunctionOperatorType.LocalDateTimeNow: return now;
                case FunctionOperatorType.LocalDateTimeTomorrow: return today.AddDays(1);
                case FunctionOperatorType.LocalDateTimeDayAfterTomorrow: return today.AddDays(2);
                case FunctionOperatorType.LocalDateTimeNextWeek: return weekStart.AddDays(7);
                case FunctionOperatorType.LocalDateTimeTwoWeeksAway: return weekStart.AddDays(14);
                case FunctionOperatorType.LocalDateTimeNextMonth: return new DateTime(today.Year, today.Month, 1).AddMonths(1);
                case FunctionOperatorType.LocalDateTimeNextYear: return new DateTime(today.Year + 1, 1, 1);
                default:
                    throw new ArgumentException("Not a LocalDateTime function: " + type, nameof(type));
            }
        }

        /// <summary>True for the LocalDateTime* functions.</summary>
        public static bool IsLocalDateTime(FunctionOperatorType type) => type.ToString().StartsWith("LocalDateTime", StringComparison.Ordinal);

        #endregion

        #region Expansion

        /// <summary>
        /// Rewrites StartsWith(a, b), EndsWith(a, b) and Contains(a, b) as <c>a Like pattern</c>: a constant b becomes
        /// 'b%', '%b' or '%b%'; any other b is concatenated with the wildcards. Other functions are returned unchanged.
        /// </summary>
        public static CriteriaOperator ExpandLogicalIntrinsicFunction(FunctionOperator theOperator)
        {
            if (theOperator == null)
                throw new ArgumentNullException(nameof(theOperator));
            bool starts = theOperator.OperatorType == FunctionOperatorType.StartsWith;
            bool ends = theOperator.OperatorType == FunctionOperatorType.EndsWith;
            bool contains = theOperator.OperatorType == FunctionOperatorType.Contains;
            if (!starts && !ends && !contains)
                return theOperator;
            if (theOperator.Operands.Count != 2)
                throw new ArgumentException(theOperator.OperatorType + " needs two operands.", nameof(theOperator));
            var subject = theOperator.Operands[0];
            var part = theOperator.Operands[1];
            string before = starts ? string.Empty : "%";
            string after = ends ? string.Empty : "%";
            CriteriaOperator pattern;
            if (part is OperandValue value && (value.Value is string || value.Value is char))
            {
                pattern = new ConstantValue(before + value.Value + after);
            }
            else
            {
                pattern = part;
                if (before.Length > 0)
                    pattern = new BinaryOperator(new ConstantValue(before), pattern, BinaryOperatorType.Plus);
                if (after.Length > 0)
                    pattern = new BinaryOperator(pattern, new ConstantValue(after), BinaryOperatorType.Plus);
            }
            return new BinaryOperator(subject, pattern, BinaryOperatorType.Like);
        }

        #endregion

        #region Comparison

        enum NumberKind { None, Int, Long, ULong, Decimal, Single, Double }

        static NumberKind KindOf(object value)
        {
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                    return value is Enum ? NumberKind.None : NumberKind.Int;
                case TypeCode.UInt32:
                case TypeCode.Int64:
                    return value is Enum ? NumberKind.None : NumberKind.Long;
                case TypeCode.UInt64:
                    return value is Enum ? NumberKind.None : NumberKind.ULong;
                case TypeCode.Decimal:
                    return NumberKind.Decimal;
                case TypeCode.Single:
                    return NumberKind.Single;
                case TypeCode.Double:
                    return NumberKind.Double;
                default:
                    return NumberKind.None;
            }
        }

        internal static bool IsNumber(object value) => value != null && KindOf(value) != NumberKind.None;

        /// <summary>Enums become their underlying number and booleans 1/0, so they compare and compute as numbers.</summary>
        static object AsNumber(object value)
        {
            if (value is Enum)
                return Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()), CultureInfo.InvariantCulture);
            if (value is bool b)
                return b ? 1 : 0;
            return value;
        }

        static NumberKind Widest(NumberKind a, NumberKind b)
        {
            if (a == NumberKind.Double || b == NumberKind.Double)
                return NumberKind.Double;
            if (a == NumberKind.Single || b == NumberKind.Single)
                return a == b ? NumberKind.Single : NumberKind.Double;
            if (a == NumberKind.Decimal || b == NumberKind.Decimal)
                return NumberKind.Decimal;
            if (a == NumberKind.ULong || b == NumberKind.ULong)
                return a == b ? NumberKind.ULong : NumberKind.Decimal;
            if (a == NumberKind.Long || b == NumberKind.Long)
                return NumberKind.Long;
            return NumberKind.Int;
        }

        static int CompareNumbers(object x, object y)
        {
            var inv = CultureInfo.InvariantCulture;
            switch (Widest(KindOf(x), KindOf(y)))
            {
                case NumberKind.Double:
                case NumberKind.Single:
                    return Convert.ToDouble(x, inv).CompareTo(Convert.ToDouble(y, inv));
                case NumberKind.Decimal:
                    return Convert.ToDecimal(x, inv).CompareTo(Convert.ToDecimal(y, inv));
                case NumberKind.ULong:
                    return Convert.ToUInt64(x, inv).CompareTo(Convert.ToUInt64(y, inv));
                default:
                    return Convert.ToInt64(x, inv).CompareTo(Convert.ToInt64(y, inv));
            }
        }

        /// <summary>
        /// Brings two non-null values to a common type: enums and strings meet on the enum, numbers on a number,
        /// Guids/dates/TimeSpans and strings on the non-string type, Types and strings on the type's full name.
        /// </summary>
        static void Reconcile(ref object x, ref object y)
        {
            if (x.GetType() == y.GetType())
                return;
            if (x is Enum && y is string ys)
            {
                y = ParseEnum(x.GetType(), ys) ?? y;
                if (y is string)
                    x = x.ToString();
                return;
            }
            if (y is Enum && x is string xs)
            {
                x = ParseEnum(y.GetType(), xs) ?? x;
                if (x is string)
                    y = y.ToString();
                return;
            }
            if ((x is Enum || IsNumber(x) || x is bool) && (y is Enum || IsNumber(y) || y is bool) && !(x is bool && y is bool))
            {
                x = AsNumber(x);
                y = AsNumber(y);
                return;
            }
            if (x is char xc && y is string)
            {
                x = xc.ToString();
                return;
            }
            if (y is char yc && x is string)
            {
                y = yc.ToString();
                return;
            }
            if (x is Type xt && y is string)
            {
                x = xt.FullName;
                return;
            }
            if (y is Type yt && x is string)
            {
                y = yt.FullName;
                return;
            }
            if (x is string sx && TryConvertString(sx, y.GetType(), out object cx))
            {
                x = cx;
                return;
            }
            if (y is string sy && TryConvertString(sy, x.GetType(), out object cy))
            {
                y = cy;
                return;
            }
            if (x is IConvertible && y is IConvertible)
            {
                try
                {
                    y = Convert.ChangeType(y, x.GetType(), CultureInfo.InvariantCulture);
                }
                catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
                {
                }
            }
        }

        static object ParseEnum(Type enumType, string text)
        {
            try
            {
                return Enum.Parse(enumType, text, true);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        static bool TryConvertString(string text, Type target, out object result)
        {
            result = null;
            if (target == typeof(Guid) && Guid.TryParse(text, out var guid))
                result = guid;
            else if (target == typeof(DateTime) && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                result = date;
            else if (target == typeof(TimeSpan) && TimeSpan.TryParse(text, CultureInfo.InvariantCulture, out var span))
                result = span;
            else if (target == typeof(bool) && bool.TryParse(text, out var flag))
                result = flag;
            else if (target == typeof(DateTimeOffset) && DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var offset))
                result = offset;
            return result != null;
        }

        /// <summary>Equality of two values under the evaluator's rules; both null are equal, one null is not.</summary>
        public static bool AreEqual(object x, object y, bool isCaseSensitive)
        {
            if (x is DBNull)
                x = null;
            if (y is DBNull)
                y = null;
            if (x == null || y == null)
                return x == null && y == null;
            Reconcile(ref x, ref y);
            if (x is string sx && y is string sy)
                return string.Equals(sx, sy, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
            if (IsNumber(x) && IsNumber(y))
                return CompareNumbers(x, y) == 0;
            return x.Equals(y) || y.Equals(x);
        }

        /// <summary>
        /// Order of two values under the evaluator's rules; null sorts before any value. Throws
        /// <see cref="InvalidOperationException"/> for values that have no common order.
        /// </summary>
        public static int CompareObjects(object x, object y, bool isCaseSensitive)
        {
            if (x is DBNull)
                x = null;
            if (y is DBNull)
                y = null;
            if (x == null)
                return y == null ? 0 : -1;
            if (y == null)
                return 1;
            Reconcile(ref x, ref y);
            if (x is string sx && y is string sy)
                return string.Compare(sx, sy, CultureInfo.InvariantCulture, isCaseSensitive ? CompareOptions.None : CompareOptions.IgnoreCase);
            if (IsNumber(x) && IsNumber(y))
                return CompareNumbers(x, y);
            if (x.GetType() == y.GetType() && x is IComparable comparable)
                return comparable.CompareTo(y);
            if (x is IComparable anyComparable)
            {
                try
                {
                    return anyComparable.CompareTo(y);
                }
                catch (ArgumentException)
                {
                }
            }
            throw new InvalidOperationException("Cannot compare " + x.GetType().FullName + " with " + y.GetType().FullName + ".");
        }

        #endregion

        #region Arithmetic

        /// <summary>
        /// Applies an arithmetic or bitwise operator. Null on either side gives null; numbers are widened to a common
        /// type (integral division truncates); + joins strings; dates and TimeSpans add and subtract.
        /// </summary>
        internal static object Calculate(BinaryOperatorType type, object x, object y)
        {
            if (x == null || y == null)
                return null;
            if (type == BinaryOperatorType.Plus && (x is string || y is string))
                return Convert.ToString(x, CultureInfo.InvariantCulture) + Convert.ToString(y, CultureInfo.InvariantCulture);
            if (x is DateTime dx)
            {
                if (type == BinaryOperatorType.Plus && y is TimeSpan ty)
                    return dx + ty;
                if (type == BinaryOperatorType.Minus && y is TimeSpan ty2)
                    return dx - ty2;
                if (type == BinaryOperatorType.Minus && y is DateTime dy)
                    return dx - dy;
            }
            if (x is TimeSpan tx)
            {
                if (type == BinaryOperatorType.Plus && y is TimeSpan ty)
                    return tx + ty;
                if (type == BinaryOperatorType.Plus && y is DateTime dy)
                    return dy + tx;
                if (type == BinaryOperatorType.Minus && y is TimeSpan ty2)
                    return tx - ty2;
            }
            if (x is bool bx && y is bool by)
            {
                switch (type)
                {
                    case BinaryOperatorType.BitwiseAnd: return bx & by;
                    case BinaryOperatorType.BitwiseOr: return bx | by;
                    case BinaryOperatorType.BitwiseXor: return bx ^ by;
                }
            }
            x = AsNumber(x);
            y = AsNumber(y);
            if (!IsNumber(x) || !IsNumber(y))
                throw new InvalidOperationException("The operator " + type + " cannot be applied to " + x.GetType().Name + " and " + y.GetType().Name + ".");
            var inv = CultureInfo.InvariantCulture;
            switch (Widest(KindOf(x), KindOf(y)))
            {
                case NumberKind.Double:
                    return CalculateDouble(type, Convert.ToDouble(x, inv), Convert.ToDouble(y, inv));
                case NumberKind.Single:
                    {
                        var result = CalculateDouble(type, Convert.ToSingle(x, inv), Convert.ToSingle(y, inv));
                        return result is double d ? (object)(float)d : result;
                    }
                case NumberKind.Decimal:
                    return CalculateDecimal(type, Convert.ToDecimal(x, inv), Convert.ToDecimal(y, inv));
                case NumberKind.ULong:
                    return CalculateDecimal(type, Convert.ToDecimal(x, inv), Convert.ToDecimal(y, inv));
                case NumberKind.Long:
                    return CalculateLong(type, Convert.ToInt64(x, inv), Convert.ToInt64(y, inv));
                default:
                    {
                        long result = CalculateLong(type, Convert.ToInt64(x, inv), Convert.ToInt64(y, inv));
                        // Integers stay int while the result fits.
                        return result >= int.MinValue && result <= int.MaxValue ? (object)(int)result : result;
                    }
            }
        }

        static object CalculateDouble(BinaryOperatorType type, double x, double y)
        {
            switch (type)
            {
                case BinaryOperatorType.Plus: return x + y;
                case BinaryOperatorType.Minus: return x - y;
                case BinaryOperatorType.Multiply: return x * y;
                case BinaryOperatorType.Divide: return x / y;
                case BinaryOperatorType.Modulo: return x % y;
                default: throw new InvalidOperationException("The operator " + type + " needs integral operands.");
            }
        }

        static object CalculateDecimal(BinaryOperatorType type, decimal x, decimal y)
        {
            switch (type)
            {
                case BinaryOperatorType.Plus: return x + y;
                case BinaryOperatorType.Minus: return x - y;
                case BinaryOperatorType.Multiply: return x * y;
                case BinaryOperatorType.Divide: return x / y;
                case BinaryOperatorType.Modulo: return x % y;
                default: throw new InvalidOperationException("The operator " + type + " needs integral operands.");
            }
        }

        static long CalculateLong(BinaryOperatorType type, long x, long y)
        {
            switch (type)
            {
                case BinaryOperatorType.Plus: return x + y;
                case BinaryOperatorType.Minus: return x - y;
                case BinaryOperatorType.Multiply: return x * y;
                case BinaryOperatorType.Divide: return x / y;
                case BinaryOperatorType.Modulo: return x % y;
                case BinaryOperatorType.BitwiseAnd: return x & y;
                case BinaryOperatorType.BitwiseOr: return x | y;
                case BinaryOperatorType.BitwiseXor: return x ^ y;
                default: throw new InvalidOperationException("Not an arithmetic operator: " + type);
            }
        }

        internal static object Negate(object value)
        {
            switch (AsNumber(value))
            {
                case null: return null;
                case int i: return -i;
                case long l: return -l;
                case decimal m: return -m;
                case double d: return -d;
                case float f: return -f;
                case short s: return -s;
                case sbyte sb: return -sb;
                case byte b: return -b;
                case ushort us: return -us;
                case uint ui: return -(long)ui;
                case TimeSpan ts: return ts.Negate();
                default: throw new InvalidOperationException("Cannot negate " + value.GetType().Name + ".");
            }
        }

        internal static object BitwiseNot(object value)
        {
            switch (AsNumber(value))
            {
                case null: return null;
                case bool b: return !b;
                case int i: return ~i;
                case long l: return ~l;
                case uint ui: return ~ui;
                case ulong ul: return ~ul;
                case short s: return ~s;
                case byte b: return ~b;
                default: throw new InvalidOperationException("Cannot apply ~ to " + value.GetType().Name + ".");
            }
        }

        #endregion

        #region Like

        static readonly ConcurrentDictionary<(string, bool), Regex> likePatterns = new ConcurrentDictionary<(string, bool), Regex>();

        /// <summary>SQL Like: % matches any run of characters, _ one character.</summary>
        internal static bool Like(string value, string pattern, bool isCaseSensitive)
        {
            var regex = likePatterns.GetOrAdd((pattern, isCaseSensitive), key =>
            {
                var sb = new StringBuilder("^");
                foreach (char c in key.Item1)
                {
                    if (c == '%')
                        sb.Append(".*");
                    else if (c == '_')
                        sb.Append('.');
                    else
                        sb.Append(Regex.Escape(c.ToString()));
                }
                sb.Append('$');
                var options = RegexOptions.Singleline | RegexOptions.CultureInvariant;
                if (!key.Item2)
                    options |= RegexOptions.IgnoreCase;
                return new Regex(sb.ToString(), options);
            });
            return regex.IsMatch(value);
        }

        #endregion
    }
}
