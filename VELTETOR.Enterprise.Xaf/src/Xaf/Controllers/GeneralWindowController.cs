/*
 * Adds three window-level actions: a view search popup, and export and import of end-user role
 * permissions as XML files. On activation it handles an application URI captured at startup, if
 * any, and rebuilds the editor handler registry from modules that implement IElrivioXafModule. The
 * view search fills an in-memory collection with entries from visible navigation items and,
 * depending on the model's ViewSearchType or the user's system account, from persistent list
 * views. It then shows that collection in a modal dialog. The chosen entry is opened only when the
 * dialog controller is disposed, using state that local event handlers captured while the dialog
 * was open.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Updating;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.SystemModule;

using VELTETOR.Enterprise.IO.UriProtocol;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Persistent.Impl.Security.ModelSerializer;
using VELTETOR.Enterprise.Persistent.Impl.SecurityModelSerializer;
using VELTETOR.Enterprise.UI.Dialogs;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Actions.Build;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.NavigationItemSettings;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Code.Navigation;
using VELTETOR.Enterprise.Xaf.Localization;
using VELTETOR.Enterprise.Xaf.Editors;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
namespace VELTETOR.Enterprise.Xaf.Controllers;

public class GeneralWindowController : ElrivioWindowController
{
    private static string SerializationCompletedMessage => LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_SecurityWindowController_SerializationMessage;

    private static string DeserializationCompletedMessage => LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_SecurityWindowController_DeserializationMessage;

    private static string SerializationCaption => LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_SecurityWindowController_Serialization;

    private static string DeserializationCaption => LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_SecurityWindowController_Deserialization;

    public ElrivioSimpleAction ViewSearchAction { get; private set; }

    public ElrivioSimpleAction SerializeEndUserRolesAction { get; private set; }

    public ElrivioSimpleAction DeserializeEndUserRolesAction { get; private set; }

    public static bool IsPromptOnExitEnabled { get; set; }

    protected override void CreateActionsCore(XafActionFactory factory)
    {
        base.CreateActionsCore(factory);

        // Public action bound to Control+G that runs SearchView directly, without a wait form.
        ViewSearchAction = factory.CreateSimpleAction("ViewSearch", SecurityMode.Public)
            .SetCaption("View Search")
            .SetCategory("ViewsNavigation")
            .SetShortcut("Control+G")
            .OnExecute(_ => SearchView())
            .WithoutWaitForm()
            .Build();

        // Governed by the security system and asks for confirmation before the save dialog
        // appears; the deserialize action below has no confirmation step.
        SerializeEndUserRolesAction = factory.CreateSimpleAction("SerializeEndUserRoles", 
                SecurityMode.SecuritySystem)
            .SetCaption("Serialize End User Roles")
            .SetCategory("SecurityModel")
            .SetConfirmationMessage("Do you really want serialize end user roles to file?")
            .SetNesting(Nesting.Root)
            .OnExecute(SerializeEndUserRolesActionOnExecute)
            .WithoutWaitForm()
            .Build();

        DeserializeEndUserRolesAction = factory.CreateSimpleAction("DeserializeEndUserRoles",
                SecurityMode.SecuritySystem)
            .SetCaption("Deserialize End User Roles")
            .SetCategory("SecurityModel")
            .SetNesting(Nesting.Root)
            .OnExecute(DeserializeEndUserRolesActionOnExecute)
            .WithoutWaitForm()
            .Build();
    }

    protected override void OnActivated()
    {
        base.OnActivated();

        // The startup URI is handled once and then cleared by registering null, so a later
        // activation does not process it again.
        if (Application is IXafApplicationUriHandler applicationUriHandler)
        {
            var applicationUri = applicationUriHandler.GetApplicationUriOnStartUp();
            if (applicationUri is not null)
            {
                applicationUriHandler.HandleApplicationUri(applicationUri);
                applicationUriHandler.RegisterApplicationUriOnStartUp(null);
            }
        }

        // The registry is cleared first, so each activation starts from an empty set instead of
        // adding to earlier registrations; modules that return null contribute nothing.
        ElrivioEditorManager.ClearEditorHandlers();
        foreach (var module in Application.Modules.OfType<IElrivioXafModule>())
        {
            var editorHandler = module.GetEditorHandler();
            if (editorHandler is not null)
            {
                ElrivioEditorManager.RegisterEditorHandler(editorHandler);
            }
        }
    }

    private void SerializeEndUserRolesActionOnExecute(SimpleExecuteContext context)
    {
        using var saveFileDialog = Application.CreateSaveFileDialog();
        saveFileDialog.Filter = @"xml files (*.xml)|*.xml";
        // Proposes a default name built from the application name, e.g.
        // "App-EndUser-SecurityModel.xml".
        saveFileDialog.FileName = $"{Application.ApplicationName}-EndUser-SecurityModel.xml";
        if (saveFileDialog.ShowDialog() == GeneralDialogResult.OK)
        {
            try
            {
                // The wait form is shown inside the try so the finally hides it even if
                // serialization throws; in that case the exception propagates and the completion
                // message is not shown.
                Application.ShowWaitForm();
                if (!string.IsNullOrEmpty(saveFileDialog.FileName))
                {
                    using var unitOfWork = UnitOfWorkFactory.CreateUnitOfWork();
                    var serializer = new PermissionPolicySerializer();
                    // The two flags are OR-ed, so both Standard and Anonymous roles are requested
                    // in a single file; nothing is committed because this unit of work is only
                    // read.
                    serializer.Serialize(unitOfWork, saveFileDialog.FileName, RoleSerializeType.Standard |
                                                                    RoleSerializeType.Anonymous);
                }
            }
            finally
            {
                Application.HideWaitForm();
            }
            Application.ShowInfo(SerializationCompletedMessage, SerializationCaption);
        }
    }

    private void DeserializeEndUserRolesActionOnExecute(SimpleExecuteContext context)
    {
        using var openFileDialog = Application.CreateOpenFileDialog();
        openFileDialog.Filter = @"xml files (*.xml)|*.xml";
        // Cancelling the dialog or ending up with an empty file name skips the whole import,
        // including the message.
        if (openFileDialog.ShowDialog() == GeneralDialogResult.OK && 
            !string.IsNullOrEmpty(openFileDialog.FileName))
        {
            try
            {
                Application.ShowWaitForm();

                using (var unitOfWork =
                       UnitOfWorkFactory.CreateUnitOfWork())
                {
                    // UpdateRoles changes become persistent only through the CommitChanges on the
                    // same unit of work; if UpdateRoles throws, the commit is skipped and the unit
                    // of work is disposed.
                    new
                        PermissionPolicySerializer().UpdateRoles(unitOfWork, openFileDialog.FileName, false);
                    unitOfWork.CommitChanges();
                }
                // Only a list view shown in this frame is reloaded so that imported roles appear;
                // other views are left as they are.
                if (Frame is { View: ListView })
                {
                    Frame.View.RefreshDataSource();
                }
            }
            finally
            {
                Application.HideWaitForm();
            }

            Application.ShowInfo(DeserializationCompletedMessage, DeserializationCaption);
        }
    }

    private void SearchView()
    {
        // Both locals are captured by the dialog handlers below; the selected entry is opened only
        // if both are set by the time the dialog controller is disposed.
        ViewSearch? viewSearch = null;
        var actionCompleted = false;
        var os = Application.CreateElrivioObjectSpace();
        // Adding a non-persistent object space lets the in-memory ViewSearch objects be held by
        // the collection source created next.
        os.AddNonPersistentObjectSpace();
        var viewSearchCollection = new CollectionSource(os, typeof(ViewSearch), false, CollectionSourceMode.Normal);

        // This controller supplies the navigation snapshot here and, later, the action used to
        // open a chosen navigation item.
        var showNavigationItemController = Application.MainWindow!.GetController<ElrivioShowNavigationItemController>();

        // If the model does not expose these navigation items, no entries are added and the dialog
        // shows an empty list.
        if (Application?.Model is IModelApplicationNavigationItems { NavigationItems: IElrivioModelNavigationItems navigationItems })
        {
            var snapshot = showNavigationItemController.GetNavigationShapshot();

            // Tracks view ids already offered so that each view appears at most once; 300 is only
            // the initial capacity.
            var handledViews = new HashSet<string>(300);

            foreach (var navigationItem in snapshot.GetVisibleNavigationItems())
            {
                // Add returns false for an id seen before, so when two visible navigation items
                // point to the same view, only the first one becomes an entry.
                if (handledViews.Add(navigationItem.Model.View.Id))
                {
                    var viewSearchEntry = new ViewSearch(navigationItem);
                    viewSearchCollection.Add(viewSearchEntry);
                }
            }

            // Extra list views are added for NavigationPermissions, or for any system account
            // user; NavigationAndViewPermissions without a system account keeps only navigation
            // entries, and any other value throws.
            if (navigationItems.ViewSearchType is ViewSearchType.NavigationPermissions || 
                os.HasCurrentUserSystemAccount())
            {
                // Skips views that are already offered or that the snapshot marks as hidden, and
                // keeps only list views.
                foreach (var modelView in Application.Model.Views
                             .Where(x => !handledViews.Contains(x.Id) && !snapshot.HiddenViewIds.Contains(x.Id))
                             .OfType<IModelListView>())
                {
                    if (modelView.ModelClass?.TypeInfo is not null)
                    {
                        var info = XpoCache.FindTypeInfo(modelView.ModelClass.TypeInfo.Type);
                        if (info is { IsElrivioBaseObject: true, IsPersistent: true })
                        {
                            // Only ids in the plain "Class_ListView" form pass both checks:
                            // "Customer_ListView" has one underscore and is kept,
                            // "Order_Line_ListView" has two and is skipped.
                            if (modelView.Id.EndsWith("_ListView"))
                            {
                                var underscoreCounter = modelView.Id.Count(x => x is '_');
                                if (underscoreCounter is 1)
                                {
                                    bool hasNavigatePermission;
                                    // Secured types need navigate permission; unsecured types are
                                    // offered only to system account users.
                                    if (SecurityStrategy.IsSecuredType(info.Type, Application.TypesInfo))
                                    {
                                        hasNavigatePermission = PermissionHelper.HasNavigatePermission(info.Type);
                                    }
                                    else
                                    {
                                        hasNavigatePermission = os.HasCurrentUserSystemAccount();
                                    }
                                    if (hasNavigatePermission)
                                    {
                                        var viewSearchEntry = new ViewSearch(modelView);
                                        viewSearchCollection.Add(viewSearchEntry);
                                    }
                                }
                            }
                        }
                    }
                    handledViews.Add(modelView.Id);
                }
            }
            else if (navigationItems.ViewSearchType is not ViewSearchType.NavigationAndViewPermissions)
            {
                throw ElrivioNotSupportedException.Create(navigationItems.ViewSearchType);
            }
        }

        // Chooses the list view layout according to whether the current user has a system account.
        var listViewId = os.HasCurrentUserSystemAccount()
            ? @"ViewSearch_ListView_SysAdmin"
            : @"ViewSearch_ListView";
        var lv = Application.CreateListView(listViewId, viewSearchCollection, true);
        var svp = new ShowViewParameters();

        var dc = Application.CreateController<DialogController>();

        // Records the object that is current in the list when Accept is pressed; it stays null if
        // that object is not a ViewSearch.
        void OnAccepting(object? sender, DialogControllerAcceptingEventArgs e)
        {
            viewSearch = e.AcceptActionArgs.CurrentObject as ViewSearch;
        }

        // Set only when the accept action finishes, so closing or cancelling the dialog leaves it
        // false and nothing is opened.
        void OnAcceptExecuteCompleted(object? sender, ActionBaseEventArgs e)
        {
            actionCompleted = true;
        }

        // Runs when the dialog controller is disposed, as the popup closes; it unsubscribes all
        // three handlers before acting on the captured selection.
        void OnDisposed(object? sender, EventArgs e)
        {
            dc.Accepting -= OnAccepting;
            dc.Disposed -= OnDisposed;
            dc.AcceptAction.ExecuteCompleted -= OnAcceptExecuteCompleted;

            if (viewSearch is not null && actionCompleted)
            {
                try
                {
                    if (viewSearch.NavigationItem is not null)
                    {
                        // Navigation entries go through the navigation action, so opening one
                        // behaves like choosing it from the navigation menu.
                        showNavigationItemController.ShowNavigationItemAction
                            .DoExecute(viewSearch.NavigationItem.ChoiceActionItem);
                    }
                    else if (viewSearch.ModelListView is not null)
                    {
                        // A plain list view gets its own object space and collection source and
                        // opens in a new window, not in the closing popup.
                        var os = Application.CreateElrivioObjectSpace();
                        var cs = Application.CreateCollectionSource(os,
                            viewSearch.ModelListView.ModelClass.TypeInfo.Type, viewSearch.ModelListView.Id);
                        var svp = new ShowViewParameters(Application.CreateListView(viewSearch.ModelListView, cs, true))
                        {
                            TargetWindow = TargetWindow.NewWindow
                        };
                        Application.ShowViewStrategy
                            .ShowView(svp, new ShowViewSource(null, null));
                    }
                    else
                    {
                        throw new InvalidOperationException(
                            "ViewSearch object must have NavigationItem of IModelListView!");
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including the InvalidOperationException above, is rethrown with
                    // a localized message and keeps the original as its inner exception.
                    throw new InvalidOperationException(
                        LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_NavigationSearchWindowController_OpenViewFromNavigation_OpenErrorMessage,
                        ex);
                }
            }
        }

        dc.Accepting += OnAccepting;
        dc.AcceptAction.ExecuteCompleted += OnAcceptExecuteCompleted;
        dc.Disposed += OnDisposed;
        svp.CreatedView = lv;
        svp.TargetWindow = TargetWindow.NewModalWindow;
        svp.CreateAllControllers = true;
        svp.Context = TemplateContext.PopupWindow;
        // After clearing, the dialog controller is the only one passed explicitly;
        // CreateAllControllers still lets the regular controllers be created for the view.
        svp.Controllers.Clear();
        svp.Controllers.Add(dc);

        try
        {
            // Names this frame and the search action as the source; only InvalidOperationException
            // is wrapped, and other exceptions propagate unchanged.
            Application.ShowViewStrategy.ShowView(svp,
                new ShowViewSource(Frame, ViewSearchAction));
        }
        catch (System.InvalidOperationException ex)
        {
            throw new InvalidOperationException(
                LocalizationResource
                    .VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_NavigationSearchWindowController_SearchView_OpenErrorMessage,
                ex);
        }
    }
}
