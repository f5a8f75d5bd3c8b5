/*
 * Converts a DateTime to local time as a custom criteria function that the static constructor
 * registers once. Evaluate turns UTC values into local ones and passes other kinds through
 * unchanged. Format builds the same shift in SQL for SQL Server and PostgreSQL, using the local
 * time zone of the machine running this code. Unlike Evaluate, Format rejects a null or blank
 * operand.
 */
using DevExpress.Data.Filtering;
using DevExpress.DataAccess.ExpressionEditor;
using DevExpress.Xpo.DB;
using System;

namespace VELTETOR.Enterprise.Xpo.FunctionOperators
{
    public class ToLocalDateTimeCriteriaOperator : ICustomFunctionOperator, ICustomFunctionOperatorFormattable, ICustomFunctionCategory
    {
        public const string OperatorName = "ToLocalDateTime";
        static readonly ToLocalDateTimeCriteriaOperator Instance;

        static ToLocalDateTimeCriteriaOperator()
        {
            Instance = new ToLocalDateTimeCriteriaOperator();
            if (CriteriaOperator.GetCustomFunction(OperatorName) == null)
            {
                CriteriaOperator.RegisterCustomFunction(Instance);
            }
        }

        public static void Register()
        { }

        public int MinOperandCount
        {
            get { return 1; }
        }

        public int MaxOperandCount
        {
            get { return 1; }
        }


        public string Description
        {
            get
            {
                return "ToLocalDateTime(DateTime timeSpan)" + "\r\n" +
                "Converts an arg0 value to a DateTime in Local DateTimeKind.";
            }
        }
        public DevExpress.Data.Filtering.FunctionCategory Category
        {
            get { return DevExpress.Data.Filtering.FunctionCategory.DateTime; }
        }

        public bool IsValidOperandCount(int count)
        {
            return count == 1;
        }

        /// <summary>
        /// Any type passes here; Evaluate returns null for non-DateTime values rather than failing.
        /// </summary>
        public bool IsValidOperandType(int operandIndex, int operandCount, Type type)
        {
            return true;
        }

        public string Name
        {
            get { return OperatorName; }
        }

        public Type ResultType(params Type[] operands)
        {
            return typeof(DateTime?);
        }

        public object Evaluate(params object[] operands)
        {
            // Null is allowed here, so only the operand count is checked; a null or non-DateTime
            // operand yields null.
            CheckOperands(true, operands);
            DateTime dt;

            object o = operands[0];
            if (o is DateTime)
            {
                dt = (DateTime)o;
            }
            else
            {
                return null;
            }
            // Only Utc values are shifted; Local and Unspecified values come back unchanged.
            if (dt.Kind == DateTimeKind.Utc)
            {
                dt = dt.ToLocalTime();
            }
            return dt;
        }

        public string Format(Type providerType, params string[] operands)
        {
            const bool canBeNull = false;
            CheckOperands(canBeNull, operands);
            if (typeof(MSSqlConnectionProvider).IsAssignableFrom(providerType))
            {
                // The zone comes from this process, not from the database. datepart(tz, ...) gives
                // that zone's offset in minutes for the value and DATEADD adds it, while the CASE
                // keeps a NULL column NULL.
                string timeZone = TimeZoneInfo.Local.Id;
                return $"CASE WHEN {operands[0]} IS NULL THEN NULL ELSE DATEADD(minute, datepart(tz, {operands[0]} AT TIME ZONE '{timeZone}'), {operands[0]}) END";
            }
            if (typeof(PostgreSqlConnectionProvider).IsAssignableFrom(providerType))
            {
                // PostgreSQL gets an abbreviation built from the daylight name, and the value is
                // shifted by a one-hour interval times the timezone_hour part of timezone() for
                // that abbreviation.
                string timeZone = GetTzAbbreviation(TimeZoneInfo.Local.DaylightName);
                return $"{operands[0]} + INTERVAL '1 hour' * date_part('timezone_hour', timezone('{timeZone}', {operands[0]}))";
            }
            throw new InvalidOperationException($"CriteriaOperator function '{Name}' supports only MSSQL a PGSQL! Current provider: {providerType}");
        }

        /// <summary>
        /// canBeNull is true from Evaluate and false from Format, where the operand is SQL text.
        /// </summary>
        private static void CheckOperands(bool canBeNull, params object[] operands)
        {
            if (operands.Length != 1)
            {
                throw new ArgumentException("CriteriaOperator function 'ToLocalDateTime' must have only 1 operand!");
            }
            if (!canBeNull)
            {
                if (String.IsNullOrWhiteSpace(operands[0]?.ToString()))
                {
                    throw new ArgumentException("Operand in CriteriaOperator function 'ToLocalDateTime' cannot be null or white space!");
                }
            }
        }

        public string FunctionCategory => "DateTime";

        /// <summary>
        /// Takes the first letter of each space-separated word and keeps whole any word that starts
        /// with '('; Central European Summer Time gives CEST.
        /// </summary>
        private static string GetTzAbbreviation(string timeZoneName)
        {
            var abbreviation = string.Empty;
            foreach (var word in timeZoneName.Split(' '))
            {
                if (word[0] != '(')
                {
                    abbreviation += word[0];
                }
                else
                {
                    abbreviation += word;
                }
            }
            return abbreviation;
        }
    }
}
