using DevExpress.Data.Filtering;

namespace VELTETOR.Enterprise.Xpo;

/// <summary>
/// Rewrites a single function call of a criteria.
/// </summary>
public interface IFunctionOperatorPatcher
{
    /// <summary>
    /// Returns the patched function; a null function gives null.
    /// </summary>
    CriteriaOperator Patch(FunctionOperator theOperator);
}
