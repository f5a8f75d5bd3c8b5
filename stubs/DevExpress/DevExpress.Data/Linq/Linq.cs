// Stands in for DevExpress.Data.Linq (custom criteria functions that convert themselves to LINQ expressions), written
// from this project's callers.
using System.Linq.Expressions;
using DevExpress.Data.Filtering;

namespace DevExpress.Data.Linq
{
    /// <summary>What converts criteria to LINQ expressions, handed to the functions it converts.</summary>
    public interface ICriteriaToExpressionConverter
    {
    }

    /// <summary>A custom function that gives the LINQ expression of its call.</summary>
    public interface ICustomFunctionOperatorConvertibleToExpression : ICustomFunctionOperator
    {
        Expression Convert(ICriteriaToExpressionConverter converter, params Expression[] operands);
    }
}
