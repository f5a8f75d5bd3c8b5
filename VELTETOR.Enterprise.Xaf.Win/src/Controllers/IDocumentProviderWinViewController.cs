/*
 * This code drives the document actions for views whose objects implement IDocumentProvider. It
 * creates eight actions and sets their Active and Enabled keys from the view kind, the selection,
 * permissions and the state of each document. It also carries out adding, linking, unlinking,
 * editing, opening, copying, replacing and saving documents. OnActivated decides which actions
 * appear for Document views and for IDocumentLink views, and hooks item processing in list views.
 * OnViewControlsCreated hands the frame's actions to the list editor's DMS control.
 * UpdateActionAvailability recomputes the keys for each selection, and changes made in nested
 * object spaces are committed inward and then through ObjectSpace.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.NodeGenerators;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Templates;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Win.SystemModule;
using DevExpress.ExpressApp.Win.Templates;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraReports;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DMS;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.UI.Alert;
using VELTETOR.Enterprise.UI.Dialogs;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Actions.Build;
using VELTETOR.Enterprise.Xaf.Actions.Context;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Code.DMS;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Win.Actions;
using VELTETOR.Enterprise.Xaf.Win.Code.DMS;
using VELTETOR.Enterprise.Xaf.Win.Editors;
using VELTETOR.Enterprise.Xaf.Win.Editors.DMS;
using VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Controls;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Metadata;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ListView = DevExpress.ExpressApp.ListView;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers;

/// <summary>
/// Because TargetObjectType is IDocumentProvider, the controller activates only for views whose
/// object type is that interface or implements it.
/// </summary>
public class IDocumentProviderWinViewController : ElrivioWinViewController
{
    /// <summary>
    /// Set only for list views in OnActivated. Its two events route the processing of a selected
    /// row to TryOpenDocumentOrAlert instead of the controller's own handling.
    /// </summary>
    private ElrivioListViewProcessCurrentObjectController _listViewProcessCurrentObjectController;
    /// <summary>
    /// Fetched again on each activation and may be null, so every use is guarded. It is deactivated
    /// for IDocumentLink views, and its DeleteAction is disabled while the master carries a
    /// safe-deletion date.
    /// </summary>
    private DeleteObjectsViewController _deleteObjectsViewController;

    /// <summary>
    /// Localized text used as the Enabled key that blocks adding, replacing and standard deleting
    /// while the master object has a DateSafelyDeleted value.
    /// </summary>
    internal static string MASTER_OBJECT_IS_SAFELY_DELETED => LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_DocumentManagementV2_Win_Controllers_DocumentProviderWinViewController_MASTER_OBJECT_IS_SAFELY_DELETED_MasterObjectIsSafelyDeleted;

    /// <summary>
    /// The actions are assigned only in CreateActionsCore. OnActivated, UpdateActionAvailability
    /// and the handlers use them without null checks.
    /// </summary>
    public ElrivioSingleChoiceAction AddDocumentAction { get; private set; }
    public ElrivioSimpleAction LinkDocumentAction { get; private set; }
    public ElrivioSimpleAction UnlinkDocumentAction { get; private set; }
    public ElrivioSimpleAction EditDocumentAction { get; private set; }
    public ElrivioSimpleAction OpenDocumentAction { get; private set; }
    public ElrivioSimpleAction CopyLinkAddressAction { get; private set; }
    public ElrivioSimpleAction ReplaceDocumentContentAction { get; private set; }
    public ElrivioSimpleAction SaveDocumentAsAction { get; private set; }

    public IDocumentProviderWinViewController()
    {
        TargetObjectType = typeof(IDocumentProvider);
    }

    protected override void OnActivated()
    {
        base.OnActivated();

        // A list view is nested when its collection source is a PropertyCollectionSource, that is,
        // when it shows a collection property of a master object. Any other list view is a root
        // list view, and detail views are neither.
        bool isNestedListView = IsListView(out ListView listView) && listView.CollectionSource is PropertyCollectionSource;
        bool isRootListView = !isNestedListView && IsListView();

        // Cleared only in the Document lookup list view, which keeps saved object space criteria
        // from being registered on AddDocumentAction below.
        bool eventNotHandled = true;

        _deleteObjectsViewController = Frame.GetController<DeleteObjectsViewController>();

        // For Document views, adding is allowed only in root list views, linking and unlinking
        // never, and editing only in list views.
        if (View?.ObjectTypeInfo?.Type == typeof(Document))
        {
            AddDocumentAction.Active["Root list view"] = isRootListView;
            UnlinkDocumentAction.Active["Only for IDocumentLink"] = false;
            LinkDocumentAction.Active["Only for IDocumentLink"] = false;
            EditDocumentAction.Active["Only for ListView"] = IsListView();

            // In the lookup list view, adding is allowed only when the view's OnlySingleSelect
            // metadata is true; it defaults to false. AddNewFile and AddNewWebLink then accept the
            // lookup dialog with the new document.
            if (View.Id == "Document_LookupListView")
            {
                AddDocumentAction.Active["DocumentLookupListEditor"] = View.GetMetadataValue("OnlySingleSelect", false);
                eventNotHandled = false;
            }
        }
        else if (View?.ObjectTypeInfo?.Implements<IDocumentLink>() == true)
        {
            // For IDocumentLink views, add, link and unlink appear only when the list is nested
            // under a master object.
            AddDocumentAction.Active["Nested list view"] = isNestedListView;
            LinkDocumentAction.Active["Nested list view"] = isNestedListView;
            UnlinkDocumentAction.Active["Nested list view"] = isNestedListView;

            // Unlinking replaces the standard delete here, so the delete controller is switched
            // off for IDocumentLink views whether they are nested or not.
            if (_deleteObjectsViewController != null)
            {
                // Active: false - always for IDocumentLink
                _deleteObjectsViewController.Active["IDocumentLink has custom delete by UnlinkDocumentAction"] = false;
            }
        }
        else
        {
            // LinkDocumentAction is not touched here. UpdateActionAvailability still hides it
            // whenever no master object is found.
            AddDocumentAction.Active["Active only for Document or DocumentLink"] = false;
            UnlinkDocumentAction.Active["Active only for DocumentLink"] = false;
        }

        // Casting the Active list to bool combines all its keys. Criteria are registered only when
        // every key allows the action and the lookup case above did not apply.
        if ((bool)AddDocumentAction.Active && eventNotHandled)
        {
            AddDocumentAction.RegisterSavedObjectSpaceCriteria();
        }

        if (IsListView())
        {
            // Taken only for list views, because only they process a selected item on activation.
            _listViewProcessCurrentObjectController = Frame.GetController<ElrivioListViewProcessCurrentObjectController>();

            if (_listViewProcessCurrentObjectController != null)
            {
                _listViewProcessCurrentObjectController.CustomProcessSelectedItem += ListViewProcessCurrentObjectController_CustomProcessSelectedItem;
                _listViewProcessCurrentObjectController.CustomHandleProcessSelectedItem += ListViewProcessCurrentObjectController_CustomHandleProcessSelectedItem;
            }
        }

        // Every action of any other controller in the frame is hidden unless DmsListViewControl
        // reports that controller as supported for the current nesting.
        foreach (Controller controller in Frame.Controllers)
        {
            if (controller.Actions?.Count > 0 && !DmsListViewControl.IsSupportedControllerForXafActions(controller, isNestedListView))
            {
                foreach (ActionBase action in controller.Actions)
                {
                    action.Active["Active for IDocumentProvider"] = false;
                }
            }
        }
    }

    protected override void OnViewControlsCreated()
    {
        base.OnViewControlsCreated();

        // Nesting is computed again here. listView stays null for detail views, and they get
        // nothing from this method.
        bool isNestedListView = IsListView(out ListView listView) && listView.CollectionSource is PropertyCollectionSource;

        if (listView is not null)
        {
            if (isNestedListView)
            {
                if (listView.ObjectTypeInfo is not null && listView.ObjectTypeInfo.Implements<IDocumentLink>())
                {
                    // The property pattern requires both the editor type and an already created
                    // DMS control. Nested link lists pass true and root document lists pass false,
                    // the same nesting value that OnActivated gives to
                    // IsSupportedControllerForXafActions.
                    if (listView.Editor is DocumentLinkListEditor { DmsControl: not null } documentLinkListEditor)
                    {
                        documentLinkListEditor.DmsControl.InitXafActionsFromFrame(base.Frame, true);
                        return;
                    }
                }
            }
            else
            {
                if (listView.Editor is DocumentListEditor { DmsControl: not null } documentListEditor)
                {
                    // Only single select.
                    if (listView.GetMetadataValue("OnlySingleSelect", false))
                    {
                        // Single selection is switched on before the frame's actions are handed to
                        // the control.
                        documentListEditor.DmsControl.SetSingleSelection();
                    }

                    documentListEditor.DmsControl.InitXafActionsFromFrame(base.Frame, false);
                }
            }
        }
    }

    protected override void CreateActionsCore(XafActionFactory factory)
    {
        base.CreateActionsCore(factory);

        // Both items are operations. With DefaultItemMode.FirstActiveItem, clicking the main
        // button runs the first active item, NewFile. AddDocumentActionOnExecute dispatches on the
        // item id.
        AddDocumentAction = factory.CreateSingleChoiceAction("AddDocumentAction", SecurityMode.Off)
            .SetCategory("ObjectsManipulation")
            .WithoutWaitForm()
            .SetItemType(SingleChoiceActionItemType.ItemIsOperation)
            .SetDefaultItemMode(DefaultItemMode.FirstActiveItem)
            .SetPaintStyle(ActionItemPaintStyle.CaptionAndImage)
            .WithoutSavedObjectSpaceCriteria()
            .AddItem("NewFile", "New File", null, false, "Action_AddDocumentAction_NewFile", false)
            .AddItem("NewWebLink", "New Web Link", null, false, "Action_AddDocumentAction_NewWebLink", false)
            .OnExecute(AddDocumentActionOnExecute)
            .Build();

        // Shown in nested frames only. The execute handler opens the document chooser and links
        // the chosen documents to the master.
        LinkDocumentAction = factory.CreateSimpleAction(nameof(LinkDocumentAction), SecurityMode.Off)
            .WithoutWaitForm()
            .SetCategory("ObjectsManipulation")
            .SetNesting(Nesting.Nested)
            .SetImageName("Action_LinkUnlink_Link")
            .OnExecute(LinkDocumentActionOnExecute)
            .Build();

        // OnExecuting asks for confirmation first and can cancel. OnExecute then deletes the
        // selected links.
        UnlinkDocumentAction = factory.CreateSimpleAction(nameof(UnlinkDocumentAction), SecurityMode.Off)
            .SetCategory("ObjectsManipulation")
            .SetNesting(Nesting.Nested)
            .SetImageName("Action_LinkUnlink_Unlink")
            .SetMultipleSelectionDependency()
            .OnExecute(UnlinkDocumentActionOnExecute)
            .OnExecuting(UnlinkDocumentActionOnExecuting)
            .Build();

        EditDocumentAction = factory.CreateSimpleAction(nameof(EditDocumentAction), SecurityMode.Off)
            .SetCategory("ObjectsManipulation")
            .SetImageName("Action_Open")
            .SetSingleSelectionDependency()
            .WithoutSavedObjectSpaceCriteria()
            .OnExecute(EditDocumentActionOnExecute)
            .Build();

        // The only action built with SecurityMode.AllAccessPermissions and restricted to list
        // views. UpdateActionAvailability gates it separately on write permission to the selected
        // documents.
        ReplaceDocumentContentAction = factory.CreateSimpleAction(nameof(ReplaceDocumentContentAction), SecurityMode.AllAccessPermissions)
            .SetCategory("ObjectsManipulation")
            .WithoutWaitForm()
            .SetSingleSelectionDependency()
            .SetTargetViewType(ViewType.ListView)
            .OnExecute(ReplaceDocumentContentActionOnExecute)
            .Build();

        OpenDocumentAction = factory.CreateSimpleAction(nameof(OpenDocumentAction), SecurityMode.Off)
            .SetCategory("Edit")
            .SetSingleSelectionDependency()
            .WithoutSavedObjectSpaceCriteria()
            .OnExecute(OpenDocumentActionOnExecute)
            .Build();

        CopyLinkAddressAction = factory.CreateSimpleAction(nameof(CopyLinkAddressAction), SecurityMode.Off)
            .SetCategory("Edit")
            .SetSingleSelectionDependency()
            .WithoutSavedObjectSpaceCriteria()
            .OnExecute(CopyLinkAddressActionOnExecute)
            .Build();

        // OnExecute stores the target folder in the context metadata, and OnExecuted reads it to
        // offer an Open Folder alert. If no metadata is stored, nothing was saved and no alert
        // appears.
        SaveDocumentAsAction = factory.CreateSimpleAction(nameof(SaveDocumentAsAction), SecurityMode.Off)
            .SetCaption("Save as")
            .SetMultipleSelectionDependency()
            .WithoutSavedObjectSpaceCriteria()
            .OnExecute(SaveDocumentAsActionOnExecute)
            .OnExecuted(SaveDocumentAsActionOnExecuted)
            .Build();
    }

    /// <summary>
    /// Uses two nested levels. The chooser's documents live in the outer nested space, links are
    /// created in an inner space made from it, and the commits then run inner, outer and
    /// ObjectSpace. If the user picks nothing (null or empty result), nothing is committed and the
    /// using disposes the space.
    /// </summary>
    private void LinkDocumentActionOnExecute(SimpleExecuteContext context)
    {
        using IElrivioNestedObjectSpace nonModifiedObjectSpace = ObjectSpace.CreateNestedObjectSpace();

        var documents = DmsXafHelperWin.OpenDocumentChooser(nonModifiedObjectSpace, Application, false, Frame, LinkDocumentAction);

        if (documents?.Length > 0)
        {
            // The master is resolved in the outer nested space, so GetObject can move it and the
            // chosen documents into the inner space. LinkDocument then works on objects of one
            // session.
            var masterObject = View.FindMasterObjectFromNestedListView(nonModifiedObjectSpace) as IDocumentsSupported;

            using (IElrivioNestedObjectSpace modifiedObjectSpace = nonModifiedObjectSpace.CreateNestedObjectSpace())
            {
                var remoteMasterObject = modifiedObjectSpace.GetObject(masterObject);

                foreach (var document in documents)
                {
                    var remoteDocument = modifiedObjectSpace.GetObject(document);
                    remoteMasterObject.LinkDocument(remoteDocument);
                }

                modifiedObjectSpace.CommitChanges();
            }

            nonModifiedObjectSpace.CommitChanges();
            ObjectSpace.CommitChanges();
            View.RefreshDataSource();
        }
    }

    /// <summary>
    /// Every state key is reset to true first, and then the keys that apply to the current
    /// selection and master are cleared. This all happens between BeginUpdate and EndUpdate, so
    /// each action's changes are applied together at the end.
    /// </summary>
    protected override void UpdateActionAvailability(ChangeActionAvailabilityInvoker changeInvoker)
    {
        base.UpdateActionAvailability(changeInvoker);

        var masterObject = View.FindMasterObjectFromNestedListView() as IDocumentsSupported;
        // Stays null when the master does not implement IBaseSafeDeleting, and then the
        // safe-deletion keys at the end are left untouched. Otherwise it is true exactly when
        // DateSafelyDeleted has a value.
        bool? isMasterObjectNotDeleted = null;

        if (masterObject is IBaseSafeDeleting masterDeletable)
        {
            isMasterObjectNotDeleted = masterDeletable.DateSafelyDeleted.HasValue;
        }

        // Null entries are dropped, so the Length checks below count only real providers.
        IDocumentProvider[] documentProviders = GetSelectedObjects<IDocumentProvider>()
            .Where(x => x != null).ToArray();

        // True for zero or several providers, or for a single provider whose document is a link.
        // For example, two file documents give true, one file document gives false, and one web
        // link gives true. The copy-link and replace-content keys near the end use this value in
        // opposite directions.
        bool isDocumentProviderStaticLink = documentProviders.Length != 1 || documentProviders[0]?.ProvidedDocument?.IsLink == true;

        try
        {
            CopyLinkAddressAction.BeginUpdate();
            ReplaceDocumentContentAction.BeginUpdate();
            OpenDocumentAction.BeginUpdate();
            SaveDocumentAsAction.BeginUpdate();
            EditDocumentAction.BeginUpdate();
            AddDocumentAction.BeginUpdate();
            LinkDocumentAction.BeginUpdate();
            UnlinkDocumentAction.BeginUpdate();

            // These localized texts serve as Enabled and Active keys. TryOpenDocumentOrAlert later
            // turns the disabled keys back into warning text.
            var uploadedKey = LocalizationResource.DocumentIsNotUploadedYet;
            var deletedKey = LocalizationResource.DocumentIsDeleted;
            var hasAssignedDocument = LocalizationResource.RecordDoesNotHaveADocument;
            var hasLinkAddress = LocalizationResource.DocumentHasEmptyLink;
            var isDocumentLink = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_DocumentManagementV2_Win_Controllers_DocumentProviderWinViewController_OnActivated_Document_is_link;
            var noPermissionKey = ActionManager.INSUFFICIENT_PERMISSIONS;
            var masterObjectIsEmptyString = "Master object is empty!";

            // Enabled and Active keep their values between calls. Resetting each key to true first
            // stops a restriction left by a previous selection from remaining in force.
            OpenDocumentAction.Enabled[uploadedKey] = true;
            OpenDocumentAction.Enabled[deletedKey] = true;
            OpenDocumentAction.Enabled[hasLinkAddress] = true;
            OpenDocumentAction.Enabled[hasAssignedDocument] = true;
            OpenDocumentAction.Active[noPermissionKey] = true;

            ReplaceDocumentContentAction.Enabled[deletedKey] = true;
            ReplaceDocumentContentAction.Enabled[hasAssignedDocument] = true;
            ReplaceDocumentContentAction.Active[noPermissionKey] = true;

            CopyLinkAddressAction.Enabled[hasLinkAddress] = true;
            CopyLinkAddressAction.Active[noPermissionKey] = true;

            SaveDocumentAsAction.Enabled[isDocumentLink] = true;
            SaveDocumentAsAction.Enabled[uploadedKey] = true;
            SaveDocumentAsAction.Enabled[deletedKey] = true;
            SaveDocumentAsAction.Enabled[hasAssignedDocument] = true;
            SaveDocumentAsAction.Active[noPermissionKey] = true;

            EditDocumentAction.Enabled[hasAssignedDocument] = true;
            EditDocumentAction.Enabled[deletedKey] = true;
            EditDocumentAction.Active[noPermissionKey] = true;

            // Read access needs access to each provider and, when it has one, to its document.
            // Write access needs access only to the documents. An empty selection passes both
            // checks.
            bool hasReadPermission = documentProviders.Length == 0 || documentProviders.All(x
                => PermissionHelper.HasReadPermission(ObjectSpace, (IElrivioObject)x) && (x.ProvidedDocument == null || PermissionHelper.HasReadPermission(ObjectSpace, (IElrivioObject)x.ProvidedDocument)));

            bool hasWritePermission = documentProviders.Length == 0 || documentProviders.All(x
                => x.ProvidedDocument == null || PermissionHelper.HasWritePermission(ObjectSpace, x.ProvidedDocument));

            // When there is no master (root list or detail view), no master restriction applies.
            bool masterObjectHasWritePermission = masterObject == null || PermissionHelper.HasWritePermission(ObjectSpace, masterObject);

            // Add and link need AllowNew, unlink needs AllowDelete, and all three need write
            // access to the master.
            AddDocumentAction.Active[noPermissionKey] = View.AllowNew && masterObjectHasWritePermission;
            LinkDocumentAction.Active[noPermissionKey] = View.AllowNew && masterObjectHasWritePermission;
            UnlinkDocumentAction.Active[noPermissionKey] = View.AllowDelete && masterObjectHasWritePermission;
            SaveDocumentAsAction.Active[noPermissionKey] = hasReadPermission;
            CopyLinkAddressAction.Active[noPermissionKey] = hasReadPermission;
            OpenDocumentAction.Active[noPermissionKey] = hasReadPermission;
            ReplaceDocumentContentAction.Active[noPermissionKey] = hasWritePermission;

            // Only document product for IDocumentLinkList
            if (View?.ObjectTypeInfo != null && View.ObjectTypeInfo.Implements<IDocumentLink>())
            {
                // Adding in an IDocumentLink view requires a master. Document views may add
                // without one.
                AddDocumentAction.Active[masterObjectIsEmptyString] = masterObject != null;
            }

            // Link and unlink always require a master, so they stay hidden in root list views and
            // detail views.
            LinkDocumentAction.Active[masterObjectIsEmptyString] = masterObject != null;
            UnlinkDocumentAction.Active[masterObjectIsEmptyString] = masterObject != null;

            // The Active list converts to true only if every key, including the ones just set, is
            // true.
            if (UnlinkDocumentAction.Active)
            {
                var unlinkKey = LocalizationResource.RelatedDocumentCannotBeUnlinked;

                // Unlink is enabled for an empty selection, or when every selected item is an
                // IDocumentLink whose OriginObjectId equals the master's Guid and whose
                // OriginObjectType equals the master's business model type. A selected link from
                // another origin disables it. If the master is not an IGuidIdentifiedObject, any
                // non-empty selection disables it.
                UnlinkDocumentAction.Enabled[unlinkKey] = documentProviders.Length == 0 || (masterObject is IGuidIdentifiedObject masterIdentifiedObject
                    && documentProviders.All(x => x is IDocumentLink)
                    && documentProviders.OfType<IDocumentLink>().All(x => x.OriginObjectId == masterIdentifiedObject.Guid
                        && x.OriginObjectType == (masterObject as global::VELTETOR.Enterprise.Xpo.IElrivioObject).ToBusinessModelType()));
            }

            // Save as is disabled if any selected provider has a link, a document not yet
            // uploaded, a deleted document or no document. One such item blocks the whole
            // selection.
            if (documentProviders.Length > 0)
            {
                if (documentProviders.Any(x => x.ProvidedDocument != null && x.ProvidedDocument.IsLink))
                {
                    SaveDocumentAsAction.Enabled[isDocumentLink] = false;
                }

                if (documentProviders.Any(x => x.ProvidedDocument != null && !x.ProvidedDocument.IsUploaded))
                {
                    SaveDocumentAsAction.Enabled[uploadedKey] = false;
                }

                if (documentProviders.Any(x => x.ProvidedDocument != null && x.ProvidedDocument.IsDeleted))
                {
                    SaveDocumentAsAction.Enabled[LocalizationResource.DocumentIsDeleted] = false;
                }

                if (documentProviders.Any(x => x.ProvidedDocument == null))
                {
                    SaveDocumentAsAction.Enabled[hasAssignedDocument] = false;
                }
            }

            // Rules for a single item only. With zero or several items, these keys keep the true
            // value from the reset.
            if (documentProviders.Length == 1)
            {
                var provider = documentProviders[0];

                if (provider != null)
                {
                    // A provider without a document can't be opened, edited or replaced.
                    if (provider.ProvidedDocument == null)
                    {
                        ReplaceDocumentContentAction.Enabled[hasAssignedDocument] = false;
                        OpenDocumentAction.Enabled[hasAssignedDocument] = false;
                        EditDocumentAction.Enabled[hasAssignedDocument] = false;
                    }
                    else
                    {
                        // Opening needs a document that is uploaded and not deleted. Editing and
                        // replacing need only a document that is not deleted.
                        OpenDocumentAction.Enabled[uploadedKey] = provider.ProvidedDocument.IsUploaded;
                        OpenDocumentAction.Enabled[deletedKey] = !provider.ProvidedDocument.IsDeleted;
                        EditDocumentAction.Enabled[deletedKey] = !provider.ProvidedDocument.IsDeleted;
                        ReplaceDocumentContentAction.Enabled[deletedKey] = !provider.ProvidedDocument.IsDeleted;

                        if (provider.ProvidedDocument.IsLink)
                        {
                            // Checked only for links. For a file document this key stays true, and
                            // the not-link key below disables copying instead.
                            CopyLinkAddressAction.Enabled[hasLinkAddress] = !string.IsNullOrWhiteSpace(provider.ProvidedDocument.Url);
                        }
                    }
                }
            }

            // One file document disables copy and enables replace. One link enables copy and
            // disables replace. Several or no providers enable copy under this key and disable
            // replace.
            CopyLinkAddressAction.Enabled.SetItemValue(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_DocumentManagementV2_Win_Controllers_DocumentProviderWinViewController_OnActivated_Document_is_not_link, isDocumentProviderStaticLink);
            ReplaceDocumentContentAction.Enabled.SetItemValue(isDocumentLink, !isDocumentProviderStaticLink);

            var openDocumentIsBinWarningMessage = LocalizationResource.TheFileWithADatExtensionCannotBeOpened;
            // Blocks opening a single document whose Name ends with .dat; the check is
            // case-sensitive. A null document or name leaves the action enabled under this key.
            OpenDocumentAction.Enabled[openDocumentIsBinWarningMessage] = documentProviders.Length != 1 || documentProviders[0].ProvidedDocument?.Name?.EndsWith(".dat") != true;

            // Applies only when the master tracks safe deletion. If DateSafelyDeleted has a value,
            // adding, replacing and the standard delete are disabled.
            if (isMasterObjectNotDeleted != null)
            {
                AddDocumentAction.Enabled[MASTER_OBJECT_IS_SAFELY_DELETED] = !isMasterObjectNotDeleted.Value;
                ReplaceDocumentContentAction.Enabled[MASTER_OBJECT_IS_SAFELY_DELETED] = !isMasterObjectNotDeleted.Value;

                if (_deleteObjectsViewController != null)
                {
                    _deleteObjectsViewController.DeleteAction.Enabled[MASTER_OBJECT_IS_SAFELY_DELETED] = !isMasterObjectNotDeleted.Value;
                }
            }
        }
        finally
        {
            // Every BeginUpdate above is matched here, even if a permission check throws.
            AddDocumentAction.EndUpdate();
            EditDocumentAction.EndUpdate();
            SaveDocumentAsAction.EndUpdate();
            OpenDocumentAction.EndUpdate();
            ReplaceDocumentContentAction.EndUpdate();
            CopyLinkAddressAction.EndUpdate();
            LinkDocumentAction.EndUpdate();
            UnlinkDocumentAction.EndUpdate();
        }
    }

    /// <summary>
    /// Deletes the selected DocumentLink objects in a nested space and commits through to
    /// ObjectSpace. Only the links are passed to Delete. The wait form is hidden in finally,
    /// including on failure.
    /// </summary>
    private void UnlinkDocumentActionOnExecute(SimpleExecuteContext context)
    {
        try
        {
            Application.ShowWaitForm();

            using IElrivioNestedObjectSpace nonModifiedObjectSpace = ObjectSpace.CreateNestedObjectSpace();

            var documents = context.GetSelectedObjects<DocumentLink>(nonModifiedObjectSpace).ToList();

            nonModifiedObjectSpace.Delete(documents);
            nonModifiedObjectSpace.CommitChanges();

            ObjectSpace.CommitChanges();
            View.RefreshDataSource();
        }
        finally
        {
            Application.HideWaitForm();
        }
    }

    private void UnlinkDocumentActionOnExecuting(SimpleExecutingContext context)
    {
        // Any answer other than Yes cancels, so closing the dialog also keeps the links.
        context.Cancel = !(XafConfirmationHelper.AskConfirmationToUnlinkSelectedObjects(this) == GeneralDialogResult.Yes);
    }

    /// <summary>
    /// The document's detail view gets a new object space from Application, so edits there are
    /// committed apart from this view's ObjectSpace. Both null checks run before any view is
    /// created.
    /// </summary>
    private void EditDocumentActionOnExecute(SimpleExecuteContext context)
    {
        var currentObjectSpace = Application.CreateObjectSpace();
        var provider = GetCurrentObject<IDocumentProvider>(currentObjectSpace);
        ElrivioArgumentException.ThrowIfNull(provider, nameof(provider));
        ElrivioArgumentException.ThrowIfNull(provider.ProvidedDocument, $"{nameof(provider)}.{nameof(provider.ProvidedDocument)}");
        ShowViewParameters showViewParameters = new ShowViewParameters(Application.CreateDetailView(currentObjectSpace, provider.ProvidedDocument));
        Application.ShowViewStrategy.ShowView(showViewParameters, new ShowViewSource(this.Frame, EditDocumentAction));
    }

    private void AddDocumentActionOnExecute(SingleChoiceExecuteContext context)
    {
        // In the lookup list view, only a single file can be chosen, and the end step accepts the
        // dialog instead of refreshing the view.
        bool isDocumentLookup = View.Id == "Document_LookupListView";

        if (context.IsSelected("NewFile"))
        {
            AddNewFile(context, isDocumentLookup);
        }
        else if (context.IsSelected("NewWebLink"))
        {
            AddNewWebLink(context, isDocumentLookup);
        }
    }

    private void AddNewFile(SingleChoiceExecuteContext context, bool isDocumentLookup)
    {
        // In lookup mode the single path is wrapped in a one-element array. A cancelled dialog
        // gives null or an empty array, and then nothing happens.
        var filePaths = isDocumentLookup
            ? DocumentUtils.OpenSingleSelectFileDialog()?.ToEnumerable()?.ToArray()
            : DocumentUtils.OpenMultiSelectFileDialog();

        if (filePaths?.Length > 0)
        {
            try
            {
                Document[] result = null;

                Application.ShowWaitForm();

                var masterObject = View.FindMasterObjectFromNestedListView() as IDocumentsSupported;

                // IDocumentLink views can't create documents without a master. Document views may
                // go on with a null master.
                if (View.ObjectTypeInfo.Implements<IDocumentLink>() && masterObject == null)
                {
                    throw new InvalidOperationException($"Master object for {nameof(DocumentLink)} was not found!");
                }

                using (var nestedObjectSpace = ObjectSpace.CreateNestedObjectSpace())
                {
                    // Documents are created and committed in the nested space and then mapped into
                    // ObjectSpace. ObjectSpace is committed only when at least one document came
                    // back.
                    masterObject = nestedObjectSpace.GetObject(masterObject);
                    var documents = DmsXafHelperWin.CreateDocuments(filePaths, Application, nestedObjectSpace, masterObject);
                    nestedObjectSpace.CommitChanges();

                    if (documents?.Length > 0)
                    {
                        result = documents.Select(x => ObjectSpace.GetObject(x)).ToArray();
                    }
                }

                if (result?.Length > 0)
                {
                    ObjectSpace.CommitChanges();

                    if (result.Length == 1)
                    {
                        // LastDocumentCreated is stored only when exactly one document was
                        // created.
                        View.SetMetadataValue("LastDocumentCreated", result[0]);
                    }

                    if (isDocumentLookup)
                    {
                        // Clearing every Enabled key forces the lookup dialog's accept action on,
                        // so it accepts the new document at once.
                        DialogController dialogController = Frame.GetController<DialogController>();
                        dialogController.AcceptAction.Enabled.Clear();
                        dialogController.AcceptAction.DoExecute();
                    }
                    else
                    {
                        View.RefreshDataSource();
                    }
                }
            }
            finally
            {
                Application.HideWaitForm();
            }
        }
    }

    /// <summary>
    /// Shows a modal NewLinkDialog. Its Accepting handler validates the input, creates the link
    /// document, links it to the master in an inner space, and commits up to ObjectSpace, storing
    /// the result in the captured document variable. The check after ShowView finds a document only
    /// if Accepting has already run; after a cancel, document stays null and nothing further is
    /// committed.
    /// </summary>
    private void AddNewWebLink(SingleChoiceExecuteContext context, bool isDocumentLookup)
    {
        NewLinkDialog popupNewLinkDialog;
        IDocumentsSupported masterObject;
        Document document = null;

        using (var nestedObjectSpace = ObjectSpace.CreateNestedObjectSpace())
        {
            masterObject = View.FindMasterObjectFromNestedListView(nestedObjectSpace) as IDocumentsSupported;

            if (View.ObjectTypeInfo.Implements<IDocumentLink>() && masterObject == null)
            {
                throw new InvalidOperationException($"Master object for {nameof(DocumentLink)} was not found!");
            }

            popupNewLinkDialog = nestedObjectSpace.CreateObject<NewLinkDialog>();
            DetailView detailView = Application.CreateDetailView(nestedObjectSpace, popupNewLinkDialog);
            DialogController dialogController = Application.CreateController<DialogController>();

            dialogController.Accepting += (sender, e) =>
            {
                // The dialog object is validated against the Save context before the link is
                // created.
                nestedObjectSpace.ElrivioUnitOfWork.ValidateTargetObjects(popupNewLinkDialog.ToEnumerable<NewLinkDialog>(), "Save", true, true, true);

                using (var dialogObjectSpace = nestedObjectSpace.CreateNestedObjectSpace())
                {
                    var nestedMasterObject = dialogObjectSpace.GetObject(masterObject);

                    document = DocumentManager.CreateLink(dialogObjectSpace.ElrivioSession, popupNewLinkDialog.TargetLink, popupNewLinkDialog.Name);

                    // The null-conditional call means that, in a Document view without a master,
                    // the link document is created but not linked.
                    nestedMasterObject?.LinkDocument(document);
                    dialogObjectSpace.CommitChanges();

                    // document is mapped again at each level (inner, nested, then ObjectSpace), so
                    // its final value belongs to the view's object space.
                    document = nestedObjectSpace.GetObject(document);
                }

                nestedObjectSpace.CommitChanges();
                document = ObjectSpace.GetObject(document);
            };

            ShowViewParameters showViewParameter = new(detailView);
            showViewParameter.Controllers.Add(dialogController);
            showViewParameter.TargetWindow = TargetWindow.NewModalWindow;
            Application.ShowViewStrategy.ShowView(showViewParameter, new ShowViewSource(Frame, AddDocumentAction));
        }

        // This mirrors the file path: commit, remember the document, then accept the lookup dialog
        // or refresh the view.
        if (document != null)
        {
            ObjectSpace.CommitChanges();
            View.SetMetadataValue("LastDocumentCreated", document);

            if (isDocumentLookup)
            {
                DialogController dialogController = Frame.GetController<DialogController>();
                dialogController.AcceptAction.Enabled.Clear();
                dialogController.AcceptAction.DoExecute();
            }
            else
            {
                View.RefreshDataSource();
            }
        }
    }

    private void CopyLinkAddressActionOnExecute(SimpleExecuteContext context)
    {
        // Throws instead of copying when the document is not a link. UpdateActionAvailability
        // already disables the action for file documents and empty URLs.
        var provider = GetCurrentObject<IDocumentProvider>();

        if (provider.ProvidedDocument?.IsLink != true)
        {
            throw new InvalidOperationException($"Document is not link!");
        }

        Clipboard.SetText(provider.ProvidedDocument.Url);
        Application.ShowAlertSuccess(LocalizationResource.DocumentLinkWasCoppiedToTheClipboard);
    }

    /// <summary>
    /// The provider is loaded in a nested space, and missing or link documents are rejected before
    /// a file is asked for. A cancelled file dialog returns before any commit, and the using
    /// disposes the nested space. Otherwise the content is replaced and committed through to
    /// ObjectSpace, and ObjectSpace is refreshed so the view reloads the changed document.
    /// </summary>
    private void ReplaceDocumentContentActionOnExecute(SimpleExecuteContext context)
    {
        using (var nestedObjectSpace = ObjectSpace.CreateNestedObjectSpace())
        {
            var provider = GetCurrentObject<IDocumentProvider>(nestedObjectSpace);
            ElrivioInvalidOperationException.ThrowIfNull(provider.ProvidedDocument, "assignation.ProvidedDocument");

            if (provider.ProvidedDocument.IsLink)
            {
                throw new InvalidOperationException("Document is Link!");
            }

            string filePath = DocumentUtils.OpenSingleSelectFileDialog();
            if (string.IsNullOrWhiteSpace(filePath)) return;
            DocumentManager.ReplaceContent(provider.ProvidedDocument, filePath);
            nestedObjectSpace.CommitChanges();
        }

        ObjectSpace.CommitChanges();
        ObjectSpace.Refresh();
        Application.ShowAlertSuccess(LocalizationResource.DocumentContentWasReplacedSucessfully);
    }


    private void OpenDocumentActionOnExecute(SimpleExecuteContext context)
    {
        // Opening is delegated to DmsXafHelperWin. When a row is processed, TryOpenDocumentOrAlert
        // checks availability before this runs.
        var provider = GetCurrentObject<IDocumentProvider>();
        DmsXafHelperWin.OpenDocument(provider, Application);
    }

    /// <summary>
    /// In Document_LookupListView with a dialog, it only accepts the dialog, and only when the
    /// accept action is enabled. Elsewhere, if OpenDocumentAction is disabled, it shows one warning
    /// for each false key that WinActionManager translates to non-empty text. Otherwise it runs the
    /// action.
    /// </summary>
    private void TryOpenDocumentOrAlert()
    {
        if (IsListView(out ListView listView) && listView.Id == "Document_LookupListView")
        {
            // Dialog for DocumentLookupListPropertyEditor
            if (Frame.GetController<DialogController>() is DialogController dialogController)
            {
                if (dialogController.AcceptAction.Enabled)
                {
                    dialogController.AcceptAction.DoExecute();
                }

                // Returns even when accepting is disabled, so processing a row in the lookup never
                // opens a document.
                return;
            }
        }

        if (OpenDocumentAction.Enabled == false)
        {
            // The combined Enabled value is false when any key is false. Each key is checked so
            // that every reason gets its own warning.
            foreach (var disabledItemKey in OpenDocumentAction.Enabled.GetKeys())
            {
                if (OpenDocumentAction.Enabled[disabledItemKey] == false)
                {
                    var disabledAlert = WinActionManager.GetDisabledKeyTranslation(disabledItemKey);

                    if (!string.IsNullOrWhiteSpace(disabledAlert))
                    {
                        Application.ShowAlertWarning(disabledAlert, OpenDocumentAction.Caption, false);
                    }
                }
            }

            return;
        }

        OpenDocumentAction.DoExecute();
    }

    private void ListViewProcessCurrentObjectController_CustomProcessSelectedItem(object sender, CustomProcessListViewSelectedItemEventArgs e)
    {
        // Marking the event handled skips the controller's own processing, so only
        // TryOpenDocumentOrAlert runs.
        e.Handled = true;
        TryOpenDocumentOrAlert();
    }

    private void ListViewProcessCurrentObjectController_CustomHandleProcessSelectedItem(object sender, HandledEventArgs e)
    {
        // Same routing for the second event, so both ways of processing a row behave alike.
        e.Handled = true;
        TryOpenDocumentOrAlert();
    }

    /// <summary>
    /// Distinct non-link documents are collected by Guid, so two providers of the same document
    /// produce one file. One document uses a save-file dialog, and several use a folder dialog. The
    /// wait form is hidden while a dialog is open and shown again for copying.
    /// </summary>
    private void SaveDocumentAsActionOnExecute(SimpleExecuteContext context)
    {
        var documents = GetSelectedObjects<IDocumentProvider>()
            .Where(x => x.ProvidedDocument != null && !x.ProvidedDocument.IsLink)
            .Select(x => x.ProvidedDocument).DistinctBy(x => x.Guid)
            .ToArray();

        if (documents.Length == 1)
        {
            var document = documents[0];
            using var saveFileDialog = Application.CreateSaveFileDialog();
            saveFileDialog.FileName = document.FileName;
            Application.HideWaitForm();
            if ((saveFileDialog.ShowDialog() == GeneralDialogResult.OK) && (saveFileDialog.FileName != null))
            {
                Application.ShowWaitForm();
                // The bytes are read from the local file path that FindOrCreateMetadata returns
                // for the document.
                var content = File.ReadAllBytes(document.FindOrCreateMetadata(Application).LocalFilePath);
                File.WriteAllBytes(saveFileDialog.FileName, content);

                var directoryPath = Path.GetDirectoryName(saveFileDialog.FileName);
                // DirectoryPath is set only after a successful write, and it is what triggers the
                // alert in SaveDocumentAsActionOnExecuted.
                context.SetMetadataValue("DirectoryPath", directoryPath);
            }
        }
        else if (documents.Length > 1)
        {
            using var fbd = Application.CreateFolderBrowserDialog();
            Application.HideWaitForm();
            // The folder must exist. Otherwise nothing is written and no metadata is set.
            if ((fbd.ShowDialog() == GeneralDialogResult.OK) && (fbd.SelectedPath != null) && Directory.Exists(fbd.SelectedPath))
            {
                Application.ShowWaitForm();
                foreach (var document in documents)
                {
                    var content = File.ReadAllBytes(document.FindOrCreateMetadata(Application).LocalFilePath);
                    // Each file is written under its FileName in the chosen folder.
                    // File.WriteAllBytes overwrites a file that already exists with that name.
                    File.WriteAllBytes(Path.Combine(fbd.SelectedPath, document.FileName), content);
                }

                context.SetMetadataValue("DirectoryPath", fbd.SelectedPath);
            }
        }
    }

    private void SaveDocumentAsActionOnExecuted(SimpleExecutedContext context)
    {
        // The alert's Open Folder button opens the saved directory through the shell.
        if (context.TryGetMetadataValue("DirectoryPath", out string directoryPath))
        {
            var header = LocalizationResource.SaveAs;
            var message = LocalizationResource.TheFileWasSavedSuccessfully;
            var buttonText = LocalizationResource.OpenFolder;

            var alertInfo = new ElrivioAlertInfo(header, message);
            alertInfo.Buttons.Add(new ElrivioAlertButton(buttonText, "Action_Open_Object", () =>
            {
                ProcessUtils.StartWithShell(directoryPath);
            }, false));

            Application.ShowAlert(alertInfo, true);
        }
    }
}
