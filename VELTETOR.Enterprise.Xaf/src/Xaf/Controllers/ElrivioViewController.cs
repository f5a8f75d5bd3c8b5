/*
 * Base view controller that builds its actions once through an XafActionFactory in the
 * constructor, then keeps one ViewHolder for the current view and keeps action state in step with
 * it. OnViewChanging moves the Disposing handler to the incoming view, and OnViewChanged replaces
 * the holder and sets Active from IsRelevant. OnActivated hooks object-space, selection and frame
 * events, and their handlers call UpdateActionAvailability, which derived controllers override.
 * UpdateActionsBySettings applies each factory action's options: saved-record and person rules go
 * to Enabled, the security mode to activity, and any criteria are registered. OnDeactivated
 * removes the handlers that OnActivated added.
 */
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.ReportsV2;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Templates;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Actions.Helpers;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Code.Tags;
using VELTETOR.Enterprise.Xaf.Controllers.Base;
using VELTETOR.Enterprise.Xaf.Localization;
using VELTETOR.Enterprise.Xaf.Logic;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;

namespace VELTETOR.Enterprise.Xaf.Controllers;

public abstract class ElrivioViewController : ViewController, IElrivioController, IActionAdapterProvider
{
    /// <summary>
    /// Resolved from Application on first read and cached, so Application must be set before the
    /// first access.
    /// </summary>
    private IElrivioXafApplication? _elrivioApplication;
    private ILogger? _logger;
    /// <summary>
    /// Created once in the constructor and kept so the modified-state handler and
    /// UpdateActionsBySettings can reach the actions that CreateActionsCore built.
    /// </summary>
    private readonly XafActionFactory _actionFactory;

    public virtual bool OnlyForSysAdmin => false;
    public virtual bool IsExcludedFromApplication => false;
    public virtual bool ShowActionsInPermissionLookup => true;

    /// <summary>
    /// Null before a view is assigned and again after the holder is disposed with its view.
    /// </summary>
    protected ViewHolder? ViewHolder => ViewHolderInternal;

    public ElrivioTypeInfo? TypeInfo => ViewHolderInternal?.TypeInfo;

    public IElrivioObjectSpace? ObjectSpace => ViewHolderInternal?.ObjectSpace;

    /// <summary>
    /// Replaced on every view change and cleared on view disposal, so TypeInfo, ObjectSpace and the
    /// view-type checks always describe the current view or return null.
    /// </summary>
    private ViewHolder? ViewHolderInternal { get; set; }

    public IUnitOfWorkFactory UnitOfWorkFactory => ElrivioApplication.UnitOfWorkFactory;

    public IElrivioXafApplication ElrivioApplication => _elrivioApplication ??= Application.ToElrivioXafApplication();

    protected ILogger Logger => _logger ??= ElrivioLogger.Get(this);

    // true if current controller is result of the clone/inheritance process (#1490)
    protected bool IsClone { get; private set; }

