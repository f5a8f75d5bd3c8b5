/*
 * Adds an IsLastMonth function to DevExpress criteria that is true when a date falls in the
 * calendar month before the current local month.
 */
using DevExpress.Data.Filtering;

namespace VELTETOR.Enterprise.Xaf.Win.FunctionOperators;

public class IsLastMonth : ICustomFunctionOperator
{
    static IsLastMonth()
    {
        if (CriteriaOperator.GetCustomFunction("IsLastMonth") == null)
        {
            CriteriaOperator.RegisterCustomFunction(new IsLastMonth());
        }
    }

    /// <summary>
    /// Has no body, but calling it runs the static constructor first, which registers the function
    /// if the name is still free.
    /// </summary>
    public static void Register()
    {
    }

    public object Evaluate(params object[] operands)
    {
        var today = DateTime.Now;
        var created = (DateTime)operands[0];
        var lastMonth = today.Month - 1;
        var lastMonthYear = today.Year;

        // In January the previous month computes as 0, so it wraps to 12 and the year drops by
        // one.
        if (lastMonth == 0)
        {
            lastMonth = 12;
            lastMonthYear--;
        }

        return (created.Month == lastMonth) && (created.Year == lastMonthYear);
    }

    public string Name => "IsLastMonth";

    public Type ResultType(params Type[] operands)
    {
        return typeof(bool);
    }
}
