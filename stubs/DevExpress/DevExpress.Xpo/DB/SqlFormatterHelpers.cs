// Stands in for DevExpress.Xpo.DB (the SQL formatter helpers of the MS SQL Server and PostgreSQL providers), written from this project's callers.
using System;
using System.Globalization;
using System.Linq;
using DevExpress.Data.Filtering;

namespace DevExpress.Xpo.DB
{
    internal enum SqlDialect
    {
        Generic,
        MsSql,
        PostgreSql,
        SQLite
    }

    /// <summary>SQL of operators and functions, per dialect.</summary>
    internal static class SqlFormatterHelper
    {
        public static string FormatBinary(BinaryOperatorType operatorType, string left, string right)
        {
            string op;
            switch (operatorType)
            {
                case BinaryOperatorType.Equal: op = "="; break;
                case BinaryOperatorType.NotEqual: op = "<>"; break;
                case BinaryOperatorType.Greater: op = ">"; break;
                case BinaryOperatorType.Less: op = "<"; break;
                case BinaryOperatorType.LessOrEqual: op = "<="; break;
                case BinaryOperatorType.GreaterOrEqual: op = ">="; break;
                case BinaryOperatorType.Like: op = "like"; break;
                case BinaryOperatorType.BitwiseAnd: op = "&"; break;
                case BinaryOperatorType.BitwiseOr: op = "|"; break;
                case BinaryOperatorType.BitwiseXor: op = "^"; break;
                case BinaryOperatorType.Divide: op = "/"; break;
                case BinaryOperatorType.Modulo: op = "%"; break;
                case BinaryOperatorType.Multiply: op = "*"; break;
                case BinaryOperatorType.Plus: op = "+"; break;
                case BinaryOperatorType.Minus: op = "-"; break;
                default: throw new NotSupportedException("Binary operator " + operatorType + " has no SQL form.");
            }

            return "(" + left + " " + op + " " + right + ")";
        }

        private static string F(string format, string[] operands) => string.Format(CultureInfo.InvariantCulture, format, operands.Cast<object>().ToArray());

