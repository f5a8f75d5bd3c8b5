using VELTETOR.Enterprise.Xaf.Actions.Build;
using VELTETOR.Enterprise.Xaf.Actions.Options;
using VELTETOR.Utils;
using DevEx = DevExpress.ExpressApp.Actions;

namespace VELTETOR.Enterprise.Xaf.Actions;

/// <summary>
/// A wrapper of a <see cref="DevEx.ActionBase"/> with support of VELTETOR options and automatic filling
/// </summary>
public interface IElrivioXafAction
    : IBuildXafAction
    , IGeneralActionOptionsOwner
{
    /// <summary>
    /// Inner <see cref="DevEx.ActionBase"/> of this instance
    /// </summary>
    DevEx.ActionBase Action { get; }

    /// <summary>
    /// Internal, so only code in this assembly can call it, not code that merely uses the action.
    /// </summary>
    internal void ValidateAndRegisterEvents();
}
