/*
 * Keeps a nested list of TypePermissionMatrixItem rows in step with the
 * PermissionPolicyTypePermissionsObject entries of the PermissionPolicyRole that owns the list.
 * The role is the list's master object, and a row is matched to its entry by the shared Guid.
 * Edits made directly in the grid reach the role through Obj_Changed, which is subscribed only to
 * the currently selected rows. The Allow, Deny and Clear actions go through SetPermissions
 * instead, which works on the whole selection in one batch. Opening a row shows the role's entry
 * in a modal detail view and copies its states back afterwards. A shared flag stops the copies
 * made in either direction from triggering each other again.
 */
namespace VELTETOR.Enterprise.Xaf.Controllers;


public partial class TypePermissionMatrixItemViewController : ElrivioViewController
{
    /// <summary>
    /// Cached result of the frame lookup done by the property below.
    /// </summary>
    private ListViewProcessCurrentObjectController? _listViewProcessCurrentObjectController;

    public ListViewProcessCurrentObjectController? ListViewProcessCurrentObjectController
    {
        get
        {
            // The searched flag makes the lookup happen once even when the frame has no such
            // controller, so a null result is cached as well.
            if (_listViewProcessCurrentObjectController is null && !_listViewProcessCurrentObjectControllerSearched)
            {
                _listViewProcessCurrentObjectController = Frame.GetController<ListViewProcessCurrentObjectController>();
                _listViewProcessCurrentObjectControllerSearched = true;
            }
            return _listViewProcessCurrentObjectController;
        }
    }

    /// <summary>
    /// Set after the first lookup, whether or not it found a controller.
    /// </summary>
    private bool _listViewProcessCurrentObjectControllerSearched;

    /// <summary>
    /// Rows that currently have Obj_Changed attached. Kept so the handler can be detached from
    /// exactly these rows when the selection changes or the controller deactivates.
    /// </summary>
    private readonly System.Collections.Generic.List<TypePermissionMatrixItem> _lastSelection;

    public TypePermissionMatrixItemViewController()
    {
        // Creates the Allow, Deny and Clear actions and their choice items, and binds them to the
        // Execute handlers below. It also limits the controller to nested ListViews of
        // TypePermissionMatrixItem.
        InitializeComponent();
        _lastSelection = [];
    }

    /// <summary>
    /// Set while the controller writes matrix item states itself, so that Obj_Changed ignores those
    /// changes and does not write them back to the role or recurse.
    /// </summary>
    private bool _objectChangedSemaphore;

    /// <summary>
    /// Role whose TypePermissions back the rows. It is re-read from the collection source whenever
    /// its session has been disposed.
    /// </summary>
    PermissionPolicyRole? _ownerRole;

    protected override void OnActivated()
    {
        base.OnActivated();
        AllowPermissionsAction.SetActiveByActionPermissions();
        DenyPermissionsAction.SetActiveByActionPermissions();
        ClearPermissionsAction.SetActiveByActionPermissions();
        if (View is ListView listView)
        {
            if (ListViewProcessCurrentObjectController is not null)
            {
                ListViewProcessCurrentObjectController.CustomProcessSelectedItem += ListViewProcessCurrentObjectController_CustomProcessSelectedItem;
                ListViewProcessCurrentObjectController.CustomHandleProcessSelectedItem += ListViewProcessCurrentObjectController_CustomHandleProcessSelectedItem;
                this.EnableEditActionInNonPersistentView(ListViewProcessCurrentObjectController);
            }
            // Only a property collection has a master object; without one, _ownerRole stays null
            // and neither selection tracking nor syncing happens.
            if (listView.CollectionSource is PropertyCollectionSource propertyCollectionSource)
            {
                _ownerRole = propertyCollectionSource.MasterObject as PermissionPolicyRole;
                listView.SelectionChanged += ListView_SelectionChanged;
            }
            // Editing and all three actions are switched off when the current user has no system
            // account and the owning role is a system object.
            if (!ObjectSpace.HasCurrentUserSystemAccount() && _ownerRole is not null && _ownerRole.IsSystemObject)
            {
                View.AllowEdit["Pouze IsCurrentUserAdministrator=True muze provadet zmeny"] = false;
                AllowPermissionsAction.Active["Pouze IsCurrentUserAdministrator=True muze provadet tuto akci"] = false;
                DenyPermissionsAction.Active["Pouze IsCurrentUserAdministrator=True muze provadet tuto akci"] = false;
                ClearPermissionsAction.Active["Pouze IsCurrentUserAdministrator=True muze provadet tuto akci"] = false;
            }
            else
            {
                // The same keys are set back to true here, so a view that was locked on an earlier
                // activation becomes editable again when the condition no longer holds.
                View.AllowEdit["Pouze IsCurrentUserAdministrator=True muze provadet zmeny"] = true;
                AllowPermissionsAction.Active["Pouze IsCurrentUserAdministrator=True muze provadet tuto akci"] = true;
                DenyPermissionsAction.Active["Pouze IsCurrentUserAdministrator=True muze provadet tuto akci"] = true;
                ClearPermissionsAction.Active["Pouze IsCurrentUserAdministrator=True muze provadet tuto akci"] = true;
            }
        }
    }

