/*
 * Formats a duration as signed hh:mm text, counting whole days as hours, as a custom criteria
 * function that the static constructor registers once. Evaluate converts its single operand
 * through ConvertToTimeSpan, which accepts a TimeSpan, a number of hours, or TimeSpan text.
 */
using DevExpress.Data.Filtering;
using DevExpress.DataAccess.ExpressionEditor;
using VELTETOR.Utils;
using System;

namespace VELTETOR.Enterprise.Xpo.FunctionOperators
{
    public class ToHoursAndMinutesOperator : ICustomFunctionOperatorBrowsable, ICustomFunctionOperator, ICustomFunctionCategory
    {
        public const string OperatorName = "ToHoursAndMinutes";

        /// <summary>
        /// Holds the instance that the static constructor creates and registers.
        /// </summary>
        static readonly ToHoursAndMinutesOperator instance;

        static ToHoursAndMinutesOperator()
        {
            instance = new ToHoursAndMinutesOperator();
            if (CriteriaOperator.GetCustomFunction(OperatorName) == null)
            {
                CriteriaOperator.RegisterCustomFunction(instance);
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
                return
                    "ToHoursAndMinutes(TimeSpan timeSpan)" + "\r\n" +
                    "ToHoursAndMinutes(string timeSpanString)" + "\r\n" +
                    "ToHoursAndMinutes(int hours)" + "\r\n" +
                    "ToHoursAndMinutes(double hours)" + "\r\n" +
                    "ToHoursAndMinutes(decimal hours)" + "\r\n" +
                    "Converts an arg0 value to a string in format hh:mm with hours for days.";
            }
        }

        public DevExpress.Data.Filtering.FunctionCategory Category
        {
            get { return DevExpress.Data.Filtering.FunctionCategory.Text; }
        }

        public bool IsValidOperandCount(int count)
        {
            return count == 1;
        }

        public bool IsValidOperandType(int operandIndex, int operandCount, Type type)
        {
            // Any operand type passes here; values that cannot be converted only fail in
            // ConvertToTimeSpan during evaluation.
            return true;
        }

        public string Name
        {
            get { return OperatorName; }
        }

        public Type ResultType(params Type[] operands)
        {
            return typeof(string);
        }

        public object Evaluate(params object[] operands)
        {
            TimeSpan ts = ConvertToTimeSpan(operands[0]);

            // The sign is taken once and both parts use absolute values, so -1.5 hours gives
            // "-01:30" rather than "-01:-30".
            string minus = ts < TimeSpan.Zero ? "-" : "";
            // TotalHours includes the days and the cast truncates toward zero, so 26.25 hours
            // gives "26:15"; hours above 99 print with more digits.
            int hours = Math.Abs((int)ts.TotalHours);
            int minutes = Math.Abs(ts.Minutes);

            return $"{minus}{hours:00}:{minutes:00}";
        }

        public string FunctionCategory
        {
            get { return "String"; }
        }

        /// <summary>
        /// A null operand gives zero, which formats as "00:00".
        /// </summary>
        public static TimeSpan ConvertToTimeSpan(object o)
        {
            TimeSpan result = TimeSpan.Zero;

            if (o != null)
            {
                if (o is TimeSpan)
                {
                    result = (TimeSpan)o;
                }
                else
                {
                    string str = o.ToString();

                    // Numeric text counts as hours and is parsed with the current culture, so
                    // "1.5" gives one hour thirty minutes. Any other text goes to TimeSpan.Parse,
                    // which throws on a bad format.
                    if (str.IsValidNumber())
                    {
                        TimeSpan tsInHours = TimeSpan.FromHours(double.Parse(str));
                        result = TimeSpan.Zero + tsInHours;
                    }
                    else
                    {
                        result = TimeSpan.Parse(str);
                    }
                }
            }

            return result;
        }
    }
}
