/*
 * Immutable record pairing a view logic instance with its concrete runtime type and a
 * caller-supplied delegate that returns a view logic.
 */
using System;

namespace VELTETOR.Enterprise.Xaf.Logic.Base;

internal sealed record ViewLogicCache
{
    public ViewLogicCache(ElrivioViewLogic logic, Func<ElrivioViewLogic> logicFunc)
    {
        // Records the instance's concrete type rather than the declared one; a null logic throws
        // here.
        ViewLogicType = logic.GetType();
        ViewLogic = logic;
        Delegate = logicFunc;
    }

    public Type ViewLogicType { get; }
    public ElrivioViewLogic ViewLogic { get; }
    public Func<ElrivioViewLogic> Delegate { get; }
}