    protected override void OnDeactivated()
    {
        // Detaches from every tracked row before clearing the list, so no row keeps a handler that
        // points at an inactive controller.
        foreach (TypePermissionMatrixItem typePermissionMatrixItem in _lastSelection)
        {
            typePermissionMatrixItem.Changed -= Obj_Changed;
        }
        _lastSelection.Clear();
        if (ListViewProcessCurrentObjectController is not null)
        {
            ListViewProcessCurrentObjectController.CustomProcessSelectedItem -= ListViewProcessCurrentObjectController_CustomProcessSelectedItem;
            ListViewProcessCurrentObjectController.CustomHandleProcessSelectedItem -= ListViewProcessCurrentObjectController_CustomHandleProcessSelectedItem;
        }
        if (View is not null)
        {
            // Removing a handler that was never attached has no effect in C#, so this is done even
            // when the collection source was not a property collection.
            View.SelectionChanged -= ListView_SelectionChanged;
        }
        base.OnDeactivated();
    }

    private void ListView_SelectionChanged(object? sender, EventArgs e)
    {
        ListView? listView = sender as ListView;
        // Replaces the tracked set: old rows lose the handler and the newly selected rows get it.
        // Only changes to selected rows are therefore pushed to the role.
        foreach (TypePermissionMatrixItem typePermissionMatrixItem in _lastSelection)
        {
            typePermissionMatrixItem.Changed -= Obj_Changed;
        }
        _lastSelection.Clear();
        foreach (TypePermissionMatrixItem typePermissionMatrixItem in listView.GetSelectedObjects().OfType<TypePermissionMatrixItem>())
        {
            typePermissionMatrixItem.Changed += Obj_Changed;
            _lastSelection.Add(typePermissionMatrixItem);
        }
    }

