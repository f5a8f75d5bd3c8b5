/*
 * Walks a criteria tree and replaces the CurrentUserId function with a constant holding the Id of
 * the user passed to the constructor. Both Patch overloads return null for null input and
 * otherwise let this visitor rebuild the operator. Other custom functions keep their type but have
 * their operands visited. All remaining functions go to the base visitor.
 */
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.BusinessModelling.Security;

namespace VELTETOR.Enterprise.Xpo;

/// <summary>
///     Ersetzt Funktionen durch aktuelle Werte, beispielsweise aktueller Benutzer.
/// </summary>
public class XpoCriteriaPatcher : ClientCriteriaVisitorBase, ICriteriaOperatorPatcher, IFunctionOperatorPatcher
{
    private readonly IElrivioSecurityUser _currentUser;

    public XpoCriteriaPatcher(IElrivioSecurityUser currentUser)
    {
        _currentUser = currentUser;
    }

    public CriteriaOperator Patch(CriteriaOperator theOperator)
    {
        if (ReferenceEquals(theOperator, null))
            return null;
        return theOperator.Accept(this);
    }

    public CriteriaOperator Patch(FunctionOperator theOperator)
    {
        if (ReferenceEquals(theOperator, null))
            return null;
        return theOperator.Accept(this);
    }

    protected override CriteriaOperator Visit(FunctionOperator theOperator)
    {
        // Matches a function whose single operand is the name CurrentUserId, and a null user
        // yields a null constant.
        if (IsOperand(theOperator, "CurrentUserId", 1))
            return new ConstantValue(GetCurrentUser()?.Id);
        return ExecuteDefaultVisit(theOperator);
    }

    protected IElrivioSecurityUser GetCurrentUser()
    {
        return _currentUser;
    }

    protected T GetCurrentUser<T>() where T : class, IElrivioSecurityUser
    {
        return _currentUser as T;
    }

    protected bool IsOperand(FunctionOperator theOperator, string operandName, int operandCount)
    {
        // The first operand must be a constant whose text equals the name ignoring case, so both
        // CurrentUserId and currentuserid match.
        return theOperator.Operands.Count == operandCount
               && operandName.Equals((theOperator.Operands[0] as ConstantValue)?.Value?.ToString(),
                   StringComparison.InvariantCultureIgnoreCase);
    }

    #region private Methods

    private CriteriaOperator ExecuteDefaultVisit(FunctionOperator theOperator)
    {
        if (theOperator.OperatorType == FunctionOperatorType.Custom
            || theOperator.OperatorType == FunctionOperatorType.CustomNonDeterministic)
        {
            var processModified = false;
            var operands = ProcessCollection(theOperator.Operands, out processModified);
            // A new operator is built only when some operand changed, so unchanged criteria keep
            // the same instance.
            if (processModified)
                theOperator = new FunctionOperator(theOperator.OperatorType, operands);
            return theOperator;
        }

        return base.Visit(theOperator);
    }

    #endregion
}
