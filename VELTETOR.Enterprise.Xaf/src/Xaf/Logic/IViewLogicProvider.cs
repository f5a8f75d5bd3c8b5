using System;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.Xaf.Logic;

public interface IViewLogicProvider
{
    /// <summary>
    /// Yields factories rather than instances. Invoking one produces an ElrivioViewLogic.
    /// </summary>
    IEnumerable<Func<ElrivioViewLogic>> GetViewLogicDelegates();
}
