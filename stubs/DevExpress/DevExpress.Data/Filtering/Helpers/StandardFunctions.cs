// Stand-in for DevExpress DevExpress.Data.Filtering.Helpers (built-in criteria functions), written from this project's callers only.
using System;
using System.Globalization;
using System.Linq;

namespace DevExpress.Data.Filtering.Helpers
{
    /// <summary>
    /// The built-in functions of <see cref="FunctionOperatorType"/> on evaluated arguments (Iif, IsNull and custom
    /// functions are handled by the evaluator itself). A null argument gives null unless the function says otherwise.
    /// </summary>
    internal static class StandardFunctions
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static object Evaluate(FunctionOperatorType type, object[] args, bool caseSensitive)
        {
            if (EvalHelpers.IsLocalDateTime(type))
                return EvalHelpers.EvaluateLocalDateTime(type);
            switch (type)
            {
                case FunctionOperatorType.Now: return DateTime.Now;
                case FunctionOperatorType.UtcNow: return DateTime.UtcNow;
                case FunctionOperatorType.Today: return DateTime.Today;
                case FunctionOperatorType.Rnd: return random.Value.NextDouble();
                case FunctionOperatorType.IsNullOrEmpty:
                    Count(type, args, 1);
                    return args[0] == null || Text(args[0]).Length == 0;
                case FunctionOperatorType.Concat:
                    return string.Concat(args.Select(a => a == null ? string.Empty : Text(a)));
            }
            if (args.Any(a => a == null))
                return null;
            switch (type)
            {
                // Text
                case FunctionOperatorType.Trim: Count(type, args, 1); return Text(args[0]).Trim();
                case FunctionOperatorType.Len: Count(type, args, 1); return Text(args[0]).Length;
                case FunctionOperatorType.Substring:
                    Count(type, args, 2, 3);
                    return args.Length == 2 ? Text(args[0]).Substring(Int(args[1])) : Text(args[0]).Substring(Int(args[1]), Int(args[2]));
                case FunctionOperatorType.Upper: Count(type, args, 1); return Text(args[0]).ToUpperInvariant();
                case FunctionOperatorType.Lower: Count(type, args, 1); return Text(args[0]).ToLowerInvariant();
                case FunctionOperatorType.Ascii: Count(type, args, 1); { var s = Text(args[0]); return s.Length == 0 ? (object)null : (int)s[0]; }
                case FunctionOperatorType.Char: Count(type, args, 1); return (char)Int(args[0]);
                case FunctionOperatorType.ToStr: Count(type, args, 1); return Text(args[0]);
                case FunctionOperatorType.Replace: Count(type, args, 3); return Text(args[0]).Replace(Text(args[1]), Text(args[2]));
                case FunctionOperatorType.Reverse: Count(type, args, 1); { var chars = Text(args[0]).ToCharArray(); Array.Reverse(chars); return new string(chars); }
                case FunctionOperatorType.Insert: Count(type, args, 3); return Text(args[0]).Insert(Int(args[1]), Text(args[2]));
                case FunctionOperatorType.CharIndex:
                    Count(type, args, 2, 4);
                    {
                        var comparison = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
                        var where = Text(args[1]);
                        if (args.Length == 2)
                            return where.IndexOf(Text(args[0]), comparison);
                        if (args.Length == 3)
                            return where.IndexOf(Text(args[0]), Int(args[2]), comparison);
                        return where.IndexOf(Text(args[0]), Int(args[2]), Int(args[3]), comparison);
                    }
                case FunctionOperatorType.Remove:
                    Count(type, args, 2, 3);
                    return args.Length == 2 ? Text(args[0]).Remove(Int(args[1])) : Text(args[0]).Remove(Int(args[1]), Int(args[2]));
                case FunctionOperatorType.PadLeft:
                    Count(type, args, 2, 3);
                    return args.Length == 2 ? Text(args[0]).PadLeft(Int(args[1])) : Text(args[0]).PadLeft(Int(args[1]), Text(args[2])[0]);
                case FunctionOperatorType.PadRight:
                    Count(type, args, 2, 3);
                    return args.Length == 2 ? Text(args[0]).PadRight(Int(args[1])) : Text(args[0]).PadRight(Int(args[1]), Text(args[2])[0]);
                case FunctionOperatorType.StartsWith:
                    Count(type, args, 2);
                    return Text(args[0]).StartsWith(Text(args[1]), caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
                case FunctionOperatorType.EndsWith:
                    Count(type, args, 2);
                    return Text(args[0]).EndsWith(Text(args[1]), caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
                case FunctionOperatorType.Contains:
                    Count(type, args, 2);
                    return Text(args[0]).IndexOf(Text(args[1]), caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) >= 0;

                // Math
                case FunctionOperatorType.Abs:
                    Count(type, args, 1);
                    return EvalHelpers.CompareObjects(args[0], 0, true) < 0 ? EvalHelpers.Negate(args[0]) : args[0];
                case FunctionOperatorType.Sqr: Count(type, args, 1); return Math.Sqrt(Dbl(args[0]));
                case FunctionOperatorType.Cos: Count(type, args, 1); return Math.Cos(Dbl(args[0]));
                case FunctionOperatorType.Sin: Count(type, args, 1); return Math.Sin(Dbl(args[0]));
                case FunctionOperatorType.Tan: Count(type, args, 1); return Math.Tan(Dbl(args[0]));
                case FunctionOperatorType.Atn: Count(type, args, 1); return Math.Atan(Dbl(args[0]));
                case FunctionOperatorType.Exp: Count(type, args, 1); return Math.Exp(Dbl(args[0]));
                case FunctionOperatorType.Log:
                    Count(type, args, 1, 2);
                    return args.Length == 1 ? Math.Log(Dbl(args[0])) : Math.Log(Dbl(args[0]), Dbl(args[1]));
                case FunctionOperatorType.Log10: Count(type, args, 1); return Math.Log10(Dbl(args[0]));
                case FunctionOperatorType.Power: Count(type, args, 2); return Math.Pow(Dbl(args[0]), Dbl(args[1]));
                case FunctionOperatorType.Sign:
                    Count(type, args, 1);
                    return args[0] is decimal sm ? Math.Sign(sm) : Math.Sign(Dbl(args[0]));
                case FunctionOperatorType.Round:
                    Count(type, args, 1, 2);
                    {
                        int digits = args.Length == 2 ? Int(args[1]) : 0;
                        if (args[0] is decimal rm)
                            return Math.Round(rm, digits, MidpointRounding.AwayFromZero);
                        if (args[0] is double || args[0] is float)
                            return Math.Round(Dbl(args[0]), digits, MidpointRounding.AwayFromZero);
                        return args[0];
                    }
                case FunctionOperatorType.Ceiling:
                    Count(type, args, 1);
                    return args[0] is decimal cm ? Math.Ceiling(cm) : args[0] is double || args[0] is float ? Math.Ceiling(Dbl(args[0])) : args[0];
                case FunctionOperatorType.Floor:
                    Count(type, args, 1);
                    return args[0] is decimal fm ? Math.Floor(fm) : args[0] is double || args[0] is float ? Math.Floor(Dbl(args[0])) : args[0];
                case FunctionOperatorType.Max: Count(type, args, 2); return EvalHelpers.CompareObjects(args[0], args[1], caseSensitive) >= 0 ? args[0] : args[1];
                case FunctionOperatorType.Min: Count(type, args, 2); return EvalHelpers.CompareObjects(args[0], args[1], caseSensitive) <= 0 ? args[0] : args[1];
                case FunctionOperatorType.ToInt: Count(type, args, 1); return Convert.ToInt32(Numeric(args[0]), Inv);
                case FunctionOperatorType.ToLong: Count(type, args, 1); return Convert.ToInt64(Numeric(args[0]), Inv);
                case FunctionOperatorType.ToFloat: Count(type, args, 1); return Convert.ToSingle(Numeric(args[0]), Inv);
                case FunctionOperatorType.ToDouble: Count(type, args, 1); return Convert.ToDouble(Numeric(args[0]), Inv);
                case FunctionOperatorType.ToDecimal: Count(type, args, 1); return Convert.ToDecimal(Numeric(args[0]), Inv);

                // Date and time
                case FunctionOperatorType.GetDate: Count(type, args, 1); return Date(args[0]).Date;
                case FunctionOperatorType.GetMilliSecond: Count(type, args, 1); return Date(args[0]).Millisecond;
                case FunctionOperatorType.GetSecond: Count(type, args, 1); return Date(args[0]).Second;
                case FunctionOperatorType.GetMinute: Count(type, args, 1); return Date(args[0]).Minute;
                case FunctionOperatorType.GetHour: Count(type, args, 1); return Date(args[0]).Hour;
                case FunctionOperatorType.GetDay: Count(type, args, 1); return Date(args[0]).Day;
                case FunctionOperatorType.GetMonth: Count(type, args, 1); return Date(args[0]).Month;
                case FunctionOperatorType.GetYear: Count(type, args, 1); return Date(args[0]).Year;
                case FunctionOperatorType.GetDayOfWeek: Count(type, args, 1); return (int)Date(args[0]).DayOfWeek;
                case FunctionOperatorType.GetDayOfYear: Count(type, args, 1); return Date(args[0]).DayOfYear;
                case FunctionOperatorType.GetTimeOfDay: Count(type, args, 1); return Date(args[0]).TimeOfDay;
                case FunctionOperatorType.GetTime: Count(type, args, 1); return Date(args[0]).TimeOfDay;
                case FunctionOperatorType.AddTimeSpan: Count(type, args, 2); return Date(args[0]) + (TimeSpan)args[1];
                case FunctionOperatorType.AddTicks: Count(type, args, 2); return Date(args[0]).AddTicks(Convert.ToInt64(args[1], Inv));
                case FunctionOperatorType.AddMilliSeconds: Count(type, args, 2); return Date(args[0]).AddMilliseconds(Dbl(args[1]));
                case FunctionOperatorType.AddSeconds: Count(type, args, 2); return Date(args[0]).AddSeconds(Dbl(args[1]));
                case FunctionOperatorType.AddMinutes: Count(type, args, 2); return Date(args[0]).AddMinutes(Dbl(args[1]));
                case FunctionOperatorType.AddHours: Count(type, args, 2); return Date(args[0]).AddHours(Dbl(args[1]));
                case FunctionOperatorType.AddDays: Count(type, args, 2); return Date(args[0]).AddDays(Dbl(args[1]));
                case FunctionOperatorType.AddMonths: Count(type, args, 2); return Date(args[0]).AddMonths(Int(args[1]));
                case FunctionOperatorType.AddYears: Count(type, args, 2); return Date(args[0]).AddYears(Int(args[1]));
                // DateDiff* count the unit boundaries crossed from the first date to the second, as SQL DATEDIFF does.
                case FunctionOperatorType.DateDiffTick: Count(type, args, 2); return (Date(args[1]) - Date(args[0])).Ticks;
                case FunctionOperatorType.DateDiffMilliSecond: Count(type, args, 2); return Boundaries(args, TimeSpan.TicksPerMillisecond);
                case FunctionOperatorType.DateDiffSecond: Count(type, args, 2); return Boundaries(args, TimeSpan.TicksPerSecond);
                case FunctionOperatorType.DateDiffMinute: Count(type, args, 2); return Boundaries(args, TimeSpan.TicksPerMinute);
                case FunctionOperatorType.DateDiffHour: Count(type, args, 2); return Boundaries(args, TimeSpan.TicksPerHour);
                case FunctionOperatorType.DateDiffDay: Count(type, args, 2); return Boundaries(args, TimeSpan.TicksPerDay);
                case FunctionOperatorType.DateDiffMonth:
                    Count(type, args, 2);
                    return (Date(args[1]).Year - Date(args[0]).Year) * 12 + Date(args[1]).Month - Date(args[0]).Month;
                case FunctionOperatorType.DateDiffYear: Count(type, args, 2); return Date(args[1]).Year - Date(args[0]).Year;
            }
            // Any function not matched by either switch ends in this exception, including ones the
            // DevExpress evaluator computes in memory, such as Atn2, Cosh, Sinh, Tanh or BigMul
            // wherever the enum has them.
            throw new NotSupportedException("The function " + type + " cannot be evaluated in memory.");
        }

        static readonly System.Threading.ThreadLocal<Random> random = new System.Threading.ThreadLocal<Random>(() => new Random());

        static void Count(FunctionOperatorType type, object[] args, int count) => Count(type, args, count, count);

        static void Count(FunctionOperatorType type, object[] args, int min, int max)
        {
            if (args.Length < min || args.Length > max)
                throw new ArgumentException("The function " + type + " takes " + (min == max ? min.ToString(Inv) : min + " to " + max) + " arguments, not " + args.Length + ".");
        }

        static string Text(object value) => value as string ?? Convert.ToString(value, Inv);

        static int Int(object value) => Convert.ToInt32(Numeric(value), Inv);

        static double Dbl(object value) => Convert.ToDouble(Numeric(value), Inv);

        /// <summary>Enums become their number; strings are parsed with the invariant culture by Convert.</summary>
        static object Numeric(object value)
        {
            if (value is Enum)
                return Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()), Inv);
            if (value is TimeSpan span)
                return span.Ticks;
            return value;
        }

        static DateTime Date(object value)
        {
            switch (value)
            {
                case DateTime date: return date;
                case DateTimeOffset offset: return offset.DateTime;
                case string s: return DateTime.Parse(s, Inv);
                default: return Convert.ToDateTime(value, Inv);
            }
        }

        static int Boundaries(object[] args, long unit)
        {
            long start = Date(args[0]).Ticks / unit;
            long end = Date(args[1]).Ticks / unit;
            return checked((int)(end - start));
        }
    }
}
