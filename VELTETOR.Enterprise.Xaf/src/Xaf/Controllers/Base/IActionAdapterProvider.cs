/*
 * A provider that returns an ActionAdapter for the type that implements it.
 */
using VELTETOR.Enterprise.Xaf.Actions.Helpers;

namespace VELTETOR.Enterprise.Xaf.Controllers.Base;

public interface IActionAdapterProvider
{
    ActionAdapter CreateActionAdapter();
}
