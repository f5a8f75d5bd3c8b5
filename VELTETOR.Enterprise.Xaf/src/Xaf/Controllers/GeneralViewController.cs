/*
 * Adds two actions to views and keeps related view behaviour in step with the current view. The
 * first action opens the view's documentation page through the shell. The second opens a modal
 * quick view of the current object. On activation the controller decides when each action is
 * available, sets up list-view sorting, replaces the delete confirmation for persistent types, and
 * keeps in-place report choices active only when the selected objects match each report's
 * criteria. It also rebuilds a dictionary of view logic objects on every view change and forwards
 * each lifecycle step to them. OnDeactivated and DisposeInternal undo the subscriptions and
 * release those logic objects.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.ReportsV2;
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Persistent.Impl.Reporting;
using VELTETOR.Enterprise.UI.Alert;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Actions.Build;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ContextHelp;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Code.ContextHelp;
using VELTETOR.Enterprise.Xaf.Localization;
using VELTETOR.Enterprise.Xaf.Logic;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VELTETOR.Enterprise.Xaf.Controllers;

/// <summary>
/// View controller for generic functionality.
/// </summary>
public class GeneralViewController : ElrivioViewController
{
    // shortcut for show object detail quick view

    public const string OBJECT_DETAIL_SHORTCUT = "Control+H";

    // reason for disabled action ShowObjectDetailAction

    public const string DISABLED_DESCRIPTION_FOR_ACTION_ShowObjectDetailAction = "DISABLED by VELTETOR.Enterprise.Xaf.Controllers.GeneralViewController ! Only for non-dashboard views and persistent objects.";

    /// <summary>
    /// Delegate for custom processing of the selected item.
    /// </summary>
    public delegate void CustomizeProcessSelectedItemEventHandler(object sender, CustomProcessListViewSelectedItemEventArgs e);

    /// <summary>
    /// Gets the PrintSelectionBaseController.
    /// </summary>
    internal PrintSelectionBaseController? PrintSelectionBaseController {
        get;
        private set;
    }

    /// <summary>
    /// Filled lazily by the property below. OnDeactivated reads this field rather than the
    /// property, so it only unsubscribes when the controller was actually fetched.
    /// </summary>
    private ListViewProcessCurrentObjectController? listViewProcessCurrentObjectController;

    /// <summary>
    /// Gets the ListViewProcessCurrentObjectController.
    /// </summary>
    public ListViewProcessCurrentObjectController? ListViewProcessCurrentObjectController {
        get {
            if (listViewProcessCurrentObjectController == null) {
                // A null result is not cached, so a later read asks the frame again.
                listViewProcessCurrentObjectController = Frame.GetController<ListViewProcessCurrentObjectController>();
            }
            return listViewProcessCurrentObjectController;
        }
    }

    /// <summary>
    /// Occurs when custom processing of selected item is required.
    /// </summary>
    public event CustomizeProcessSelectedItemEventHandler? CustomProcessSelectedItemEventHandler;

    /// <summary>
    /// Lazily cached like the field above. OnDeactivated also reads this field directly, so a
    /// controller that was never fetched is not looked up during deactivation.
    /// </summary>
    private DeleteObjectsViewController? deleteObjectsViewController;

    /// <summary>
    /// Gets the DeleteObjectsViewController.
    /// </summary>
    internal DeleteObjectsViewController? DeleteObjectsViewController {
        get {
            if (deleteObjectsViewController == null) {
                deleteObjectsViewController = Frame.GetController<DeleteObjectsViewController>();
            }
            return deleteObjectsViewController;
        }
    }

    #region ShowViewDocumentationAction initialization

    /// <summary>
    /// Shows the documentation for the current view in web browser.
    /// ON/OFF by ApplicationModel:IElrivioModelOptions:ConfluenceUrl
    /// </summary>
    public ElrivioSimpleAction ShowViewDocumentationAction { get; private set; }

    #endregion

    #region ShowObjectDetailAction initialization

    /// <summary>
    /// Shows the detail of the current selected object.
    /// </summary>
    public ElrivioSimpleAction ShowObjectDetailAction { get; private set; }

    #endregion

    /// <summary>
    /// Gets the ViewLogics.
    /// </summary>
    private Dictionary<Type, ElrivioViewLogic> ViewLogicDictionary { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="GeneralViewController"/> class.
    /// </summary>
    public GeneralViewController()
    {
    }
    
    /// <inheritdoc />
    protected override void CreateActionsCore(XafActionFactory factory)
    {
        base.CreateActionsCore(factory);
        // Built here with a public security mode and the F1 shortcut. OnActivated later narrows
        // its Active state under several named keys, and any single key set to false hides the
        // action.
        ShowViewDocumentationAction = factory.CreateSimpleAction(nameof(ShowViewDocumentationAction), SecurityMode.Public)
             .SetCategory("About")
             .SetShortcut("F1")
             .WithoutSavedObjectSpaceCriteria()
             .OnExecute(ShowViewDocumentationActionOnExecute).Build();

        // The target type and single-selection dependency limit this action to exactly one
        // selected ElrivioBaseObject. The shortcut starts as null and is assigned per view kind in
        // OnActivated. OnExecuting runs before OnExecute and can cancel it.
        ShowObjectDetailAction = factory.CreateSimpleAction(nameof(ShowObjectDetailAction), SecurityMode.Public)
             .SetCategory("ObjectDetail")
             .SetShortcut(null)
             .WithoutSavedObjectSpaceCriteria()
             .WithoutWaitForm()
             .SetTargetObjectType(typeof(ElrivioBaseObject))
             .SetSingleSelectionDependency()
             .OnExecuting(ShowObjectDetailActionOnExecuting)             
             .OnExecute(ShowObjectDetailActionOnExecute)
             .Build();
    }

    /// <inheritdoc />
    protected override void OnViewChanged()
    {
        base.OnViewChanged();
        // The logic objects built for the previous view are disposed before the dictionary is
        // replaced, so objects bound to the old view are released. On the first view change the
        // dictionary is still unset and the null-conditional passes null.
        ViewLogicManager.Dispose(ViewLogicDictionary?.Values);
        // Keyed by logic type. FindViewLogic relies on this exact-type key.
        ViewLogicDictionary = ViewLogicManager.GetControllers(this, ViewHolder);
    }

    /// <inheritdoc />
    protected override void OnActivated()
    {
        base.OnActivated();
        // Fetched again on each activation because ReportActivationByCriteria and the detail-view
        // branch below depend on it.
        PrintSelectionBaseController = Frame.GetController<PrintSelectionBaseController>();
        if (ObjectSpace != null) {
            ObjectSpace.Committed += ObjectSpace_Committed;
        }
        if (DeleteObjectsViewController != null) {
            // The built-in confirmation text is cleared. For persistent object types,
            // DeleteAction_Executing asks for confirmation itself instead.
            DeleteObjectsViewController.DeleteAction.ConfirmationMessage = null;
            if (View.ObjectTypeInfo?.IsPersistent == true) {
                DeleteObjectsViewController.DeleteAction.Executing += DeleteAction_Executing;
            }
        }
        // Each failed check adds its own false entry, and the action shows only if every entry is
        // true. For example, if the help manager and the URL option are set but the view model has
        // no DocumentationPageName, that one false key hides the action.
        if (Application is IElrivioXafApplication xafApplication) {
            if (xafApplication.ContextHelpManager == null) {
                ShowViewDocumentationAction.Active["IElrivioXafApplication.ContextHelpManager is not empty"] = false;
            }
        } else {
            ShowViewDocumentationAction.Active["Application is IElrivioXafApplication"] = false;
        }
        if (Application.Model?.Options is IElrivioModelOptions elrivioModelOptions) {
            if (String.IsNullOrWhiteSpace(elrivioModelOptions.ConfluenceUrl)) {
                ShowViewDocumentationAction.Active["IElrivioModelOptions.ConfluenceUrl is not empty"] = false;
            }
        } else {
            ShowViewDocumentationAction.Active["Application.Model.Options is IElrivioModelOptions"] = false;
        }
        if (View.Model is IModelContextHelp modelContextHelp) {
            if (String.IsNullOrWhiteSpace(modelContextHelp.DocumentationPageName)) {
                ShowViewDocumentationAction.Active["IModelContextHelp.DocumentationPageName is not empty"] = false;
            }
        } else {
            ShowViewDocumentationAction.Active["View.Model is IModelContextHelp"] = false;
        }
        // Reset first so the shortcut from a previous view does not carry over. Only detail views
        // and list views without a PropertyCollectionSource get Control+H.
        ShowObjectDetailAction.Shortcut = null;
        if (IsListView(out ListView listView)) {
            
            // A nested list view in server mode with sorting nodes in its model throws, and the
            // message includes the list view Id. All other list views have sorting enabled on
            // their collection source.
            if (listView.CollectionSource is PropertyCollectionSource && listView.CollectionSource.IsServerMode) {
                if (listView.Model.Sorting != null && listView.Model.Sorting.Count > 0) {
                    throw new InvalidOperationException(String.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewController_OnActivated_SortingNodesServerModeErrorMessage, listView.Id));
                }
            } else {
                listView.CollectionSource.CanApplySorting = true;
            }            
            if (ListViewProcessCurrentObjectController != null) {
                ListViewProcessCurrentObjectController.CustomProcessSelectedItem += CustomProcessSelectedItem;
                this.DisableEditActionInNonPersistentView(ListViewProcessCurrentObjectController, forceIfAlreadyEnabled: false);
            }
            // Every selection change re-evaluates which report choices stay active.
            View.SelectionChanged += ListView_SelectionChanged;
            
            if (!(listView.CollectionSource is PropertyCollectionSource)) {
                ShowObjectDetailAction.Shortcut = OBJECT_DETAIL_SHORTCUT; // supported only ListView where CollectionSource is not PropertyCollectionSource
            }
        } else if (IsDetailView(out DetailView? dv)){
            ShowObjectDetailAction.Shortcut = OBJECT_DETAIL_SHORTCUT;

            if (PrintSelectionBaseController != null && PrintSelectionBaseController.ShowInReportAction != null) {
                // One-shot subscription: the handler removes itself on its first call.
                PrintSelectionBaseController.ShowInReportAction.ItemsChanged += ShowInReportAction_ItemsChanged;
            }
            // Removing this key stops these three permissions from depending on it for the detail
            // view.
            dv.AllowDelete.RemoveItem("PropertyCollectionIsNotReadOnly"); // zapina read-only na collectionSource na DetailView
            dv.AllowEdit.RemoveItem("PropertyCollectionIsNotReadOnly");
            dv.AllowNew.RemoveItem("PropertyCollectionIsNotReadOnly");


            // Initial evaluation of the report choices for the detail view's current object.
            ReportActivationByCriteria();
        }
        // Evaluated after both branches: the action is active only for non-dashboard views whose
        // object type is persistent.
        ShowObjectDetailAction.Active.SetItemValue(DISABLED_DESCRIPTION_FOR_ACTION_ShowObjectDetailAction, View != null && View is not DashboardView && View.ObjectTypeInfo?.IsPersistent == true);
        // View logic objects are notified only after this controller has finished its own setup.
        ViewLogicManager.RaiseOnActivated(ViewLogicDictionary?.Values);
    }

    /// <summary>
    /// Handles the objectSpace committed event.    
    /// </summary>    
    private void ObjectSpace_Committed(object? sender, EventArgs e)
    {
        // After a commit only detail views are re-evaluated, because saved changes can alter
        // whether the object matches a report's criteria.
        if (IsDetailView()) {
            ReportActivationByCriteria();
        } 
    }

    /// <summary>
    /// Handles the view selectionChanged event.
    /// </summary>
    private void ListView_SelectionChanged(object? sender, EventArgs e)
    {
        ReportActivationByCriteria();
    }

    /// <summary>
    /// Deactivate not relevant report in InPlaceReport mode by Criteria.
    /// </summary>
    private void ReportActivationByCriteria()
    {
        // Runs only when the print controller is active and offers at least one report. With no
        // selected ElrivioBaseObject, item states are left unchanged. In a non-persistent object
        // space every item is turned off. Otherwise each item carrying ElrivioReportDataInfo is
        // active when its criteria are blank or the cache helper reports the selection within
        // them. Reusing the same key means each call overwrites the previous result.
        if (PrintSelectionBaseController != null && PrintSelectionBaseController.Active && 
            PrintSelectionBaseController.ShowInReportAction != null &&
            PrintSelectionBaseController.ShowInReportAction.Items.Count > 0) {
            var selectedObjects = this.GetSelectedObjects<ElrivioBaseObject>().ToArray();
            if (selectedObjects.Length > 0) {
                bool objectMatchesCriteria = false;
                bool isNonPersistentObjectSpace = ObjectSpace is NonPersistentObjectSpace;
                foreach (var choice in PrintSelectionBaseController.ShowInReportAction.Items) {
                    if (isNonPersistentObjectSpace) {
                        choice.Active.SetItemValue("InplaceReport je aktivni pouze pro persistentni objectSpace !", false);
                        continue;
                    }
                    if (choice.Data is ElrivioReportDataInfo info) {
                        objectMatchesCriteria = String.IsNullOrWhiteSpace(info.Criteria) || ElrivioInPlaceReportsCacheHelper.IsObjectInReportCriteria(ObjectSpace, selectedObjects, info.Criteria);
                        choice.Active.SetItemValue("Vybrane polozky view musi v pripade InPlaceReportu odpovidat Criteriim reportu", objectMatchesCriteria);
                    }                          
                }
            }
        }
    }

    /// <inheritdoc />
    protected override void OnDeactivated()
    {
        // Detaches each handler attached in OnActivated and in the detail-view branch, so a
        // reactivated view does not receive duplicate calls.
        if (ObjectSpace != null) {
            ObjectSpace.Committed -= ObjectSpace_Committed;
        }
        if (View != null) {
            View.SelectionChanged -= ListView_SelectionChanged;
        }
        if (listViewProcessCurrentObjectController != null) {
            listViewProcessCurrentObjectController.CustomProcessSelectedItem -= CustomProcessSelectedItem;
        }
        if (PrintSelectionBaseController != null && PrintSelectionBaseController.ShowInReportAction != null) {
            PrintSelectionBaseController.ShowInReportAction.ItemsChanged -= ShowInReportAction_ItemsChanged;
        }
        if (deleteObjectsViewController != null && deleteObjectsViewController.DeleteAction != null) {
            deleteObjectsViewController.DeleteAction.Executing -= DeleteAction_Executing;
        }
        // View logic objects see deactivation before the base controller finishes deactivating.
        ViewLogicManager.RaiseOnDeactivated(ViewLogicDictionary?.Values);
        base.OnDeactivated();
    }

    /// <inheritdoc />
    protected override void OnViewControlsCreated()
    {
        base.OnViewControlsCreated();
        if (IsDetailView(out DetailView? view)) {
            // Aggregated collections are initialised only after the detail view's controls exist.
            view.InitAggregatedCollections();
        }
        ViewLogicManager.RaiseViewControlsCreated(ViewLogicDictionary?.Values);
    }

    /// <summary>
    /// Returns the ElrivioViewLogic defined on the corresponding model node
    /// of the current view.
    /// </summary>
    internal T? FindViewLogic<T>() where T : ElrivioViewLogic
    {
        // The lookup matches the exact registered type, so asking for a base type does not find a
        // logic registered under a derived type. It returns null when nothing matches.
        if (ViewLogicDictionary.TryGetValue(typeof(T), out ElrivioViewLogic? viewLogic)) {
            return (T) viewLogic;
        }
        return null;
    }

    private void ShowInReportAction_ItemsChanged(object? sender, ItemsChangedEventArgs e)
    {
        if (PrintSelectionBaseController != null && PrintSelectionBaseController.ShowInReportAction != null) {
            // Unsubscribes immediately, so only the first items change after activation triggers
            // an evaluation. The view check below skips evaluation when no list or detail view is
            // present.
            PrintSelectionBaseController.ShowInReportAction.ItemsChanged -= ShowInReportAction_ItemsChanged;
            //check that the View has been activated
            if (IsListView() || IsDetailView()) {
                ReportActivationByCriteria();
            } 
        }
    }

    /// <inheritdoc />
    protected override void OnViewControllersActivated()
    {
        base.OnViewControllersActivated();
        ViewLogicManager.RaiseOnViewControllersActivated(ViewLogicDictionary?.Values);
    }

    private void CustomProcessSelectedItem(object? sender, CustomProcessListViewSelectedItemEventArgs e)
    {
        // Re-raises the list view's selected-item processing to this controller's subscribers with
        // the original sender. With no subscribers nothing happens.
        CustomProcessSelectedItemEventHandler?.Invoke(sender, e);
    }

    #region ObjectDetailAction updating

    private void ShowObjectDetailActionOnExecuting(SimpleExecutingContext context)
    {
        // With no current object the action is cancelled silently. Without read permission it is
        // cancelled and a warning alert names the action.
        var currentObject = this.GetCurrentObject<ElrivioBaseObject>();
        if (currentObject != null) {
            if (!PermissionHelper.HasReadPermission(base.ObjectSpace, currentObject)) {
                context.Cancel = true;
                Application.ShowAlertWarning(ActionManager.INSUFFICIENT_PERMISSIONS, ShowObjectDetailAction.Caption, true, nameof(ShowObjectDetailAction));
            }
        } else {
            context.Cancel = true;
        }


    }

    private void ShowObjectDetailActionOnExecute(SimpleExecuteContext context)
    {
        // Accepting saves nothing, and the cancel action is hidden, so the dialog only presents
        // the object.
        var dialogController = Application.CreateController<DialogController>();
        dialogController.SaveOnAccept = false;
        dialogController.CancelAction.Active["CancelAction není v tomto případě zapotřebí"] = false;

        // The ObjectDetail is created in the current object space's session and filled from the
        // current object. The detail view shares that object space and is created as non-root.
        var objectDetail = new ObjectDetail(base.ObjectSpace.ElrivioSession);
        objectDetail.InitializeObject(this.GetCurrentObject<ElrivioBaseObject>());
        var quickViewParameters = new ShowViewParameters(Application.CreateDetailView(base.ObjectSpace, objectDetail, false));
        quickViewParameters.TargetWindow = TargetWindow.NewModalWindow;
        quickViewParameters.CreateAllControllers = true;
        quickViewParameters.Controllers.Add(dialogController);        
        // The source frame and action are passed so the show-view strategy knows where the modal
        // window came from.
        Application.ShowViewStrategy.ShowView(quickViewParameters, new ShowViewSource(Frame, ShowObjectDetailAction));
    }
  
    #endregion

    #region ShowActionDocumentationActionMethods

    private void ShowViewDocumentationActionOnExecute(SimpleExecuteContext context)
    {
        if (Application is IElrivioXafApplication application && application.ContextHelpManager != null) {
            if (Application.Model?.Options is IElrivioModelOptions options) {
                if (View?.Model is IModelContextHelp view) {

                    // The URL is built from the model options and the view's page name. A valid
                    // result is opened through the shell. Otherwise an error alert shows the
                    // result's subject and message. If any type check above fails, nothing
                    // happens.
                    var helpUrl = application.ContextHelpManager.GeneratePageUrl(options, view.DocumentationPageName);
                    if (helpUrl.IsValid) {
                        ProcessUtils.StartWithShell(helpUrl.Url);
                    } else {
                        var alert = ElrivioAlertInfo.CreateError(helpUrl.Error.Subject, helpUrl.Error.Message);
                        Application.ShowAlert(alert, true);
                    }
                }
            }

        }

    }

    #endregion

    /// <inheritdoc />
    protected override void DisposeInternal()
    {
        // Releases the view logic objects when the controller itself is disposed, not only on view
        // changes.
        ViewLogicManager.Dispose(ViewLogicDictionary?.Values);
        base.DisposeInternal();
    }

    private void DeleteAction_Executing(object? sender, CancelEventArgs e)
    {
        // Deletion goes ahead only on a Yes answer. Any other dialog result cancels it.
        e.Cancel = !(XafConfirmationHelper.AskConfirmationToDeleteSelectedObjects(this) == Enterprise.UI.Dialogs.GeneralDialogResult.Yes);
    }
}