        /// <summary>SQL of a function; null when the dialect has no form for it (or for this number of operands).</summary>
        public static string FormatFunction(SqlDialect dialect, FunctionOperatorType type, string[] o)
        {
            var pg = dialect == SqlDialect.PostgreSql;
            var ms = dialect == SqlDialect.MsSql;
            var n = o.Length;
            switch (type)
            {
                case FunctionOperatorType.Iif:
                    if (n < 3 || n % 2 == 0) return null;
                    var parts = new System.Text.StringBuilder("case");
                    for (var i = 0; i + 1 < n; i += 2) parts.Append(" when ").Append(o[i]).Append(" then ").Append(o[i + 1]);
                    return parts.Append(" else ").Append(o[n - 1]).Append(" end").ToString();
                case FunctionOperatorType.IsNull:
                    return n == 1 ? F("({0} is null)", o) : n == 2 ? F(ms ? "isnull({0}, {1})" : "coalesce({0}, {1})", o) : null;
                case FunctionOperatorType.IsNullOrEmpty:
                    return F(ms ? "(({0}) is null or len({0}) = 0)" : "(({0}) is null or length({0}) = 0)", o);
                case FunctionOperatorType.Trim: return F(ms ? "ltrim(rtrim({0}))" : "trim({0})", o);
                case FunctionOperatorType.Len: return F(ms ? "len({0})" : "length({0})", o);
                case FunctionOperatorType.Substring:
                    if (ms) return n == 2 ? F("substring({0}, ({1}) + 1, len({0}))", o) : F("substring({0}, ({1}) + 1, {2})", o);
                    return n == 2 ? F("substr({0}, ({1}) + 1)", o) : F("substr({0}, ({1}) + 1, {2})", o);
                case FunctionOperatorType.Upper: return F("upper({0})", o);
                case FunctionOperatorType.Lower: return F("lower({0})", o);
                case FunctionOperatorType.Concat: return "(" + string.Join(ms ? " + " : " || ", o) + ")";
                case FunctionOperatorType.Ascii: return F("ascii({0})", o);
                case FunctionOperatorType.Char: return F(ms ? "char({0})" : "chr({0})", o);
                case FunctionOperatorType.ToStr: return F(ms ? "cast({0} as nvarchar(max))" : "cast({0} as text)", o);
                case FunctionOperatorType.Replace: return F("replace({0}, {1}, {2})", o);
                case FunctionOperatorType.Reverse: return F("reverse({0})", o);
                case FunctionOperatorType.Insert: return F(ms ? "stuff({0}, ({1}) + 1, 0, {2})" : "overlay({0} placing {2} from ({1}) + 1 for 0)", o);
                case FunctionOperatorType.CharIndex:
                    if (ms) return n == 2 ? F("(charindex({0}, {1}) - 1)", o) : F("(charindex({0}, {1}, ({2}) + 1) - 1)", o);
                    return n == 2 ? F("(strpos({1}, {0}) - 1)", o) : null;
                case FunctionOperatorType.Remove:
                    if (ms) return n == 2 ? F("left({0}, {1})", o) : F("stuff({0}, ({1}) + 1, {2}, '')", o);
                    return n == 2 ? F("left({0}, {1})", o) : F("overlay({0} placing '' from ({1}) + 1 for {2})", o);
                case FunctionOperatorType.PadLeft:
                    if (pg) return n == 2 ? F("lpad({0}, {1}, ' ')", o) : F("lpad({0}, {1}, {2})", o);
                    return null;
                case FunctionOperatorType.PadRight:
                    if (pg) return n == 2 ? F("rpad({0}, {1}, ' ')", o) : F("rpad({0}, {1}, {2})", o);
                    return null;
                case FunctionOperatorType.StartsWith:
                    return F(ms ? "(left({0}, len({1})) = ({1}))" : "(left({0}, length({1})) = ({1}))", o);
                case FunctionOperatorType.EndsWith:
                    return F(ms ? "(right({0}, len({1})) = ({1}))" : "(right({0}, length({1})) = ({1}))", o);
                case FunctionOperatorType.Contains:
                    return F(ms ? "(charindex({1}, {0}) > 0)" : "(strpos({0}, {1}) > 0)", o);
                case FunctionOperatorType.Abs: return F("abs({0})", o);
                case FunctionOperatorType.Sqr: return F(ms ? "sqrt({0})" : "sqrt({0})", o);
                case FunctionOperatorType.Cos: return F("cos({0})", o);
                case FunctionOperatorType.Sin: return F("sin({0})", o);
                case FunctionOperatorType.Atn: return F(ms ? "atan({0})" : "atan({0})", o);
                case FunctionOperatorType.Exp: return F("exp({0})", o);
                case FunctionOperatorType.Log: return n == 1 ? F(ms ? "log({0})" : "ln({0})", o) : F(ms ? "log({0}, {1})" : "log({1}, {0})", o);
                case FunctionOperatorType.Log10: return F(ms ? "log10({0})" : "log({0})", o);
                case FunctionOperatorType.Rnd: return ms ? "rand()" : "random()";
                case FunctionOperatorType.Tan: return F("tan({0})", o);
                case FunctionOperatorType.Power: return F("power({0}, {1})", o);
                case FunctionOperatorType.Sign: return F("sign({0})", o);
                case FunctionOperatorType.Round: return n == 1 ? F(ms ? "round({0}, 0)" : "round({0})", o) : F("round({0}, {1})", o);
                case FunctionOperatorType.Ceiling: return F(ms ? "ceiling({0})" : "ceil({0})", o);
                case FunctionOperatorType.Floor: return F("floor({0})", o);
                case FunctionOperatorType.Max: return F(ms ? "(case when {0} > {1} then {0} else {1} end)" : "greatest({0}, {1})", o);
                case FunctionOperatorType.Min: return F(ms ? "(case when {0} < {1} then {0} else {1} end)" : "least({0}, {1})", o);
                case FunctionOperatorType.ToInt: return F(ms ? "cast({0} as int)" : "cast({0} as integer)", o);
                case FunctionOperatorType.ToLong: return F("cast({0} as bigint)", o);
                case FunctionOperatorType.ToFloat: return F(ms ? "cast({0} as real)" : "cast({0} as real)", o);
                case FunctionOperatorType.ToDouble: return F(ms ? "cast({0} as float)" : "cast({0} as double precision)", o);
                case FunctionOperatorType.ToDecimal: return F(ms ? "cast({0} as money)" : "cast({0} as numeric)", o);
                case FunctionOperatorType.GetDate: return F(ms ? "cast(cast({0} as date) as datetime)" : "date_trunc('day', {0})", o);
                case FunctionOperatorType.GetMilliSecond: return F(ms ? "datepart(millisecond, {0})" : "cast(extract(milliseconds from {0}) as integer) % 1000", o);
                case FunctionOperatorType.GetSecond: return F(ms ? "datepart(second, {0})" : "cast(floor(extract(second from {0})) as integer)", o);
                case FunctionOperatorType.GetMinute: return F(ms ? "datepart(minute, {0})" : "cast(extract(minute from {0}) as integer)", o);
                case FunctionOperatorType.GetHour: return F(ms ? "datepart(hour, {0})" : "cast(extract(hour from {0}) as integer)", o);
                case FunctionOperatorType.GetDay: return F(ms ? "datepart(day, {0})" : "cast(extract(day from {0}) as integer)", o);
                case FunctionOperatorType.GetMonth: return F(ms ? "datepart(month, {0})" : "cast(extract(month from {0}) as integer)", o);
                case FunctionOperatorType.GetYear: return F(ms ? "datepart(year, {0})" : "cast(extract(year from {0}) as integer)", o);
                case FunctionOperatorType.GetDayOfWeek: return F(ms ? "(datepart(weekday, {0}) - 1)" : "cast(extract(dow from {0}) as integer)", o);
                case FunctionOperatorType.GetDayOfYear: return F(ms ? "datepart(dayofyear, {0})" : "cast(extract(doy from {0}) as integer)", o);
                case FunctionOperatorType.Now: return ms ? "getdate()" : "localtimestamp";
                case FunctionOperatorType.UtcNow: return ms ? "getutcdate()" : "(now() at time zone 'utc')";
                case FunctionOperatorType.Today: return ms ? "cast(cast(getdate() as date) as datetime)" : "current_date";
                case FunctionOperatorType.AddDays: return F(ms ? "dateadd(day, {1}, {0})" : "({0} + ({1}) * interval '1 day')", o);
                case FunctionOperatorType.AddHours: return F(ms ? "dateadd(hour, {1}, {0})" : "({0} + ({1}) * interval '1 hour')", o);
                case FunctionOperatorType.AddMinutes: return F(ms ? "dateadd(minute, {1}, {0})" : "({0} + ({1}) * interval '1 minute')", o);
                case FunctionOperatorType.AddSeconds: return F(ms ? "dateadd(second, {1}, {0})" : "({0} + ({1}) * interval '1 second')", o);
                case FunctionOperatorType.AddMilliSeconds: return F(ms ? "dateadd(millisecond, {1}, {0})" : "({0} + ({1}) * interval '1 millisecond')", o);
                case FunctionOperatorType.AddMonths: return F(ms ? "dateadd(month, {1}, {0})" : "({0} + ({1}) * interval '1 month')", o);
                case FunctionOperatorType.AddYears: return F(ms ? "dateadd(year, {1}, {0})" : "({0} + ({1}) * interval '1 year')", o);
                case FunctionOperatorType.DateDiffDay: return F(ms ? "datediff(day, {0}, {1})" : "(cast({1} as date) - cast({0} as date))", o);
                case FunctionOperatorType.DateDiffYear: return F(ms ? "datediff(year, {0}, {1})" : "(cast(extract(year from {1}) as integer) - cast(extract(year from {0}) as integer))", o);
                case FunctionOperatorType.DateDiffMonth: return F(ms ? "datediff(month, {0}, {1})" : "((cast(extract(year from {1}) as integer) - cast(extract(year from {0}) as integer)) * 12 + cast(extract(month from {1}) as integer) - cast(extract(month from {0}) as integer))", o);
                default:
                    return null;
            }
        }
    }

