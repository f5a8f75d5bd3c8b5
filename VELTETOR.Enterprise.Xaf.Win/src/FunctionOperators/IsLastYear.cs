/*
 * Adds an IsLastYear criteria function that is true when a date's year is one less than the
 * current local year; calling Register runs the static constructor, which registers the function
 * once.
 */
using DevExpress.Data.Filtering;

namespace VELTETOR.Enterprise.Xaf.Win.FunctionOperators;

public class IsLastYear : ICustomFunctionOperator
{
    static IsLastYear()
    {
        if(CriteriaOperator.GetCustomFunction("IsLastYear") == null)
        {
            CriteriaOperator.RegisterCustomFunction(new IsLastYear());
        }
    }

    public static void Register()
    {
    }

    public object Evaluate(params object[] operands)
    {
        // A null or non-DateTime operand makes this cast throw.
        var created = (DateTime)operands[0];

        return created.Year == DateTime.Now.Year - 1;
    }

    public string Name => "IsLastYear";

    public Type ResultType(params Type[] operands)
    {
        return typeof(bool);
    }
}
