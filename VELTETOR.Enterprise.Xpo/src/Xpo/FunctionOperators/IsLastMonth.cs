using System;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;
using VELTETOR.Enterprise.Xpo.Localization;

namespace VELTETOR.Enterprise.Xpo.FunctionOperators
{
   /// <summary>Represents function operators, which can return true if the given DateTime value is within the previously specified month.<br />
   /// It can work on database, and enables you to invoke it from LINQ, XpoLINQDataSource, etc.</summary>
   public class IsLastMonth : ICustomFunctionOperator, ICustomFunctionOperatorFormattable, ICustomFunctionOperatorBrowsable
   {
      #region Constants
      private const string FUNCTION_OPERATOR_NAME = "IsLastMonth";
      #endregion Constants

      static IsLastMonth()
      {
         if (CriteriaOperator.GetCustomFunction(FUNCTION_OPERATOR_NAME) == null)
            CriteriaOperator.RegisterCustomFunction(new IsLastMonth());
      }

      public static void Register()
      {
      }

      #region ICustomFunctionOperator Members
      /// <summary>
      /// Uses local time. The operand must be a non-null DateTime, or the cast throws.
      /// </summary>
      public object Evaluate(params object[] operands)
      {
         DateTime dtNowUtc = DateTime.Now;

         // Get previous month
         DateTime dt = (DateTime)operands[0];
         int month = dtNowUtc.Month - 1;
         int year = dtNowUtc.Year;
         // In case of January, the previous month is December
         if (month == 0)
         {
            month = 12;
            year--;
         }

         // Is month matching?
         return dt.Month == month && dt.Year == year;
      }

      public string Name
      {
         get { return FUNCTION_OPERATOR_NAME; }
      }

      public Type ResultType(params Type[] operands)
      {
         return typeof(bool);
      }
      #endregion

      #region ICustomFunctionOperatorFormattable Members
      public string Format(Type providerType, params string[] operands)
      {
         // The SQL form compares the month and year parts against the month one month before
         // getdate().
         if (typeof(MSSqlConnectionProvider).IsAssignableFrom(providerType))
         {
            return string.Format("(datepart(month,DATEADD(month,-1,getdate()))=datepart(month,{0}) and datepart(year,DATEADD(month,-1,getdate()))=datepart(year,{0}))", operands[0]);
         }
         throw new NotSupportedException(string.Format("This provider is not supported: {0}", providerType.Name));
      }
      #endregion

      #region ICustomFunctionOperatorBrowsable Members
      public FunctionCategory Category
      {
         get { return FunctionCategory.Logical; }
      }

      public string Description
      {
         get { return LocalizationResource.VELTETOR_ELRIVIO_DX_Xpo_FunctionOperators_IsLastMonth_Description_Desc; }
      }

      public bool IsValidOperandCount(int count)
      {
         return count == 1;
      }

      /// <summary>
      /// Accepts only a DateTime in position 0.
      /// </summary>
      public bool IsValidOperandType(int operandIndex, int operandCount, Type type)
      {
         return operandIndex == 0 && type == typeof(DateTime);
      }

      public int MaxOperandCount
      {
         get { return 1; }
      }

      public int MinOperandCount
      {
         get { return 1; }
      }
      #endregion
   }
}
