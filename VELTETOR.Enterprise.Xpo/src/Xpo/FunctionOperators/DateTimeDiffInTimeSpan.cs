using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;
using VELTETOR.Enterprise.Xpo.Localization;

namespace VELTETOR.Enterprise.Xpo.FunctionOperators
{
   /// <summary>Represents function operators, which return difference between two DateTimes in Timespan.<br />
   /// It can work on database, and enables you to invoke it from LINQ, XpoLINQDataSource, etc.</summary>
   public class DateTimeDiffInTimeSpan : ICustomFunctionOperator, ICustomFunctionOperatorFormattable
   {
      #region Constants
      private const string FUNCTION_OPERATOR_NAME = "DateTimeDiffInTimeSpan";
      #endregion Constants

      static DateTimeDiffInTimeSpan()
      {
         if (CriteriaOperator.GetCustomFunction(FUNCTION_OPERATOR_NAME) == null)
            CriteriaOperator.RegisterCustomFunction(new DateTimeDiffInTimeSpan());
      }

      #region ICustomFunctionOperator Members
      /// <summary>
      /// Gives B - A for the operands (A, B), matching Evaluate, as a number of seconds: time spans
      /// are stored as seconds, while a plain date subtraction gives a date on SQL Server and an
      /// interval on PostgreSQL.
      /// </summary>
      string ICustomFunctionOperatorFormattable.Format(Type providerType, params string[] operands)
      {
         if (operands.Length != 2)
         {
            throw new InvalidOperationException();
         }

         string minus = "";
         StringBuilder result = new StringBuilder();
         for (int i = operands.Length - 1; i >= 0; i--)
         {
            result.Append(minus);
            result.Append(operands[i]);
            minus = " - ";
         }

         if (typeof(MSSqlConnectionProvider).IsAssignableFrom(providerType))
         {
            return $"CAST(DATEDIFF_BIG(millisecond, {operands[0]}, {operands[1]}) AS float) / 1000";
         }
         if (typeof(PostgreSqlConnectionProvider).IsAssignableFrom(providerType))
         {
            return $"CAST(EXTRACT(EPOCH FROM ({result})) AS double precision)";
         }
         return result.ToString();
      }

      object ICustomFunctionOperator.Evaluate(params object[] operands)
      {
         if (operands.Length != 2)
            throw new InvalidOperationException();

         // Any null operand yields TimeSpan.Zero instead of throwing.
         var dates = new List<DateTime>();
         foreach (object operand in operands)
         {
            if (operand == null)
            {
               return TimeSpan.Zero;
            }
            dates.Add((DateTime)operand);
         }
         // The second operand minus the first, so the result is negative when the second date is
         // earlier.
         return (dates[1] - dates[0]);
      }

      string ICustomFunctionOperator.Name
      {
         get { return FUNCTION_OPERATOR_NAME; }
      }

      Type ICustomFunctionOperator.ResultType(params Type[] operands)
      {
         return typeof(TimeSpan);
      }
      #endregion

      public static void Register()
      {
      }
   }
}