    /// <summary>SQL forms of operators and functions in MS SQL Server.</summary>
    public static class MsSqlFormatterHelper
    {
        public static string FormatBinary(BinaryOperatorType operatorType, string leftOperand, string rightOperand) => SqlFormatterHelper.FormatBinary(operatorType, leftOperand, rightOperand);

        /// <summary>The SQL of the function; null when there is no MS SQL form.</summary>
        public static string FormatFunction(FunctionOperatorType operatorType, params string[] operands) => SqlFormatterHelper.FormatFunction(SqlDialect.MsSql, operatorType, operands);

        /// <summary>
        /// Always null in this stub, whatever the arguments, so every function is left to the
        /// formatted overload. The DevExpress helper can return SQL from this overload for some
        /// functions, built from the operands before they are formatted.
        /// </summary>
        public static string FormatFunction(ProcessParameter processParameter, FunctionOperatorType operatorType, params object[] operands) => null;

        public static string FormatTable(string schema, string tableName) => string.IsNullOrEmpty(schema) ? "[" + tableName + "]" : "[" + schema + "].[" + tableName + "]";

        public static string FormatTable(string schema, string tableName, string tableAlias) => FormatTable(schema, tableName) + " " + tableAlias;

        public static string FormatColumn(string columnName) => "[" + columnName + "]";

        public static string FormatColumn(string columnName, string tableAlias) => string.IsNullOrEmpty(tableAlias) ? FormatColumn(columnName) : tableAlias + ".[" + columnName + "]";
    }

    /// <summary>SQL forms of operators and functions in PostgreSQL.</summary>
    public static class PostgreSqlFormatterHelper
    {
        public static string FormatBinary(BinaryOperatorType operatorType, string leftOperand, string rightOperand) => SqlFormatterHelper.FormatBinary(operatorType, leftOperand, rightOperand);

        /// <summary>The SQL of the function; null when there is no PostgreSQL form.</summary>
        public static string FormatFunction(FunctionOperatorType operatorType, params string[] operands) => SqlFormatterHelper.FormatFunction(SqlDialect.PostgreSql, operatorType, operands);

        /// <summary>Forms that need the unformatted operands; none here, so the formatted overload decides (null).</summary>
        public static string FormatFunction(ProcessParameter processParameter, FunctionOperatorType operatorType, params object[] operands) => null;

        public static string FormatTable(string schema, string tableName) => string.IsNullOrEmpty(schema) ? "\"" + tableName + "\"" : "\"" + schema + "\".\"" + tableName + "\"";

        public static string FormatTable(string schema, string tableName, string tableAlias) => FormatTable(schema, tableName) + " " + tableAlias;

        public static string FormatColumn(string columnName) => "\"" + columnName + "\"";

        public static string FormatColumn(string columnName, string tableAlias) => string.IsNullOrEmpty(tableAlias) ? FormatColumn(columnName) : tableAlias + ".\"" + columnName + "\"";
    }
}
