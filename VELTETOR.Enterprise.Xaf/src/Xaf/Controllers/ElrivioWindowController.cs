/*
 * Base main-window controller that, like the view controller base, creates its actions through an
 * XafActionFactory in the constructor. On activation it registers each action's events and applies
 * its security mode. It keeps no per-view state, and it rejects criteria, which only view
 * controllers support.
 */
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Actions.Helpers;
using VELTETOR.Enterprise.Xaf.Controllers.Base;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;

namespace VELTETOR.Enterprise.Xaf.Controllers;

/// <summary>
/// Main-window counterpart of ElrivioViewController: same rights handling, but no per-view saved-state
/// or person rules.
/// </summary>
public abstract class ElrivioWindowController : WindowController, IElrivioController, IActionAdapterProvider
{
    private ILogger _logger;
    private IElrivioXafApplication _elrivioApplication;
    private readonly XafActionFactory _actionFactory;

    /// <summary>
    /// The logger and the application are resolved on first read and cached.
    /// </summary>
    protected ILogger Logger => _logger ??= ElrivioLogger.Get(this);

    public virtual bool OnlyForSysAdmin => false;
    public virtual bool IsExcludedFromApplication => false;
    public virtual bool ShowActionsInPermissionLookup => true;

    public IUnitOfWorkFactory UnitOfWorkFactory => ElrivioApplication.UnitOfWorkFactory;

    public IElrivioXafApplication ElrivioApplication => _elrivioApplication ??= Application.ToElrivioXafApplication();

    protected ElrivioWindowController()
    {
        // The window type is set before the actions are created, and CreateActionsCore runs before
        // the derived constructor body, as in the view controller base.
        TargetWindowType = WindowType.Main;
        _actionFactory = CreateXafActionFactory();
        CreateActionsCore(_actionFactory);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    protected virtual XafActionFactory CreateXafActionFactory() => new XafActionFactory(this);

    protected override void OnActivated()
    {
        base.OnActivated();

        // A null result means no actions were created through the factory, so there is nothing to
        // set up.
        var actionsToHandle = _actionFactory.GetActionsToHandle();
        if (actionsToHandle == null)
        {
            return;
        }

        foreach (var elrivioXafAction in actionsToHandle)
        {
            // Events must be registered on the first view with the action
            elrivioXafAction.ValidateAndRegisterEvents();

            // Same security-mode mapping as the view base; an unknown mode throws.
            switch (elrivioXafAction.GeneralOptions.SecurityMode)
            {
                case SecurityMode.SecuritySystem:
                    PermissionHelper.SetActiveByActionPermissions(elrivioXafAction.Action);
                    break;
                case SecurityMode.SysAdmin:
                    PermissionHelper.ActivateForSystemAccountUserOnly(elrivioXafAction.Action);
                    break;
                case SecurityMode.Public:
                    // OK, nothing to do
                    break;
                default:
                    throw ElrivioNotSupportedException.Create(elrivioXafAction.GeneralOptions.SecurityMode);
            }

            // Any action with criteria makes activation throw, naming that action's Id, so the
            // setup error shows at the first activation.
            if (elrivioXafAction.GeneralOptions.Criteria.IsValueCreated && elrivioXafAction.GeneralOptions.Criteria.Value.Count > 0)
            {
                throw new InvalidOperationException($"Method UseCriteria() can be used only with actions in the {nameof(ViewController)}! Action: {elrivioXafAction.Action.Id}");
            }
        }
    }

    /// <summary>
    /// Use only as utility in the derived controllers! (#2673) CALL parent BEFORE INITIALIZATION
    /// </summary>
    /// <param name="factory"></param>
    protected virtual void CreateActionsCore(XafActionFactory factory)
    {
    }

    /// <summary>
    /// Builds the id, caption and image name from one value. Example: "Export" gives id
    /// "ExportAction" and image "Action_Export". A value ending in "Action" is kept as the id, and
    /// its name is that value passed through StringUtils.TrimEnd with "Action".
    /// </summary>
    private static void ParseActionId(string value, out string actionId, out string actionCaption, out string imageName)
    {
        string actionName;

        if (value.EndsWith("Action"))
        {
            actionId = value;
            actionName = StringUtils.TrimEnd(value, "Action");
        }
        else
        {
            actionName = value;
            actionId = $"{value}Action";
        }

        actionCaption = StringUtils.SplitByUpperCaseLetters(actionName);
        imageName = $"Action_{actionName}";
    }

    ActionAdapter IActionAdapterProvider.CreateActionAdapter() => new WindowActionAdapter(this);
}