    private void Obj_Changed(object? sender, DevExpress.Xpo.ObjectChangeEventArgs e)
    {
        // Re-entry guard. Setting matrixItem.Guid below raises Changed again, and this flag makes
        // that nested call a no-op.
        if (!_objectChangedSemaphore)
        {
            _objectChangedSemaphore = true;
            // Only the five state properties are mirrored; any other property change skips
            // straight to the list refresh.
            if (_ownerRole is not null &&
                e.Object is TypePermissionMatrixItem matrixItem &&
                (e.PropertyName == nameof(TypePermissionMatrixItem.ReadState) ||
                e.PropertyName == nameof(TypePermissionMatrixItem.CreateState) ||
                e.PropertyName == nameof(TypePermissionMatrixItem.WriteState) ||
                e.PropertyName == nameof(TypePermissionMatrixItem.DeleteState) ||
                e.PropertyName == nameof(TypePermissionMatrixItem.NavigateState)))
            {
                if (_ownerRole.IsSessionDisposed())
                {
                    _ownerRole = FindOwnerRole();
                }
                if (_ownerRole is not null)
                {
                    // Finds the role's entry for this row through the Guid that the row shares
                    // with it.
                    PermissionPolicyTypePermissionsObject? typePermissions = _ownerRole.TypePermissions.FirstOrDefault(x => x.Guid == matrixItem.Guid);
                    // An entry is created only when at least one state is set. A row whose states
                    // are all null and has no entry produces nothing.
                    if (typePermissions is null && (matrixItem.CreateState.HasValue || matrixItem.DeleteState.HasValue || matrixItem.NavigateState.HasValue || matrixItem.ReadState.HasValue || matrixItem.WriteState.HasValue))
                    {
                        typePermissions = new PermissionPolicyTypePermissionsObject(ObjectSpace.ElrivioSession.Session)
                        {
                            Role = _ownerRole
                        };
                        // Gives the row the new entry's Guid so later lookups by Guid find this
                        // entry.
                        matrixItem.Guid = typePermissions.Guid;
                        _ownerRole.TypePermissions.Add(typePermissions);
                    }
                    if (typePermissions is not null)
                    {
                        typePermissions.TargetType = BusinessModelType.Get(matrixItem.TargetType);
                        typePermissions.CreateState = matrixItem.CreateState;
                        typePermissions.DeleteState = matrixItem.DeleteState;
                        typePermissions.NavigateState = matrixItem.NavigateState;
                        typePermissions.ReadState = matrixItem.ReadState;
                        typePermissions.WriteState = matrixItem.WriteState;
                        // An entry with no states and no member or object permissions is removed
                        // and deleted, so the role never keeps empty entries.
                        if (!typePermissions.CreateState.HasValue &&
                            !typePermissions.DeleteState.HasValue &&
                            !typePermissions.NavigateState.HasValue &&
                            !typePermissions.ReadState.HasValue &&
                            !typePermissions.WriteState.HasValue &&
                            !typePermissions.MemberPermissions.Any() &&
                            !typePermissions.ObjectPermissions.Any())
                        {
                            _ownerRole.TypePermissions.Remove(typePermissions);
                            typePermissions.Delete();
                        }
                    }
                }
            }
            // Refreshes the role's TypePermissions editor in the parent detail view so it shows
            // the changed entries. This runs for any row change made while the guard is off.
            if (Frame is NestedFrame nestedFrame && (nestedFrame.ViewItem?.View as DetailView) is DetailView detailView)
            {
                (detailView.FindItem(nameof(PermissionPolicyRole.TypePermissions)) as ListPropertyEditor)?.Refresh();
            }
            _objectChangedSemaphore = false;
        }
    }

    /// <summary>
    /// Reads the role again from the list's property collection source. Returns null when the view
    /// is not a list over a property collection or the master is not a role.
    /// </summary>
    private PermissionPolicyRole? FindOwnerRole()
    {
        PermissionPolicyRole? ownerRole = null;
        if (View is ListView listView)
        {
            if (listView.CollectionSource is PropertyCollectionSource propertyCollectionSource)
            {
                ownerRole = propertyCollectionSource.MasterObject as PermissionPolicyRole;
            }
        }
        return ownerRole;
    }

    private void ListViewProcessCurrentObjectController_CustomProcessSelectedItem(object? sender, CustomProcessListViewSelectedItemEventArgs e)
    {
        // Marking both events handled stops the default processing of the row. Instead, the role's
        // entry is opened through OpenSelectedTypeMatrixItems.
        e.Handled = true;
        OpenSelectedTypeMatrixItems();
    }

    private void ListViewProcessCurrentObjectController_CustomHandleProcessSelectedItem(object? sender, HandledEventArgs e)
    {
        e.Handled = true;
        OpenSelectedTypeMatrixItems();
    }

