using DevExpress.Data.Filtering;

namespace VELTETOR.Enterprise.Xpo;

/// <summary>
/// Rewrites a criteria before it is used, for example replacing functions by current values such
/// as the current user.
/// </summary>
public interface ICriteriaOperatorPatcher
{
    /// <summary>
    /// Returns the patched criteria; a null criteria gives null.
    /// </summary>
    CriteriaOperator Patch(CriteriaOperator theOperator);
}
