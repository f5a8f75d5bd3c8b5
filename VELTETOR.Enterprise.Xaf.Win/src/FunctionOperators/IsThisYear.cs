/*
 * Adds an IsThisYear criteria function that is true when a date's year equals the current local
 * year; Register does nothing itself but triggers the static constructor's one-time registration.
 */
using DevExpress.Data.Filtering;

namespace VELTETOR.Enterprise.Xaf.Win.FunctionOperators;

public class IsThisYear : ICustomFunctionOperator
{
    static IsThisYear()
    {
        if (CriteriaOperator.GetCustomFunction("IsThisYear") == null)
        {
            CriteriaOperator.RegisterCustomFunction(new IsThisYear());
        }
    }

    public static void Register()
    {
    }

    public object Evaluate(params object[] operands)
    {
        // Only the year is compared, so month, day and time are ignored; a null operand makes the
        // cast throw.
        var created = (DateTime)operands[0];

        return created.Year == DateTime.Now.Year;
    }

    public string Name => "IsThisYear";

    public Type ResultType(params Type[] operands)
    {
        return typeof(bool);
    }
}