    /// <summary>
    /// Opens the role's entry for the current row in a modal detail view, then copies its states
    /// back onto the row. Does nothing if no owner role can be found.
    /// </summary>
    private void OpenSelectedTypeMatrixItems()
    {
        if (_ownerRole is not null)
        {
            if (_ownerRole.IsSessionDisposed())
            {
                _ownerRole = FindOwnerRole();
            }
            if (_ownerRole is not null && View.CurrentObject is TypePermissionMatrixItem matrixItem)
            {
                // The entry is edited in a nested object space, so its changes go to the list's
                // object space only when that space commits.
                var objectSpace = ObjectSpace.CreateNestedObjectSpace();
                var typePermissions = _ownerRole.TypePermissions.FirstOrDefault(x => x.Guid == matrixItem.Guid);
                // Moves the entry found in the outer space into the nested one; a missing entry
                // gives null here and is created below.
                typePermissions = objectSpace.GetObject(typePermissions);
                if (typePermissions is null)
                {
                    typePermissions = objectSpace.CreateObject<PermissionPolicyTypePermissionsObject>();
                    typePermissions.TargetType = BusinessModelType.Get(matrixItem.TargetType);
                    typePermissions.Role = objectSpace.GetObject(_ownerRole);
                    // The row takes the new entry's Guid at once. Until the nested space commits,
                    // the outer role has no entry with that Guid, so the lookup after the view is
                    // shown finds nothing.
                    matrixItem.Guid = typePermissions.Guid;
                    typePermissions.Role.TypePermissions.Add(typePermissions);
                }
                ShowViewParameters showViewParameters = new()
                {
                    TargetWindow = TargetWindow.NewModalWindow,
                    CreatedView = Application.CreateDetailView(objectSpace, typePermissions)
                };
                string reason = "Only Sysadmin can change System Object";
                // Uses the same locking rule as OnActivated, applied to the opened detail view
                // under its own key.
                if (!ObjectSpace.HasCurrentUserSystemAccount() && _ownerRole is not null && _ownerRole.IsSystemObject)
                {
                    showViewParameters.CreatedView.AllowEdit[reason] = false;
                    showViewParameters.CreatedView.AllowDelete[reason] = false;
                }
                else
                {
                    showViewParameters.CreatedView.AllowEdit[reason] = true;
                    showViewParameters.CreatedView.AllowDelete[reason] = true;
                }
                // New objects are never allowed from this detail view.
                showViewParameters.CreatedView.AllowNew["New action is forbidden"] = false;
                Application.ShowViewStrategy.ShowView(showViewParameters, new ShowViewSource(null, null));
                // Reads the entry from the outer role again. If it is not found, every state
                // copied below becomes null.
                typePermissions = _ownerRole.TypePermissions.FirstOrDefault(x => x.Guid == matrixItem.Guid);
                // Guards the copy so Obj_Changed does not write these values back onto the entry
                // they came from.
                _objectChangedSemaphore = true;
                matrixItem.CreateState = typePermissions?.CreateState;
                matrixItem.DeleteState = typePermissions?.DeleteState;
                matrixItem.NavigateState = typePermissions?.NavigateState;
                matrixItem.ReadState = typePermissions?.ReadState;
                matrixItem.WriteState = typePermissions?.WriteState;
                _objectChangedSemaphore = false;
                // Same cleanup rule as in Obj_Changed: drop the entry once it has no states and no
                // member or object permissions.
                if (typePermissions is not null &&
                    !typePermissions.CreateState.HasValue &&
                    !typePermissions.DeleteState.HasValue &&
                    !typePermissions.NavigateState.HasValue &&
                    !typePermissions.ReadState.HasValue &&
                    !typePermissions.WriteState.HasValue &&
                    !typePermissions.MemberPermissions.Any() &&
                    !typePermissions.ObjectPermissions.Any())
                {
                    _ownerRole.TypePermissions.Remove(typePermissions);
                    typePermissions.Delete();
                }
            }
        }
    }

    private void ClearPermissionsAction_Execute(object? sender, SimpleActionExecuteEventArgs e)
    {
        // Clear is "All" with a null state: every state of each selected entry is reset, and the
        // entry is then deleted.
        SetPermissions("All", null);
    }

    private void DenyPermissionAction_Execute(object? sender, SingleChoiceActionExecuteEventArgs e)
    {
        // The choice item's Id picks which states SetPermissions changes, for example "Create" or
        // "ReadOnlyAccess".
        if (e.SelectedChoiceActionItem is not null)
        {
            SetPermissions(e.SelectedChoiceActionItem.Id, ElrivioPermissionState.Deny);
        }
    }

    private void AllowPermissionsAction_Execute(object? sender, SingleChoiceActionExecuteEventArgs e)
    {
        if (e.SelectedChoiceActionItem is not null)
        {
            SetPermissions(e.SelectedChoiceActionItem.Id, ElrivioPermissionState.Allow);
        }
    }

