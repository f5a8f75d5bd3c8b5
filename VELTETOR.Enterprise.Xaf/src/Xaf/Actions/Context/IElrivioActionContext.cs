namespace VELTETOR.Enterprise.Xaf.Actions.Context;

/// <summary>
/// What every action handler context is: the contexts that ActionContext and its subclasses hand to the
/// handlers of Elrivio actions.
/// </summary>
public interface IElrivioActionContext
{
}