    /// <summary>
    /// CreateActionsCore is virtual and called here, so an override runs before the derived
    /// constructor body; it can rely on field initializers but not on values set in that body.
    /// </summary>
    protected ElrivioViewController()
    {
        _actionFactory = CreateXafActionFactory();
        CreateActionsCore(_actionFactory);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    protected virtual XafActionFactory CreateXafActionFactory() => new XafActionFactory(this);

    protected virtual void CreateActionsCore(XafActionFactory factory)
    {
    }

    protected override void OnViewChanged()
    {
        base.OnViewChanged();

        // The old holder is released before a new one is made, so a holder never outlives its
        // view; with a null View the holder stays null.
        DisposeViewHolder();

        if (View != null)
        {
            ViewHolderInternal = CreateViewHolder(View);
            // A false entry under this key deactivates the controller; by default IsRelevant needs
            // a holder tag that has a view.
            Active["Disabled by IsRelevant() method"] = IsRelevant(Application, ViewHolderInternal.Tag);
        }
    }

    protected override void OnViewChanging(View view)
    {
        // in some case (OpenObjectWindow with MakeChanges = False)
        // we have the same view instance, view is not disposer
        // and controller changes his view (#1490)
        // to avoid an exception "Object cannot be moved from Created state to OpenedForEditing." 
        // in the ObjectLogicBase.Commit() ( ElrivioTypeInfo.ElrivioUnitOfWork is NULL ) in OnViewDisposing() we detach events 
        if (View != null)
        {
            // Handlers are taken off the outgoing view and its object space before the base class
            // switches views, so a reused view instance does not fire them twice.
            View.Disposing -= View_Disposing;

            if (View.ObjectSpace != null)
            {
                View.ObjectSpace.Committed -= ObjectSpace_Committed;
            }
        }

        if (view != null)
        {
            // The incoming view gets the Disposing handler, so its holder is released when that
            // view is disposed.
            view.Disposing += View_Disposing;
        }

        base.OnViewChanging(view!);
    }

    protected override void OnActivated()
    {
        base.OnActivated();

        // [Elrivio|Xaf] Events wired in the OnViewChanged() are not added for cloned views (usually the process OpenObjectWindow with different ViewType)
        if (this.IsDetailView(out var detailView))
        {
            detailView!.CurrentObjectChanged += DetailView_CurrentObjectChanged;
        }
        else if (this.IsListView(out var listView))
        {
            listView!.SelectionChanged += ListView_SelectionChanged;
        }

        // These handlers come from the holder's object space and are removed again in
        // OnDeactivated.
        ObjectSpace.Committed += ObjectSpace_Committed;
        ObjectSpace.ModifiedChanged += ObjectSpaceOnModifiedChanged;

        Frame.ViewChanged += Frame_ViewChanged;
        // Action settings are re-applied on every activation, after the event hooks are in place.
        UpdateActionsBySettings();
    }

    protected override void OnViewControlsCreated()
    {
        base.OnViewControlsCreated();

        // The first availability update waits until the view controls exist, as the note on
        // UpdateActionAvailability requires.
        UpdateActionAvailability(ChangeActionAvailabilityInvoker.ControllerControlsCreated);
    }

    protected override void OnDeactivated()
    {
        if (this.IsDetailView(out var detailView))
        {
            detailView!.CurrentObjectChanged -= DetailView_CurrentObjectChanged;
        }
        else if (this.IsListView(out var listView))
        {
            listView!.SelectionChanged -= ListView_SelectionChanged;
        }

        // Null checks are needed because View_Disposing may have cleared the holder before
        // deactivation.
        if (ObjectSpace != null)
        {
            ObjectSpace.Committed -= ObjectSpace_Committed;
            ObjectSpace.ModifiedChanged -= ObjectSpaceOnModifiedChanged;
        }

        if (Frame != null)
        {
            Frame.ViewChanged -= Frame_ViewChanged;
        }

        base.OnDeactivated();
    }

    protected sealed override void UpdateActionActivity(ActionBase action)
    {
        // ELRIVIO Note: by design do not call UpdateActionActivity(action, args)! It causes disabling of all the actions which status must be set (Action.Enabled has a value that is not applicable)
        // args are created from such disabled action

        base.UpdateActionActivity(action);
    }

    // DO NOT ALLOW UPDATE STATUS OF THE ACTIONS BEFORE OnActivating() -> AFTER IT YOU HAVE THE ACCESS TO THE VIEW ControlsCreated
    protected virtual void UpdateActionAvailability(ChangeActionAvailabilityInvoker changeInvoker)
    {
    }

    /// <summary>
    /// Each handler below forwards to UpdateActionAvailability with its own invoker value, and only
    /// while a view is attached.
    /// </summary>
    private void ObjectSpace_Committed(object? sender, EventArgs e)
    {
        if (View != null)
        {
            UpdateActionAvailability(ChangeActionAvailabilityInvoker.ObjectSpaceCommited);
        }
    }

    private void ObjectSpaceOnModifiedChanged(object? sender, EventArgs e)
    {
        // Only actions that need a saved object space are touched; a null result means the factory
        // has none.
        var actionsNeedProperty = _actionFactory.GetActionsThatNeedSavedObjectSpace();
        if (actionsNeedProperty == null)
        {
            return;
        }

        // A missing object space counts as unmodified. Example: after an edit, modified is true,
        // so Enabled under the localized must-be-saved text becomes false until a commit clears
        // it.
        var modified = ObjectSpace?.IsModified == true;
        var recordMustBeSaved = LocalizationResource.VELTETOR_ELRIVIO_ActionExtension_SetEnabledByObjectSpaceIsModifiedStatus_RecordMustBeSaved;
        foreach (var elrivioXafAction in actionsNeedProperty)
        {
            if (elrivioXafAction.GeneralOptions.ObjectSpaceMustBeSaved)
            {
                // The localized message is the Enabled key, so this rule can be set or cleared
                // without touching other reasons that disable the action.
                elrivioXafAction.Action.Enabled[recordMustBeSaved] = !modified;
            }
        }
    }

    private void UpdateActionsBySettings()
    {
        var actionsToHandle = _actionFactory.GetActionsToHandle();
        if (actionsToHandle == null)
        {
            return;
        }

#pragma warning disable DX01006
        // Same saved-record rule as the ModifiedChanged handler, applied here at activation.
        var modified = ObjectSpace?.IsModified == true;
        var recordMustBeSaved =
            LocalizationResource.VELTETOR_ELRIVIO_ActionExtension_SetEnabledByObjectSpaceIsModifiedStatus_RecordMustBeSaved;
        var currentUserHasNoPerson = LocalizationResource.VELTETOR_ELRIVIO_ActionExtension_RegisterUserMustHavePersonCriteria_CurrentUserHasNoPerson;
#pragma warning restore DX01006

        var userHasPerson = false;
        foreach (var elrivioXafAction in actionsToHandle)
        {
            // Events must be registered on the first view with the action
            elrivioXafAction.ValidateAndRegisterEvents();

            if (elrivioXafAction.GeneralOptions.ObjectSpaceMustBeSaved)
            {
                elrivioXafAction.Action.Enabled[recordMustBeSaved] = !modified;
            }

            if (elrivioXafAction.GeneralOptions.UserMustHavePerson)
            {
                // Reset for each action, so one action's result never carries over to the next.
                userHasPerson = false;

                // The check applies only when the configured user type implements
                // IElrivioUserWithPerson. For any other user type userHasPerson stays false, and
                // the action is disabled under the no-person key.
                if (typeof(IElrivioUserWithPerson).IsAssignableFrom(ObjectSpace.ElrivioUnitOfWork.UnitOfWorkFactory.UserType))
                {
                    // The current user is read from the database again for each action that needs
                    // a person.
                    var user = ElrivioSecuritySystemImpl.GetCurrentUserFromDatabase(ObjectSpace, false);

                    var userWithPerson = user as IElrivioUserWithPerson;

                    if (userWithPerson != null)
                    {
                        userHasPerson = userWithPerson.Person != null;
                    }
                }

                elrivioXafAction.Action.Enabled[currentUserHasNoPerson] = userHasPerson;
            }

            // SecuritySystem activity follows action permissions, SysAdmin activates only for the
            // system account, and Public leaves activity unchanged. Any other value throws, so a
            // new SecurityMode member must be handled here.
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

            // IsValueCreated is checked first so that actions which never set criteria do not
            // create an empty criteria collection.
            if (elrivioXafAction.GeneralOptions.Criteria.IsValueCreated && elrivioXafAction.GeneralOptions.Criteria.Value.Count > 0)
            {
                foreach (KeyValuePair<string, string> pair in elrivioXafAction.GeneralOptions.Criteria.Value)
                {
                    // Each key and criteria-string pair is registered on the action, again on
                    // every activation.
                    elrivioXafAction.Action.RegisterCriteria(pair.Key, pair.Value);
                }
            }
        }
    }

    private void DetailView_CurrentObjectChanged(object? sender, EventArgs e)
    {
        if (View != null)
        {
            UpdateActionAvailability(ChangeActionAvailabilityInvoker.DetailViewCurrentObjectChanged);
        }
    }

    private void ListView_SelectionChanged(object? sender, EventArgs e)
    {
        if (View != null)
        {
            UpdateActionAvailability(ChangeActionAvailabilityInvoker.ListViewSelectionChanged);
        }
    }

    private void Frame_ViewChanged(object? sender, ViewChangedEventArgs e)
    {
        if (View != null)
        {
            UpdateActionAvailability(ChangeActionAvailabilityInvoker.FrameViewChanged);
        }
    }

    private void View_Disposing(object? sender, CancelEventArgs e)
    {
        // The cast holds because this handler is attached only to views in OnViewChanging.
        var view = (View)sender!;
        // If disposal is cancelled, both the handler and the holder stay in place for the
        // still-living view.
        if (!e.Cancel)
        {
            view.Disposing -= View_Disposing;
            DisposeViewHolder();
        }
    }

    /// <summary>
    /// Safe to call twice: the second call finds the holder null and does nothing.
    /// </summary>
    protected virtual void DisposeViewHolder()
    {
        if (ViewHolderInternal != null)
        {
            ViewHolderInternal.Dispose();
            ViewHolderInternal = null;
        }
    }

    /// <summary>
    /// Called from Dispose(true) only, so subclasses can add managed cleanup here and should keep
    /// the base call.
    /// </summary>
    protected virtual void DisposeInternal()
    {
        DisposeViewHolder();
    }

    protected virtual ViewHolder CreateViewHolder(View view) => new ViewHolder(view);

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            DisposeInternal();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Derived controllers can narrow relevance; the result feeds the Active entry set in
    /// OnViewChanged.
    /// </summary>
    protected virtual bool IsRelevant(XafApplication application, IViewTag? viewTag) => viewTag != null && viewTag.View != null;
    #region IElrivioViewHolder

    /// <summary>
    /// All view-type checks return false, and their out values are null, when there is no holder.
    /// </summary>
    public bool IsListView() => ViewHolder?.IsListView() == true;

    public bool IsListView(out ListView? listView)
    {
        if (ViewHolder != null)
        {
            return ViewHolder.IsListView(out listView);
        }

        listView = null;
        return false;
    }

    /// <summary>
    /// Throws with the view id and type instead of returning null, so callers can use the result
    /// directly.
    /// </summary>
    public ListView GetListView()
    {
        if (this.IsListView(out var listView))
        {
            return listView!;
        }

        throw new InvalidOperationException($"Current view is not a ListView! View.Id: {View?.Id}, View.Type: {View?.GetType().Name}");
    }

    public DetailView GetDetailView()
    {
        if (this.IsDetailView(out var listView))
        {
            return listView!;
        }

        throw new InvalidOperationException($"Current view is not a DetailView! View.Id: {View?.Id}, View.Type: {View?.GetType().Name}");
    }

    public bool IsDetailView() => ViewHolder?.IsDetailView() == true;

    public bool IsDetailView(out DetailView? detailView)
    {
        if (ViewHolder != null)
        {
            return ViewHolder.IsDetailView(out detailView);
        }

        detailView = null;
        return false;
    }

    /// <summary>
    /// The overloads without an object space use the holder's ObjectSpace. All of them dereference
    /// ViewHolder directly, so a holder must exist.
    /// </summary>
    public IEnumerable<object> GetSelectedObjects() => this.GetSelectedObjects<object>(ObjectSpace);

    public IEnumerable<T> GetSelectedObjects<T>() => this.GetSelectedObjects<T>(ObjectSpace);

    public IEnumerable<object> GetSelectedObjects(IObjectSpace objectSpace) => ViewHolder!.GetSelectedObjects<object>(objectSpace);

    public IEnumerable<T> GetSelectedObjects<T>(IObjectSpace objectSpace) => ViewHolder!.GetSelectedObjects<T>(objectSpace);

    public object GetCurrentObject() => this.GetCurrentObject(ObjectSpace);

    public object GetCurrentObject(IObjectSpace objectSpace) => ViewHolder!.GetCurrentObject(objectSpace);

    public T GetCurrentObject<T>() where T : class => this.GetCurrentObject<T>(ObjectSpace);

    /// <summary>
    /// This is a hard cast, so a current object that is not a T throws InvalidCastException.
    /// </summary>
    public T GetCurrentObject<T>(IObjectSpace objectSpace) where T : class => (T)this.GetCurrentObject(objectSpace);

    /// <summary>
    /// The GeneralViewController lookup is cached on the holder, so it runs once per view. When the
    /// frame has no such controller, the call throws.
    /// </summary>
    public T GetViewLogic<T>() where T : ElrivioViewLogic
    {
        if (ViewHolderInternal!.GeneralController == null)
        {
            ViewHolderInternal.GeneralController = Frame.GetController<GeneralViewController>();

            if (ViewHolderInternal.GeneralController == null)
            {
                throw new InvalidOperationException($"{nameof(GeneralViewController)} must be active in every view!");
            }
        }

        return ViewHolderInternal.GeneralController.FindViewLogic<T>();
    }

    #endregion

    /// <summary>
    /// The copy is marked so derived controllers can tell a clone apart through IsClone.
    /// </summary>
    public override Controller Clone(IModelApplication modelApplication, IServiceProvider serviceProvider)
    {
        var clonedController = (ElrivioViewController)base.Clone(modelApplication, serviceProvider);
        clonedController.IsClone = true;
        return clonedController;
    }

    #region GridListEditorType

    /// <summary>
    /// Compares the holder tag's editor type; false when there is no holder or no tag.
    /// </summary>
    public bool IsGridListEditor() => ViewHolderInternal?.Tag?.ListEditorType == KnownListEditorType.Grid;

    public bool IsTreeListEditor() => ViewHolderInternal?.Tag?.ListEditorType == KnownListEditorType.Tree;

    public bool IsSchedulerListEditor() => ViewHolderInternal?.Tag?.ListEditorType == KnownListEditorType.Scheduler;

    public bool IsPivotGridListEditor() => ViewHolderInternal?.Tag?.ListEditorType == KnownListEditorType.Pivot;

    #endregion

    ActionAdapter IActionAdapterProvider.CreateActionAdapter() => new ViewActionAdapter(this);
}