    /// <summary>
    /// Works in two passes. The first collects one entry per selected row, creating entries only
    /// when a state is being set. The second applies the action to each entry, mirrors it onto the
    /// row and deletes entries that end up empty.
    /// </summary>
    private void SetPermissions(string actionId, ElrivioPermissionState? state)
    {
        try
        {
            Application.ShowWaitForm(delay: 150);
            _ownerRole = FindOwnerRole()!;
            // Changed events of the role's collection are held back for the whole batch and
            // resumed in the finally block.
            _ownerRole.TypePermissions.SuspendChangedEvents();
            var selection = View.GetSelectedObjects().OfType<TypePermissionMatrixItem>().ToArray();
            // Kept on for the whole batch so the state copies onto rows do not run Obj_Changed for
            // each row.
            _objectChangedSemaphore = true;
            var unitOfWork = ObjectSpace.ElrivioUnitOfWork;
            // Keyed by entry Guid, so rows that resolve to the same entry are processed against
            // one object.
            Dictionary<Guid, PermissionPolicyTypePermissionsObject> typesPermissions = [];
            foreach (var matrixItem in selection)
            {
                var typePermissions = _ownerRole.TypePermissions.FirstOrDefault(x => x.Guid == matrixItem.Guid);
                // With a null state (Clear) a row without an entry is skipped, because there is
                // nothing to reset.
                if (typePermissions is null && state is not null)
                {
                    typePermissions = new PermissionPolicyTypePermissionsObject(unitOfWork.Session)
                    {
                        TargetType = BusinessModelType.Get(matrixItem.TargetType),
                        Role = _ownerRole
                    };
                }
                if (typePermissions is not null)
                {
                    _ownerRole.TypePermissions.Add(typePermissions);
                    matrixItem.Guid = typePermissions.Guid;
                    typesPermissions[typePermissions.Guid] = typePermissions;
                }
            }
            // Loads member and object permissions for all collected entries in one call before the
            // second pass checks them with Any().
            unitOfWork.PreFetch(typesPermissions.Values, nameof(PermissionPolicyTypePermissionsObject.MemberPermissions), nameof(PermissionPolicyTypePermissionsObject.ObjectPermissions));
            foreach (TypePermissionMatrixItem matrixItem in selection)
            {
                if (typesPermissions.TryGetValue(matrixItem.Guid, out var typePermissions))
                {
                    switch (actionId)
                    {
                        case "All":
                            typePermissions.CreateState = state;
                            typePermissions.DeleteState = state;
                            typePermissions.NavigateState = state;
                            typePermissions.ReadState = state;
                            typePermissions.WriteState = state;
                            break;
                        // Modification covers Create, Delete and Write. For example, Deny on a row
                        // with Read=Allow leaves Read as Allow and sets the other three to Deny.
                        case "Modification":
                            typePermissions.CreateState = state;
                            typePermissions.DeleteState = state;
                            typePermissions.WriteState = state;
                            break;
                        case "Create":
                            typePermissions.CreateState = state;
                            break;
                        case "Delete":
                            typePermissions.DeleteState = state;
                            break;
                        case "Read":
                            typePermissions.ReadState = state;
                            break;
                        // Read Only sets both Read and Navigate to the chosen state, leaving
                        // Create, Write and Delete unchanged.
                        case "ReadOnlyAccess":
                            typePermissions.ReadState = state;
                            typePermissions.NavigateState = state;
                            break;
                        case "Write":
                            typePermissions.WriteState = state;
                            break;
                        case "Navigate":
                            typePermissions.NavigateState = state;
                            break;
                        // An unknown Id changes no state, but the row is still synced and the
                        // empty-entry check below still runs.
                        default:
                            break;
                    }
                    // Copies the entry's full state back onto the row, not only the states that
                    // changed, so the grid matches the entry.
                    matrixItem.CreateState = typePermissions.CreateState;
                    matrixItem.ReadState = typePermissions.ReadState;
                    matrixItem.DeleteState = typePermissions.DeleteState;
                    matrixItem.WriteState = typePermissions.WriteState;
                    matrixItem.NavigateState = typePermissions.NavigateState;
                    // Differs from the other cleanup checks. With a null state (Clear), an entry
                    // whose five states are null is deleted even if it has member or object
                    // permissions. With Allow or Deny it is kept while it has them.
                    if (!typePermissions.CreateState.HasValue &&
                        !typePermissions.DeleteState.HasValue &&
                        !typePermissions.NavigateState.HasValue &&
                        !typePermissions.ReadState.HasValue &&
                        !typePermissions.WriteState.HasValue &&
                        !(state.HasValue && (typePermissions.MemberPermissions.Any() || typePermissions.ObjectPermissions.Any())))
                    {
                        _ownerRole.TypePermissions.Remove(typePermissions);
                        // The role link is cleared as well as the entry being removed from the
                        // collection before deletion.
                        typePermissions.Role = null;
                        typePermissions.Delete();
                    }
                }
            }
        }
        finally
        {
            // Always resets the guard and resumes events, then refreshes the grid and closes the
            // wait form, even after an exception.
            _objectChangedSemaphore = false;
            _ownerRole.TypePermissions.ResumeChangedEvents();
            View.RefreshDataSource();
            Application.HideWaitForm();
        }
    }
}
