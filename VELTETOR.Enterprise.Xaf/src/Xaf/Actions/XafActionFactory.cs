/*
 * Controllers create their actions through this: each Create method returns a builder tied to this
 * factory, an action id and a security mode, which defaults to SecuritySystem. The adapter is
 * built from the provider on first use and then cached. Built actions come back through
 * RegisterAction, which records every action and, in a second list, the ones whose general options
 * require a saved object space. The internal getters return these lists, or null when nothing was
 * registered.
 */
using System.ComponentModel;
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.Xaf.Actions.Build;
using VELTETOR.Enterprise.Xaf.Actions.Helpers;
using VELTETOR.Enterprise.Xaf.Controllers.Base;

namespace VELTETOR.Enterprise.Xaf.Actions;

public class XafActionFactory
{
  private ActionAdapter? _adapter;

  private List<IElrivioXafAction>? _registeredActions;
  private List<IElrivioXafAction>? _registeredActionsWithSavedObjectSpace;

  /// <summary>
  /// Created on first access and reused after that, so every builder of this factory shares one
  /// adapter.
  /// </summary>
  public ActionAdapter Adapter => _adapter ??= Provider.CreateActionAdapter();

  private IActionAdapterProvider Provider { get; }

  public XafActionFactory(IActionAdapterProvider provider)
  {
    Provider = provider;
  }

  /* Create methods */
  public ElrivioSimpleActionBuilder CreateSimpleAction(string actionId, SecurityMode securityMode = SecurityMode.SecuritySystem)
  {
    return new ElrivioSimpleActionBuilder(this, actionId, securityMode);
  }

  public ElrivioPopupWindowActionBuilder CreatePopupWindowAction(string actionId, SecurityMode securityMode = SecurityMode.SecuritySystem)
  {
    return new ElrivioPopupWindowActionBuilder(this, actionId, securityMode);
  }

  /// <summary>
  /// Workflow builders start with category "_" and with the wait form turned off.
  /// </summary>
  public ElrivioWorkflowActionBuilder CreateWorkflowAction(string actionId, SecurityMode securityMode = SecurityMode.SecuritySystem)
  {
    return new ElrivioWorkflowActionBuilder(this, actionId, securityMode)
      .SetCategory("_")
      .WithoutWaitForm();
  }

  public ElrivioSimpleActionWithObjectSpaceBuilder CreateSimpleActionWithObjectSpace(string actionId, SecurityMode securityMode = SecurityMode.SecuritySystem)
  {
    return new ElrivioSimpleActionWithObjectSpaceBuilder(this, actionId, securityMode);
  }

  public ElrivioSingleChoiceActionBuilder CreateSingleChoiceAction(string actionId, SecurityMode securityMode = SecurityMode.SecuritySystem)
  {
    return new ElrivioSingleChoiceActionBuilder(this, actionId, securityMode);
  }


  public ElrivioSingleChoiceActionWithObjectSpaceBuilder CreateSingleChoiceActionWithObjectSpace(string actionId, SecurityMode securityMode = SecurityMode.SecuritySystem)
  {
    return new ElrivioSingleChoiceActionWithObjectSpaceBuilder(this, actionId, securityMode);
  }

  public ElrivioHyperLinkActionBuilder CreateHyperLinkAction(string actionId, SecurityMode securityMode = SecurityMode.SecuritySystem)
  {
    return new ElrivioHyperLinkActionBuilder(this, actionId, securityMode);
  }

  /* Internal methods */
  [EditorBrowsable(EditorBrowsableState.Never)]
  protected internal virtual void RegisterAction(IElrivioXafAction action)
  {
    _registeredActions ??= new List<IElrivioXafAction>(5);
    _registeredActions.Add(action);

    // An action that needs a saved object space goes into both lists.
    if (action.GeneralOptions.ObjectSpaceMustBeSaved)
    {
      _registeredActionsWithSavedObjectSpace ??= new List<IElrivioXafAction>(5);
      _registeredActionsWithSavedObjectSpace.Add(action);
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal IEnumerable<IElrivioXafAction>? GetActionsToHandle()
  {
    // Returns null, not an empty sequence, when no action has been registered, so callers have to
    // check for null.
    return _registeredActions;
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal IEnumerable<IElrivioXafAction>? GetActionsThatNeedSavedObjectSpace()
  {
    return _registeredActionsWithSavedObjectSpace;
  }
}
