/*
 * Adds list-view features for the Windows client: stored views, list editor switching, font size
 * steps, filter clearing, grid-like commands, multi-record editing, focused-row colouring and
 * custom unbound columns. OnActivated picks the actions that suit the current editor and
 * subscribes to editor, docking and grouping events. OnViewControlsCreated finishes the set-up
 * that needs controls, and OnDeactivated removes the subscriptions and disposes the
 * FontSizeChanger. The StoredViewControllerHandler must be built in OnActivated before
 * OnViewControlsCreated calls ExecuteOnCreated on it. Multi edit shows the first selected object
 * in a popup, disables editors that cannot be set for every selected record, then copies each
 * changed property to the other selected objects and commits.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Win.SystemModule;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.Metadata.Helpers;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Code.StoredObjects;
using VELTETOR.Enterprise.Xaf.Modules;
using VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings;
using VELTETOR.Enterprise.Xaf.Win.Code;
using VELTETOR.Enterprise.Xaf.Win.Code.Docking;
using VELTETOR.Enterprise.Xaf.Win.Code.Pivot;
using VELTETOR.Enterprise.Xaf.Win.Code.StoredObjects;
using VELTETOR.Enterprise.Xaf.Win.Editors;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Metadata;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using VELTETOR.Enterprise.BusinessModelling.ObjectLocking;
using VELTETOR.Enterprise.Xaf.Win.Code.Layout;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Xaf.Code.CustomProperties;
using DevExpress.ExpressApp.Security;
using VELTETOR.Enterprise.Persistent.Impl;
using DevExpress.XtraEditors;
using DevExpress.Data;
using System.Windows.Forms;
using VELTETOR.Enterprise.Persistent.Impl.Security;
using VELTETOR.Enterprise.Xaf.Editors;
using VELTETOR.Enterprise.Xaf.Win.Editors.Grid;
using VELTETOR.Enterprise.Xaf.Win.Editors.Grid.Unbound;
using DevExpress.ExpressApp.PivotGrid.Win;
using DevExpress.XtraPivotGrid;
using DevExpress.ExpressApp.PivotGrid;
using DevExpress.XtraEditors.Repository;
using DevExpress.ExpressApp.Win.Editors;
using ListView = DevExpress.ExpressApp.ListView;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers
{
    // For more typical usage scenarios, be sure to check out https://docs.devexpress.com/eXpressAppFramework/DevExpress.ExpressApp.ViewController.
    public partial class GeneralListViewController : ElrivioWinViewController
    {
        public const String ProcessCurrentObjectAction_ACTIVE_KEY_DESCRIPTION = "GeneralWinMainViewController-Záznam nelze editovat ve více jak jedné session.";
        /// <summary>
        /// Key used by OnActivated in HidePreviewColumnAction.Active.
        /// </summary>
        public const String ANY_COLUMN_IS_IN_PREVIEW = "V nahledovem radku je nejaky sloupec";
        /// <summary>
        /// Metadata key under which the multi edit popup's ControlsCreated handler records the Id
        /// of the list view that opened it.
        /// </summary>
        public const string MultiEditActionViewTagKey = "MultiEditActionSource";

        /// <summary>
        /// Fetched from the frame on first use and cached. MultiEditActionOnDeactivating reads the
        /// backing field instead, so unsubscribing never triggers a lookup and happens only when
        /// the controller was actually fetched.
        /// </summary>
        internal ListViewProcessCurrentObjectController ListViewProcessCurrentObjectController { get { return listViewProcessCurrentObjectController ??= Frame.GetController<ListViewProcessCurrentObjectController>(); } }

        /// <summary>
        /// Lazily fetched and cached like the controller above; OnDeactivated also checks the
        /// backing field before removing the CustomApplyAppearance handler.
        /// </summary>
        public DevExpress.ExpressApp.ConditionalAppearance.AppearanceController AppearanceController { get { return appearanceController ??= this.Frame.GetController<DevExpress.ExpressApp.ConditionalAppearance.AppearanceController>(); } }

        /// <summary>
        /// Replaced by UpdateStoredComponentHandlersOnActivated each time this view or its docking
        /// document becomes active; null before the first list-view activation.
        /// </summary>
        private StoredViewControllerHandler StoredViewHandler { get; set; }

        private bool IsCustomizationFormShowed { get; set; }
        /// <summary>
        /// Created in OnViewControlsCreated only for editors implementing
        /// IFontChangeEditorSupported when the model enables font changes; disposed and set to null
        /// in OnDeactivated. FontSizeChangeActionOnExecute accepts a null value.
        /// </summary>
        public FontSizeChanger FontSizeChanger { get; private set; }
        /// <summary>
        /// Set once in OnActivated; null when the model does not implement
        /// IElrivioModelListViewWin, which turns off the focused-row appearance handling.
        /// </summary>
        private IElrivioModelListViewWin ModelListViewWin { get; set; }

        private DevExpress.ExpressApp.SystemModule.ListViewProcessCurrentObjectController? listViewProcessCurrentObjectController = null;
        private DevExpress.ExpressApp.ConditionalAppearance.AppearanceController? appearanceController;
        /// <summary>
        /// Obtained in OnActivated for list views; ClearSortingActionOnExecute uses it to refresh
        /// sorting actions after the sort is cleared.
        /// </summary>
        private SortableViewController _sortableViewController;

        public GeneralListViewController() : base()
        {
            // Every handler in this class assumes a ListView, which this restriction guarantees.
            this.TargetViewType = ViewType.ListView;
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            // Reset on each activation so a value from an earlier activation does not carry over.
            this.IsCustomizationFormShowed = false;

            // Stored views are offered only for persistent types; missing type info yields false
            // through the null-conditional chain and hides the action.
            this.StoredViewAction.Active["Only in persistent objects"] = View?.ObjectTypeInfo?.ToElrivioTypeInfo()?.IsPersistent ?? false;

            if (this.IsListView(out var listView))
            {
                _sortableViewController = this.Frame.GetController<SortableViewController>();

                // Runs before the view shows data, so uncommitted child objects of the master
                // already appear in a server-mode nested list.
                this.AddChangesInUnderlyingXPCollectionToServerModeCollectionBeforeViewShowing(listView);
                this.SetupChangeListEditorAction(listView);

                // Builds a fresh stored view handler; the DocumentActivated subscription below
                // rebuilds it whenever this view's docking document is activated again.
                this.UpdateStoredComponentHandlersOnActivated();
                DockingDocumentHandler.DocumentActivated += this.DockingDocumentHandler_DocumentActivated;

                this.HidePreviewColumnAction.Active.SetItemValue(GeneralListViewController.ANY_COLUMN_IS_IN_PREVIEW, this.IsAnyColumnInPreview());
                // The Kanban editor receives this controller, and stored views are hidden under a
                // Kanban-specific Active key.
                if (ViewHolder.Tag.ListEditorType == KnownListEditorType.Kanban)
                {
                    if (listView.Editor is KanbanListPropertyEditor kanbanListPropertyEditor)
                    {
                        kanbanListPropertyEditor.SetController(this);
                        this.StoredViewAction.Active["Kanban list editor"] = false;
                    }
                }

                // Each hiding reason has its own key, so StoredViewAction shows only when all of
                // its keys, including this scheduler check, are true.
                this.StoredViewAction.Active["Scheduler editor is used"] = !this.IsSchedulerListEditor();

                // Clear Active Filter applies only to editors that support active filtering. The
                // three events subscribed here all lead to UpdateClearActiveFilterActionStatus and
                // are removed again in OnDeactivated.
                if (ElrivioEditorManagerWin.GetListEditorWrapper(listView) is IActiveFilteringEditor activeFilteringEditor)
                {
                    this.ClearActiveFilterAction.Active["ListEditor implements IActiveFilteringEditor"] = true;
                    activeFilteringEditor.ActiveFilterChanged += this.FilteringEditor_ActiveFilterChanged;
                    activeFilteringEditor.DataSetChanged += this.FilteringEditor_DataSetChangedChanged;
                    activeFilteringEditor.ActiveFilterEnabledChanged += this.FilteringEditor_ActiveFilterEnabledChanged;
                }
                else
                {
                    this.ClearActiveFilterAction.Active["ListEditor implements IActiveFilteringEditor"] = false;
                }

                this.ModelListViewWin = listView.Model as IElrivioModelListViewWin;

                // One flag sets the Active entry of six grid actions under the same key; the
                // StartGrouping handler added here is removed in OnDeactivated.
                Boolean IsGridLikeListEditorWaper = false;
                if (ElrivioEditorManagerWin.GetListEditorWrapper(listView) is IGridLikeListEditorWrapper wrapeer)
                {
                    IsGridLikeListEditorWaper = true;
                    wrapeer.StartGrouping += this.GridLikeWrapper_StartGrouping;
                }

                SelectAllAction.Active["ListEditor has IGridLikeListEditorWrapper"] = IsGridLikeListEditorWaper!;
                ClearSortingAction.Active["ListEditor has IGridLikeListEditorWrapper"] = IsGridLikeListEditorWaper!;
                InvertSelectionAction.Active["ListEditor has IGridLikeListEditorWrapper"] = IsGridLikeListEditorWaper!;
                ExpandAllAction.Active["ListEditor has IGridLikeListEditorWrapper"] = IsGridLikeListEditorWaper!;
                CollapseAllAction.Active["ListEditor has IGridLikeListEditorWrapper"] = IsGridLikeListEditorWaper!;

                CopyToClipBoardListViewAction.Active["ListEditor has IGridLikeListEditorWrapper"] = IsGridLikeListEditorWaper!;
            }

            // When the custom properties module is inactive, its message becomes an Enabled key,
            // so Add Custom Column stays visible but disabled.
            if (!ElrivioApplication.ElrivioModules.CustomProperties.IsActive)
            {
                var message = ElrivioApplication.ElrivioModules.CustomProperties.GetInactiveMessage();
                this.AddCustomColumnAction.Enabled[message] = false;
            }
        }

        /// <summary>
        /// For a nested list in server mode over a collection property with a back-reference, adds
        /// every in-memory object of the element type whose back-reference already points at the
        /// master. E.g. two new order lines created for the master but not yet committed are added,
        /// so they show in the list. The query is materialized with ToArray before any object is
        /// added.
        /// </summary>
        private void AddChangesInUnderlyingXPCollectionToServerModeCollectionBeforeViewShowing(ListView listView)
        {
            if (listView.CollectionSource is PropertyCollectionSource collectionSource)
            {
                if (collectionSource != null &&
                    collectionSource.MasterObject is { } masterObject &&
                    collectionSource.DataAccessMode is CollectionSourceDataAccessMode.Server &&
                    collectionSource.MasterObject is not null)
                {
                    if (collectionSource.MemberInfo?.IsList == true &&
                        collectionSource.MemberInfo.AssociatedMemberInfo != null)
                    {
                        // The commit has not been called for subcollections referencing the same
                        // master as done in PropertyCollectionSourceController.AddNewObjectsFromMasterObjectCollectionProperty.
                        // So the changes not referencing any right master object are no added.
                        // In objectSpace there are all changes.
                        foreach (var obj in base.ObjectSpace.FindObjectsInMemory(collectionSource.MemberInfo.ListElementType)
                            .Where(x => collectionSource.MemberInfo.AssociatedMemberInfo.GetValue(x) == collectionSource.MasterObject)
                            .ToArray())
                        {
                            collectionSource.Add(obj);
                        }
                    }
                }
            }
        }

        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();

            // Multi edit set-up runs for every view that gets here, before the list-view check
            // below.
            this.MultiEditActionOnControlsCreated();

            if (this.IsListView(out var listView))
            {
                // Runs the control-dependent step of the handler built in OnActivated.
                this.UpdateStoredComponentHandlersOnCreated();
                this.SetExpandAndCollapseActionVisibility();

                // A later editor swap on the same view re-runs both handler phases through
                // ListView_StoredObjectEditorChanged.
                listView.EditorChanged += this.ListView_StoredObjectEditorChanged;

                // The focused-row appearance hook is attached only for grid and tree list editors.
                if (this.IsGridListEditor() || this.IsTreeListEditor())
                {
                    if (this.AppearanceController != null)
                    {
                        this.AppearanceController.CustomApplyAppearance += this.AppearanceControllerOnCustomApplyAppearance;
                    }
                }

                // Font size steps need an editor that can create a FontSizeChanger and the model
                // switch turned on. Items are generated only when a changer was created; otherwise
                // the action stays empty and therefore disabled.
                if (ElrivioEditorManagerWin.GetListEditorWrapper(listView) is IFontChangeEditorSupported editor)
                {
                    if (listView.Model is IElrivioModelListViewWin modelListView && modelListView.IsFontSizeChangingEnabled)
                    {
                        this.FontSizeChanger = editor.CreateFontSizeChanger(this.FontSizeChangeAction);
                        if (this.FontSizeChanger != null)
                        {
                            this.GenerateFontSizeChangeActionItems();
                            this.FontSizeChanger.EnableFontSizeChange();
                        }
                    }
                }

            }

            // Sets the initial enabled state of Clear Active Filter before any filter event has
            // fired.
            this.UpdateClearActiveFilterActionStatus();

            var info = this.View.ObjectTypeInfo?.ToElrivioTypeInfo();
            // Add Custom Column needs three conditions, each under its own key: a grid editor, an
            // XPO class info for the type, and a type that does not implement
            // ICustomPropertiesModule. E.g. a persistent type shown in a grid that lacks that
            // interface gets all three true.
            this.AddCustomColumnAction.Active["Enabled only for Grid!"] = IsGridListEditor();
            this.AddCustomColumnAction.Active["Current type does not have a XPClassInfo"] = info.XPClassInfo != null;
            this.AddCustomColumnAction.Active["Current type must not implement the ICustomPropertiesModule interface!"] = (info.XPClassInfo == null || !info.Implements<ICustomPropertiesModule>());
        }

        protected override void OnDeactivated()
        {
            // The stored view handler is deactivated first, before any of the unsubscriptions
            // below.
            this.StoredViewHandler?.ExecuteOnDeactivated();

            if (this.IsListView(out var listView))
            {
                listView.EditorChanged -= this.ListView_StoredObjectEditorChanged;
                DockingDocumentHandler.DocumentActivated -= this.DockingDocumentHandler_DocumentActivated;

                if (ElrivioEditorManagerWin.GetListEditorWrapper(listView) is IActiveFilteringEditor activeFilteringEditor)
                {
                    activeFilteringEditor.ActiveFilterChanged -= this.FilteringEditor_ActiveFilterChanged;
                    activeFilteringEditor.ActiveFilterEnabledChanged -= this.FilteringEditor_ActiveFilterEnabledChanged;
                    activeFilteringEditor.DataSetChanged -= this.FilteringEditor_DataSetChangedChanged;
                }
            }

            // Checked outside the list-view branch; removes the StartGrouping handler added in
            // OnActivated.
            if (this.IsGridLikeListEditor(out var wrapeer))
            {
                wrapeer.StartGrouping -= this.GridLikeWrapper_StartGrouping;
            }

            // Disposed and cleared so that OnViewControlsCreated creates a new changer for the
            // next editor.
            if (this.FontSizeChanger != null)
            {
                this.FontSizeChanger.Dispose();
                this.FontSizeChanger = null;
            }

            // Uses the backing field, so the appearance controller is not looked up just to
            // unsubscribe.
            if (this.appearanceController != null)
            {
                this.appearanceController.CustomApplyAppearance -= this.AppearanceControllerOnCustomApplyAppearance;
            }

            this.MultiEditActionOnDeactivating();

            // The base call comes last, after this controller's own clean-up.
            base.OnDeactivated();
        }

        /// <summary>
        /// Deactivates and drops any earlier handler before creating a new one, so at most one
        /// handler is wired to StoredViewAction; the new handler's activation step runs at once.
        /// </summary>
        private void UpdateStoredComponentHandlersOnActivated()
        {
            if (this.StoredViewHandler != null)
            {
                this.StoredViewHandler.ExecuteOnDeactivated();
                this.StoredViewHandler = null;
            }

            if (this.IsListView(out var listView))
            {
                this.StoredViewHandler = new StoredViewControllerHandler(this.StoredViewAction, this, listView);
                this.StoredViewHandler.ExecuteOnActivated();
            }
        }

        /// <summary>
        /// Runs the handler's creation step; callers invoke it after
        /// UpdateStoredComponentHandlersOnActivated, which supplies the handler.
        /// </summary>
        private void UpdateStoredComponentHandlersOnCreated()
        {
            if (this.IsListView(out var listView))
            {
                this.StoredViewHandler.ExecuteOnCreated();
            }
        }

        /// <summary>
        /// Raised for any docking document; acts only when the document holds this controller's
        /// view, then rebuilds the handler and runs both of its phases.
        /// </summary>
        private void DockingDocumentHandler_DocumentActivated(Object sender, DockingDocumentArgs e)
        {
            if (e.DockingMetadata?.ViewHolder?.View == this.View)
            {
                this.UpdateStoredComponentHandlersOnActivated();
                this.UpdateStoredComponentHandlersOnCreated();
            }
        }

        #region Font Size Change

        /// <summary>
        /// Fills ten items with ids -2 to 7 and captions of 100 + 10 × id percent. E.g. id -2 is
        /// "80%", id 0 is "100%" and preselected, and id 7 is "170%". EndUpdate sits in finally, so
        /// the update bracket closes even on failure.
        /// </summary>
        private void GenerateFontSizeChangeActionItems()
        {
            try
            {
                this.FontSizeChangeAction.BeginUpdate();
                this.FontSizeChangeAction.Items.Clear();

                for (Int32 i = -2; i <= 7; i++)
                {
                    var caption = $"{100 + (i * 10)}%";
                    var isSelected = i == 0;
                    this.FontSizeChangeAction.AddItem(i.ToString(), caption, null, isSelected, null, false);
                }
            }
            finally
            {
                this.FontSizeChangeAction.EndUpdate();
            }
        }

        /// <summary>
        /// The item id is the font size delta; e.g. the "130%" item has id "3" and calls
        /// SetFontSizeDelta(3). A missing selection, an id that does not parse or a null
        /// FontSizeChanger does nothing.
        /// </summary>
        private void FontSizeChangeActionOnExecute(SingleChoiceExecuteContext context)
        {
            var item = context.FindSelectedItem();
            if (item is not null && Int32.TryParse(item.Id, out Int32 value))
            {
                FontSizeChanger?.SetFontSizeDelta(value);
            }
        }

        #endregion Font Size Change

        /// <summary>
        /// True only when the list model supports a preview column and PreviewColumnName is
        /// non-null.
        /// </summary>
        private Boolean IsAnyColumnInPreview()
        {
            if (View.Model is IModelListViewPreviewColumn iModelColumn)
            {
                if (iModelColumn.PreviewColumnName is not null)
                    return true;
                else
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Clears the preview column in the model and recreates the frame's view, so the editor is
        /// rebuilt without it and OnActivated then hides this action.
        /// </summary>
        private void HidePreviewColumnActionOnExecute(SimpleExecuteContext context)
        {
            if (View.Model is IModelListViewPreviewColumn iModelColumn)
            {
                iModelColumn.PreviewColumnName = null;
                this.Frame.RecreateFrameView();
                return;
            }
        }

        /// <summary>
        /// Six fixed item ids run commands on the StoredViewHandler. Any other item is a stored
        /// object chosen by its id prefix: "Header_" applies a header, "Filter_" a filter,
        /// "DataSet_" a data set, and any other id a whole view.
        /// </summary>
        private void StoredListViewActionOnExecute(SingleChoiceExecuteContext context)
        {
            if (context.IsSelected("Action_SaveCurrentFilter"))
            {
                this.StoredViewHandler.SaveCurrentListView(context.Args);
            }
            else if (context.IsSelected("Action_ManageStoredFilters"))
            {
                this.StoredViewHandler.ManageObjects(Application, Frame);
            }
            else if (context.IsSelected("Action_Favorite"))
            {
                this.StoredViewHandler.ShowFavorites(Application, context.Args);
            }
            else if (context.IsSelected("Action_DefaultView"))
            {
                this.StoredViewHandler.ResetViewSettings();
            }
            else if (context.IsSelected("Action_Save"))
            {
                this.StoredViewHandler.SaveAs(context.Args);
            }
            else if (context.IsSelected("Action_NewDataSet"))
            {
                this.StoredViewHandler.NewDataSet(context.Args);
            }
            else
            {
                var itemChoice = context.GetSelectedItem();
                if (itemChoice.Id.StartsWith("Header_"))
                {
                    var storedSettings = context.GetSelectedItemData<CachedStoredObject>();
                    this.StoredViewHandler.ApplyHeader(storedSettings);
                }
                else if (itemChoice.Id.StartsWith("Filter_"))
                {
                    var storedSettings = context.GetSelectedItemData<CachedStoredObject>();
                    this.StoredViewHandler.ApplyFilter(storedSettings);
                }
                else if (itemChoice.Id.StartsWith("DataSet_"))
                {
                    var storedSettings = context.GetSelectedItemData<CachedStoredObject>();
                    this.StoredViewHandler.ApplyDataSet(storedSettings);
                }
                else
                {
                    var storedSettings = context.GetSelectedItemData<CachedStoredObject>();
                    this.StoredViewHandler.ApplyView(storedSettings);
                }

                // Only the apply branches persist the view model afterwards.
                this.View.SaveModel();
            }
        }


        /// <summary>
        /// Raised when the list view switches editors; re-runs both phases of the current handler
        /// against the new editor, but only when an editor is present.
        /// </summary>
        private void ListView_StoredObjectEditorChanged(Object sender, EventArgs e)
        {
            if ((sender as ListView)?.Editor != null)
            {
                this.StoredViewHandler?.ExecuteOnActivated();
                this.StoredViewHandler?.ExecuteOnCreated();
            }
        }

        /// <summary>
        /// Rebuilds the items from ChangeListEditorManager, with the editor type's full name as
        /// item id and the manager item as data. An item is hidden when its editor type is not
        /// loaded, or when the list's object type does not derive from or implement RequiredType.
        /// It is disabled when its type is already the model's editor; e.g. the entry for the
        /// editor in use appears disabled.
        /// </summary>
        private void SetupChangeListEditorAction(ListView listView)
        {
            try
            {
                this.ChangeListEditorAction.BeginUpdate();
                this.ChangeListEditorAction.Items.Clear();

                foreach (var changeListEditorItem in ChangeListEditorManager.Items)
                {
                    var item = new ChoiceActionItem(changeListEditorItem.EditorType?.FullName, changeListEditorItem.Caption, changeListEditorItem)
                    {
                        Data = changeListEditorItem,
                        ImageName = changeListEditorItem.ImageName,
                    };

                    item.Active.SetItemValue("Target ListEditorType assembly is loaded in current application domain.", changeListEditorItem.EditorType != null);

                    item.Enabled.SetItemValue(LocalizationResource.ThisEditorIsAlreadyInUse, listView.Model.EditorType != changeListEditorItem.EditorType);

                    if (changeListEditorItem.RequiredType != null)
                    {
                        item.Active.SetItemValue($"This editor cannot be used for the current record type.",
                                                 changeListEditorItem.RequiredType.IsAssignableFrom(listView.ObjectTypeInfo.Type));
                    }

                    this.ChangeListEditorAction.Items.Add(item);
                }
            }
            finally
            {
                this.ChangeListEditorAction.EndUpdate();
            }
        }

        /// <summary>
        /// Writes the chosen editor into the list model. Server mode is used only for persistent
        /// types whose editor item supports it, and for the pivot editor the data access mode
        /// follows that choice or falls back to Client.
        /// </summary>
        private void ChangeListEditorActionOnExecute(SingleChoiceExecuteContext context)
        {
            if (this.IsListView(out var listView))
            {
                ChangeListEditorItem editorItem = context.GetSelectedItemData<ChangeListEditorItem>();
                Boolean isPivotEditor = editorItem.EditorType == typeof(PivotGridListEditor);

                if (editorItem.EditorType != null)
                {
                    listView.Model.EditorType = editorItem.EditorType;
                    listView.Model.UseServerMode = listView.ObjectTypeInfo != null && listView.ObjectTypeInfo.IsPersistent && editorItem.ServerModeSupported;

                    if (isPivotEditor)
                    {
                        if (listView.Model.UseServerMode)
                        {
                            listView.Model.DataAccessMode = editorItem.ServerModeType;
                        }
                        else
                        {
                            listView.Model.DataAccessMode = CollectionSourceDataAccessMode.Client;
                        }
                    }
                }

                if (listView.CanClose())
                {
                    Boolean skipRestoreFilterArea = false;

                    // Pivot mandatory fields are ensured in the model before the view is rebuilt
                    // from it.
                    if (isPivotEditor)
                    {
                        PivotHelper.EnsureMandatoryFields(listView.Model);
                    }

                    // Empty saved pivot settings before recreation mark a pivot without a stored
                    // layout; only then are fields moved to the filter area of the recreated view.
                    if (isPivotEditor && listView.Model is IModelPivotListView modelPivotListView)
                    {
                        skipRestoreFilterArea = String.IsNullOrWhiteSpace(modelPivotListView.PivotSettings?.Settings);
                    }

                    // Rebuilds the view under the same Id from the updated model; this runs only
                    // when the current view agrees to close.
                    this.Frame.RecreateFrameView(listView.Id);

                    if (isPivotEditor && skipRestoreFilterArea && this.Frame.View is ListView recreatedListView)
                    {
                        PivotHelper.MoveToFilterArea(recreatedListView.Editor.cast<PivotGridListEditor>().PivotGridControl, recreatedListView.Model);
                    }
                }

                (this.Frame.Application.MainWindow?.GetController<ElrivioWinWindowTemplateController>())?.UpdateWindowStatusMessage();
            }
        }

        #region GridLike actions

        /// <summary>
        /// Expand All and Collapse All are active only for a grid-like editor with grouping
        /// enabled, each using its own Id as the Active key; this runs after controls are created
        /// and whenever grouping starts.
        /// </summary>
        public void SetExpandAndCollapseActionVisibility()
        {
            Boolean isGrouped = this.IsGridLikeListEditor(out var wrapper) && wrapper.IsGroupingEnabled();
            this.ExpandAllAction.Active.SetItemValue(this.ExpandAllAction.Id, isGrouped);
            this.CollapseAllAction.Active.SetItemValue(this.CollapseAllAction.Id, isGrouped);
        }

        #endregion GridLike actions

        #region MultiEditAction

        private void MultiEditActionOnControlsCreated()
        {
            // Lookup popup templates and frames without a template are skipped, so none of the
            // subscriptions or Enabled keys below are set there.
            if (Frame.Template is ILookupPopupFrameTemplate || Frame.Template == null)
            {
                return;
            }

            // Multi edit mirrors the Active state of the process-current-object action, both now
            // and later through its Changed event.
            if (this.ListViewProcessCurrentObjectController != null)
            {
                this.ListViewProcessCurrentObjectController.ProcessCurrentObjectAction.Changed += this.ProcessCurrentObjectAction_Changed;
                String key = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewControllerMultiEdit_ProcessCurrentObjectActionChanged_IsActive;
                this.MultiEditAction.Active[key] = (bool)this.ListViewProcessCurrentObjectController.ProcessCurrentObjectAction.Active;
            }

            this.View.SelectionChanged += this.MultiEdit_SelectionChanged;

            // Needs at least two selected objects; e.g. with one record selected, this key stays
            // false until MultiEdit_SelectionChanged sees more.
            Boolean moreThenOneSelected = this.View.SelectedObjects.Count > 1;
            MultiEditAction.Enabled[LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewControllerMultiEdit_ViewSelectionChanged_TwoOrMoreMustBeSelected] = moreThenOneSelected;
            // When the controller has a type info, type-level write permission and a persistent
            // object type are also required.
            if (this.TypeInfo != null)
            {
                MultiEditAction.Enabled[LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewControllerMultiEdit_MultiEditActionOnControlsCreated_WriteSecurityOperation] = SecuritySystem.IsGranted(new DevExpress.ExpressApp.Security.PermissionRequest(this.TypeInfo.Type, SecurityOperations.Write));
                // In case of this error you can limit multi edit action availability by Tag="ViewsCategories|OA" in MultiEdit action or
                // by Tag="IncludedViews: ElrivioReportListView; GeneralDetailView|" in the same actions.
                MultiEditAction.Enabled.SetItemValue(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewController_MultiEditActionOnControlsCreated_NonPersistentMultiEdit,
                     this.View.ObjectTypeInfo.IsPersistent);
            }

            if (this.IsListView(out var listView))
            {
                Boolean allowEdit = true;
                // Editing follows AllowEdit of the list's detail view, or else of the class's
                // default detail view; with neither, it is false.
                if (listView.Model.DetailView is { } detailView)
                {
                    allowEdit = detailView.AllowEdit;
                }
                else
                {
                    allowEdit = listView.Model.ModelClass.DefaultDetailView?.AllowEdit ?? false;
                }
                this.MultiEditAction.Enabled[LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewControllerMultiEdit_MultiEditActionOnControlsCreated_AlowEditTrue] = allowEdit;

                // Outside the debugger, DataView data access mode disables multi edit; while a
                // debugger is attached this key is not set.
                if (!Debugger.IsAttached)
                {
                    this.MultiEditAction.Enabled[LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewControllerMultiEdit_MultiEditActionOnControlsCreated_OnlyServerAndClinetMode] = listView.Model.DataAccessMode != CollectionSourceDataAccessMode.DataView;
                }
            }
        }

        /// <summary>
        /// Removes the selection and process-action subscriptions and drops the disabling-rule
        /// cache, whose contents depend on the current view's DetailViewId.
        /// </summary>
        private void MultiEditActionOnDeactivating()
        {
            if (this.View != null)
            {
                this.View.SelectionChanged -= this.MultiEdit_SelectionChanged;
            }
            if (this.listViewProcessCurrentObjectController != null)
            {
                this.listViewProcessCurrentObjectController.ProcessCurrentObjectAction.Changed -= this.ProcessCurrentObjectAction_Changed;
            }

            this.disablingRules = null;
        }

        /// <summary>
        /// Recomputes the Enabled keys on each selection change. With several objects selected, the
        /// loop stops at the first object whose type differs from the previous one, at the first
        /// locked object, or at the first one without write permission. The permission flag
        /// therefore reflects the last object checked; e.g. with three records where the second is
        /// locked, the third is never checked.
        /// </summary>
        private void MultiEdit_SelectionChanged(object sender, EventArgs e)
        {
            Boolean moreThenOneSelected = this.View.SelectedObjects.Count > 1;
            this.MultiEditAction.Enabled[LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewControllerMultiEdit_ViewSelectionChanged_TwoOrMoreMustBeSelected] = moreThenOneSelected;

            bool hasWritePermissionForObjects = true;
            bool existLockedObject = false;
            var sameSelectedTypes = true;
            if (moreThenOneSelected)
            {
                Type type = null;
                foreach (var obj in this.GetSelectedObjects<Object>())
                {
                    Type objType = obj.GetType();
                    if (type != null && type != objType)
                    {
                        sameSelectedTypes = false;
                        break;
                    }
                    type = objType;
                    if (obj is IBaseObjectLocking changeable)
                    {
                        if (changeable.IsLocked)
                        {
                            existLockedObject = true;
                            break;
                        }
                    }

                    hasWritePermissionForObjects = SecuritySystem.IsGranted(new DevExpress.ExpressApp.Security.PermissionRequest(this.View.ObjectSpace, this.View.ObjectTypeInfo.Type, SecurityOperations.Write, obj));
                    if (!hasWritePermissionForObjects)
                    {
                        break;
                    }
                }

                MultiEditAction.Enabled[LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewControllerMultiEdit_ViewSelectionChanged_WriteSecurityOperation] = hasWritePermissionForObjects;
                MultiEditAction.Enabled[LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewController_MultiEdit_SelectionChanged_Cannot_be_changed] = !existLockedObject;
            }
            else
            {
                // With zero or one selection existLockedObject is still false, so the lock key is
                // set to true.
                MultiEditAction.Enabled[LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewController_MultiEdit_SelectionChanged_Cannot_be_changed] = !existLockedObject;
            }

            MultiEditAction.Enabled[LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewController_MultiEdit_SelectionChanged_MultiEdit_Same_Selected_Type] = sameSelectedTypes;

            // Conditional appearance rules are checked only when the selection already passes the
            // count and permission checks.
            if (moreThenOneSelected && hasWritePermissionForObjects)
            {
                MultiEditAction.Enabled[LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewControllerMultiEdit_ViewSelectionChanged_DisabledBy] = this.IsTypeEnabledForEditingByConditionalAppearance();
            }
        }

        /// <summary>
        /// Keeps multi edit in step with the process-current-object action. Active is copied as-is,
        /// while Enabled is true only when each Enabled key of that action except
        /// ByContext_RequireSingleObject is true. E.g. a process action disabled only by the
        /// single-object requirement still leaves multi edit enabled.
        /// </summary>
        private void ProcessCurrentObjectAction_Changed(Object sender, ActionChangedEventArgs e)
        {
            var listViewProcessCurrentObjectControllerAction = (ActionBase)sender;

            if (e.ChangedPropertyType == ActionChangedType.Active)
            {
                String key = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewControllerMultiEdit_ProcessCurrentObjectActionChanged_IsActive;
                this.MultiEditAction.Active[key] = listViewProcessCurrentObjectControllerAction.Active.ResultValue;
            }

            if (e.ChangedPropertyType == ActionChangedType.Enabled)
            {
                var keys = listViewProcessCurrentObjectControllerAction.Enabled.GetKeys().ToArray();
                var listViewProcessCurrentObjectControllerActionEn = true;
                foreach (var key in keys)
                {
                    if (key != "ByContext_RequireSingleObject")
                    {
                        if (listViewProcessCurrentObjectControllerAction.Enabled[key] == false)
                        {
                            listViewProcessCurrentObjectControllerActionEn = false;
                            break;
                        }
                    }
                }
                this.MultiEditAction.Enabled[ActionManager.OBJECT_MUST_BE_SAVED] = listViewProcessCurrentObjectControllerActionEn;
            }
        }

        /// <summary>
        /// Per-type cache filled by GetDisablingRules and reset to null by
        /// MultiEditActionOnDeactivating.
        /// </summary>
        private Dictionary<Type, IEnumerable<IModelAppearanceRule>> disablingRules;

        // from ElrivioXafCore.
        private Boolean IsTypeEnabledForEditingByConditionalAppearance()
        {
            // Returns false when a disabling rule targets all items (TargetItems "*") and at least
            // one selected XPBaseObject fits that rule's criteria; e.g. a "*" rule matching one of
            // five selected records disables multi edit. Selected objects that are not
            // XPBaseObject never match.
            Boolean res = true;
            var objects = this.View.GetSelectedObjects();
            var appearanceRulesEnabling = this.GetDisablingRules(this.View.ObjectTypeInfo.Type);

            if (appearanceRulesEnabling != null)
            {
                res = !appearanceRulesEnabling.Any(i => !String.IsNullOrWhiteSpace(i.TargetItems) &&
                                                         i.TargetItems.Trim() == "*" &&
                                                         objects.OfType<XPBaseObject>().Any(j => j.Fit(i.Criteria)));
                return res;
            }

            return res;
        }

        private IEnumerable<IModelAppearanceRule> GetDisablingRules(Type type)
        {
            // Builds each type's rule list once. It keeps ViewItem rules whose context starts with
            // AnyView or DetailView or contains the list's DetailViewId, and that set Enabled to
            // false or Visibility to anything but Show. A class without a conditional appearance
            // model gets an empty list, so callers never receive null.
            if (this.disablingRules == null)
            {
                this.disablingRules = new Dictionary<Type, IEnumerable<IModelAppearanceRule>>();
            }

            if (!this.disablingRules.ContainsKey(type))
            {
                if (this.Application.Model.BOModel.GetClass(type) is IModelConditionalAppearance conditionalAppearance)
                {
                    disablingRules[type] = conditionalAppearance.AppearanceRules.Where(i =>
                            !string.IsNullOrWhiteSpace(i.AppearanceItemType) &&
                            i.AppearanceItemType.Trim() == AppearanceItemType.ViewItem.ToString() &&
                            !string.IsNullOrWhiteSpace(i.Context) &&
                            (i.Context.Trim().StartsWith(AppearanceContext.AnyView.ToString())
                            || i.Context.Trim().StartsWith(AppearanceContext.DetailView.ToString())
                            || i.Context.Contains(this.View.cast<ListView>().DetailViewId))
                            && (i.Enabled.HasValue && !i.Enabled.Value
                                || i.Visibility.HasValue && i.Visibility.Value != ViewItemVisibility.Show))
                        .ToArray();
                }
                else
                {
                    disablingRules[type] = new List<IModelAppearanceRule>();
                }
            }

            return disablingRules[type];
        }

        private Boolean IsControlDisabledByRules(Type type, IEnumerable<Object> objects, String viewItemId)
        {
            // True when a rule's trimmed TargetItems text contains the view item id as a substring
            // and an XPBaseObject among the given objects fits its criteria.
            return this.GetDisablingRules(type).Any(i => !String.IsNullOrWhiteSpace(i.TargetItems) &&
                i.TargetItems.Trim().Contains(viewItemId) &&
                objects.OfType<XPBaseObject>().Any(j => j.Fit(i.Criteria)));
        }

        private Boolean IsControlDisabledBySecurity(IObjectSpace objectSpace, Type type, IEnumerable<Object> objects)
        {
            // True when an object lacks Write permission on the type; a null sequence counts as
            // not disabled.
            return objects != null && objects.Any(x => { return !PermissionHelper.HasPermission(objectSpace, type, SecurityOperations.Write, x); });
        }

        private Boolean IsControlDisabledBySecurity(IObjectSpace objectSpace, Type type, IEnumerable<Object> objects, String member)
        {
            // Same check, limited to one member of the type.
            return objects != null && objects.Any(x => { return !PermissionHelper.HasPermission(objectSpace, type, SecurityOperations.Write, x, member); });
        }

        private void HandleMultiDetailViewControlAccessibility(DetailView detailView, IEnumerable<PersistentBase> objects)
        {
            // Decides, for each view item of the multi edit detail view, whether it stays
            // editable. A property editor stays enabled only when its path is a single plain
            // member, or two members through an aggregated one-to-one reference, with no
            // MultiEditDisabled on the members or their types. Appearance rules and member-level
            // write permission must also allow it for the selected objects. Every other item,
            // including non-property items, is disabled. Nothing happens when the session has no
            // class info for the type.
            var xPClassInfo = (((XPObjectSpace)base.ObjectSpace).Session.Dictionary.GetClassInfo(detailView.ObjectTypeInfo.Type));
            var typeInfo = Application.Model.BOModel.GetClass(detailView.ObjectTypeInfo.Type);

            if (xPClassInfo != null)
            {
                foreach (ViewItem viewItem in detailView.Items)
                {
                    var enabled = true;
                    if (viewItem is PropertyEditor propertyEditor)
                    {
                        // Pokud má reference property s hodnotou defaultZnaleckeHodnotyId.DefaultHodnota nastavené
                        // nebo nemá, je zde stejné - disabled.
                        var memberInfo = MemberInfoCollection.ParsePath(xPClassInfo, propertyEditor.PropertyName);
                        // The parsed path's length selects the checks; e.g. "Name" gives one
                        // member and "Address.City" gives two.
                        if (memberInfo.cast<List<XPMemberInfo>>()?.Count == 2)
                        {
                            var firsMemberInfo = memberInfo.cast<List<XPMemberInfo>>()[0];
                            if (firsMemberInfo != null)
                            {
                                var secondMemberInfo = memberInfo.cast<List<XPMemberInfo>>()[1];
                                if (secondMemberInfo != null
                                    && firsMemberInfo.IsAggregated
                                    && firsMemberInfo.HasAttribute(typeof(OneToOneAssociationAttribute))
                                    && !firsMemberInfo.IsAssociationList
                                    && !firsMemberInfo.IsCollection
                                    && !secondMemberInfo.IsCollection
                                    && !secondMemberInfo.IsAssociationList
                                    && !secondMemberInfo.IsNonAssociationList
                                    && firsMemberInfo.FindAttributeInfo(typeof(MultiEditDisabledAttribute)) == null
                                    && firsMemberInfo.ReferenceType?.FindAttributeInfo(typeof(MultiEditDisabledAttribute)) == null
                                    && secondMemberInfo.FindAttributeInfo(typeof(MultiEditDisabledAttribute)) == null
                                    && secondMemberInfo.ReferenceType?.FindAttributeInfo(typeof(MultiEditDisabledAttribute)) == null)
                                {
                                    // Check disabling rules.
                                    var secondObjOneToOne = new List<Object>() { };
                                    // Collects the referenced object of each selected record,
                                    // skipping null references, so the second-level rules and
                                    // security see only existing references.
                                    foreach (var item in objects)
                                    {
                                        var assoc = firsMemberInfo.GetValue(item);
                                        if (assoc != null)
                                        {
                                            secondObjOneToOne.Add(assoc);
                                        }
                                    }

                                    // The editor stays enabled only when three checks pass: the
                                    // rules on the reference type, write permission on the
                                    // reference member of the selected objects, and write
                                    // permission on the second member of the referenced objects;
                                    // continue skips the disabling code.
                                    if (!((this.IsControlDisabledByRules(firsMemberInfo.MemberType, secondObjOneToOne, viewItem.Id))
                                             || (this.IsControlDisabledBySecurity(detailView.ObjectSpace, detailView.ObjectTypeInfo.Type, objects, firsMemberInfo.Name))
                                             || (this.IsControlDisabledBySecurity(detailView.ObjectSpace, firsMemberInfo.MemberType, secondObjOneToOne, secondMemberInfo.Name))))
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        enabled = false;
                                    }
                                }
                            }
                        }

                        if (memberInfo.cast<List<XPMemberInfo>>()?.Count == 1)
                        {
                            var memberInfoItem = memberInfo.cast<List<XPMemberInfo>>()[0];

                            if (memberInfoItem != null
                               && !memberInfoItem.IsAssociationList
                               && !memberInfoItem.IsCollection
                               && !memberInfoItem.IsNonAssociationList
                               && memberInfoItem.FindAttributeInfo(typeof(MultiEditDisabledAttribute)) == null
                               && memberInfoItem.FindAttributeInfo(typeof(OneToOneAssociationAttribute)) == null
                               && memberInfoItem.ReferenceType?.FindAttributeInfo(typeof(MultiEditDisabledAttribute)) == null)
                            {
                                // A single-member editor stays enabled only when the rules for the
                                // view item and member-level write permission both pass for every
                                // selected object.
                                if (!(this.IsControlDisabledByRules(detailView.ObjectTypeInfo.Type, objects, viewItem.Id))
                                    && !(this.IsControlDisabledBySecurity(detailView.ObjectSpace, detailView.ObjectTypeInfo.Type, objects, memberInfoItem.Name)))
                                {
                                    continue;
                                }
                                else
                                {
                                    enabled = false;
                                }
                            }
                        }
                        // Reached by each property editor that did not continue above, including
                        // paths of other lengths, so it is disabled.
                        enabled = false;
                    }
                    else
                    {
                        // Items that are not property editors are never editable in multi edit.
                        enabled = false;
                    }

                    if (!enabled)
                    {
                        // Items not yet built get their control created here so that it can be
                        // disabled.
                        if (viewItem.Control == null)
                        {
                            viewItem.CreateControl();
                        }

                        if (viewItem.Control is Control ctrl)
                        {
                            ctrl.Enabled = false; // it's a simplest way to hide the associated caption.
                                                  //Detailně viz "FilterFormInWinFilterLayoutNotResizingDuplicities"
                        }
                    }
                }
            }
        }

        private void MultiEditActionOnCraetePopupWindow(PopupWindowCreateContext context)
        {
            // The first selected object is fetched again in the popup's object space, so edits
            // stay in that space until MultiEditActionOnExecute commits them.
            var originalObject = base.GetSelectedObjects().FirstOrDefault();
            var detailViewWithProxyObject = this.Application.CreateDetailView(context.ObjectSpace, context.ObjectSpace.GetObject(originalObject));

            // Control changes wait for ControlsCreated because they need the built view items; the
            // handler also records the source list view Id under MultiEditActionViewTagKey and
            // reads the selection at that moment.
            detailViewWithProxyObject.ControlsCreated += (detailViewSender, args) =>
            {
                var detailView = ((DetailView)detailViewSender);
                this.ViewHolder.SetMetadataValue(GeneralListViewController.MultiEditActionViewTagKey, this.View.Id);
                HandleMultiDetailViewControlAccessibility(detailView, this.View.GetSelectedObjects().OfType<PersistentBase>());
            };
            context.ObjectToShow = detailViewWithProxyObject;
        }

        private void MultiEditActionOnExecute(PopupWindowExecuteContext context)
        {
            // Acts only when the popup object records its changes and at least one change exists;
            // the changes then go to every selected object fetched in the popup's object space
            // except the edited one.
            var args = context.Args;
            if (args.PopupWindowViewCurrentObject is IChangedProperties changeable)
            {
                ModificationStore store = changeable.Changes;

                if (store != null && store.CountFromAllSessions > 0)
                {
                    var et = args.PopupWindowViewCurrentObject as ITaggingSupported;
                    var baseObj = args.PopupWindowViewCurrentObject as ElrivioBaseObject;
                    SetMultiEditValues(this.GetSelectedObjects(context.ObjectSpace).Where(x => x != args.PopupWindowViewCurrentObject).ToArray(), store, baseObj, et);

                    // For each aggregated one-to-one member whose referenced object has recorded
                    // changes of its own, SetMultiEditValues runs with that referenced object as
                    // both target and source.
                    foreach (var openRef in args.PopupWindowView.ObjectTypeInfo.ToElrivioTypeInfo().OneToOneMembers
                        .Where(x => x.IsAggregated))
                    {
                        var val = openRef.GetValue(args.PopupWindowViewCurrentObject);
                        object objecct = null;
                        // Only non-null references whose member type is neither a value type nor
                        // string are considered.
                        if (val != null && openRef.MemberTypeInfo != null && !openRef.MemberType.IsValueType && openRef.MemberType != typeof(String))
                        {
                            objecct = val;
                        }

                        if (objecct is IChangedProperties referenceToChangeable)
                        {
                            ModificationStore refStore = referenceToChangeable.Changes;
                            if (refStore != null && refStore.CountFromAllSessions > 0)
                            {
                                baseObj = objecct as ElrivioBaseObject;
                                et = val as ITaggingSupported;
                                SetMultiEditValues(baseObj.ToEnumerable().ToArray(), refStore, baseObj, et);
                            }
                        }
                    }

                    // The popup's space is committed first; the list's own space is committed only
                    // when the list is a root view, and the list is refreshed in both cases.
                    args.PopupWindowView.ObjectSpace.CommitChanges();
                    if (this.View.IsRoot)
                    {
                        this.View.ObjectSpace.CommitChanges();
                    }

                    this.View.Refresh();
                }
            }
        }

        private static void SetMultiEditValues(Object[] selectedObjects, ModificationStore store, ElrivioBaseObject sourceObject, ITaggingSupported sourceTaggingSupported)
        {
            // Applies every changed property, including those from nested sessions, to each target
            // object. A change without member info aborts with an exception naming the property
            // and the source class. Tags are copied by clearing the target's collection and adding
            // the source's tags; any other property receives the recorded NewValue.
            foreach (var selectedObject in selectedObjects)
            {
                foreach (var data in store.GetChangedPropertiesIncludingNestedSessions().ToArray())
                {
                    if (data.MemberInfo == null)
                    {
                        throw new InvalidOperationException(String.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewControllerMultiEdit_MultiEditActionExecute_EditError, data.PropertyName, sourceObject.ClassInfo.ClassType.FullName));
                    }

                    if (sourceTaggingSupported != null && data.MemberInfo.Name == nameof(ITaggingSupported.Tags) && selectedObject is ITaggingSupported targetTaggingSupported)
                    {
                        // Value in PropertyChange is not same instance. Copy value.
                        targetTaggingSupported.Tags.Clear();
                        targetTaggingSupported.Tags.AddRange(sourceTaggingSupported.Tags);
                    }
                    else
                    {
                        // PropertyChange.NewValue is in formar Binary.
                        data.MemberInfo.SetValue(selectedObject, data.NewValue);
                    }
                }
            }
        }

        #endregion MultiEditAction

        private void AppearanceControllerOnCustomApplyAppearance(object sender, ApplyAppearanceEventArgs e)
        {
            // Applies only to a view-item appearance for a single context object that is currently
            // selected, when the model enables focused-row appearance. IgnoreColor drops the back
            // and font colours; ModifyColor keeps the rule's back colour but shades it through
            // ProcessingSelectionColor.
            if (e.AppearanceItems.Count > 0
                && e.ItemType == "ViewItem"
                && e.ContextObjects.Length == 1
                && View.SelectedObjects.Contains(e.ContextObjects[0])
                && this.ModelListViewWin is not null
                && this.ModelListViewWin.EnableAppearanceFocusedRow)
            {
                if (this.ModelListViewWin.FocusedRowAppearanceStyle is FocusedRowAppearanceStyle.IgnoreColor)
                {
                    foreach (var item in e.AppearanceItems)
                    {
                        if (item is AppearanceItemBackColor appearanceItemBackColor)
                        {
                            appearanceItemBackColor.BackColor = null;
                        }
                        else if (item is AppearanceItemFontColor appearanceItemFontColor)
                        {
                            appearanceItemFontColor.FontColor = null;
                        }
                    }
                }
                else if (this.ModelListViewWin.FocusedRowAppearanceStyle is FocusedRowAppearanceStyle.ModifyColor)
                {
                    foreach (var item in e.AppearanceItems)
                    {
                        if (item is AppearanceItemBackColor appearanceItemBackColor)
                        {
                            if (appearanceItemBackColor.BackColor != null)
                                appearanceItemBackColor.BackColor = ProcessingSelectionColor(appearanceItemBackColor.BackColor.Value);
                        }
                    }
                }
            }
        }

        private static Color? GetColorShade(Color backColor, float correctionFactor)
        {
            // Moves each RGB channel by the factor times its distance to 255 and keeps alpha; e.g.
            // R=200 with factor -0.5 gives (255-200)×-0.5+200 = 172.5, truncated to 172, while
            // R=50 with 0.5 gives 152.
            float red = (255f - (float)backColor.R) * correctionFactor + (float)backColor.R;
            float green = (255f - (float)backColor.G) * correctionFactor + (float)backColor.G;
            float blue = (255f - (float)backColor.B) * correctionFactor + (float)backColor.B;
            return Color.FromArgb(backColor.A, (int)red, (int)green, (int)blue);
        }

        private Color? ProcessingSelectionColor(Color backColor)
        {
            Color? result = null;
            // Light colours, with every channel above 128, are darkened with factor -0.5 and all
            // others lightened with 0.5; e.g. (200,220,240) becomes (172,202,232), and (50,100,20)
            // becomes (152,177,137).
            if (backColor.R > 128 && backColor.G > 128 && backColor.B > 128)
            {
                float factor = -0.5f;
                result = GetColorShade(backColor, factor);
            }
            else
            {
                float factor = 0.5f;
                result = GetColorShade(backColor, factor);
            }
            return result;
        }

        private void ClearActiveFilterActionOnExecute(SimpleExecuteContext context)
        {
            if (this.IsListView(out var listView))
            {
                // Throws when the wrapper does not implement IActiveFilteringEditor; otherwise
                // sets a null filter.
                ElrivioArgumentException.ThrowIfNotType<IActiveFilteringEditor>(ElrivioEditorManagerWin.GetListEditorWrapper(listView), "listView.GetListEditorWrapper()").SetFilter(null);
            }
        }

        /// <summary>
        /// Changes to the filter, the data set and the filter-enabled flag all refresh the same
        /// Enabled state.
        /// </summary>
        private void FilteringEditor_ActiveFilterChanged(Object sender, EventArgs e)
        {
            UpdateClearActiveFilterActionStatus();
        }

        private void FilteringEditor_DataSetChangedChanged(Object sender, EventArgs e)
        {
            UpdateClearActiveFilterActionStatus();
        }

        private void FilteringEditor_ActiveFilterEnabledChanged(Object sender, EventArgs e)
        {
            UpdateClearActiveFilterActionStatus();
        }

        private void UpdateClearActiveFilterActionStatus()
        {
            // Enabled only when the editor supports active filtering, filtering is switched on,
            // and a filter or a data set is present; the localized text serves as the Enabled key.
            var desc = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_UpdateClearActiveFilterActionStatus_Filter_is_inactive;
            Boolean enabled = false;
            if (this.IsListView(out var listView) && ElrivioEditorManagerWin.GetListEditorWrapper(listView) is IActiveFilteringEditor listEditorWrapper
                                                  && listEditorWrapper.ActiveFilterEnabled)
            {
                enabled = listEditorWrapper.GetFilter() != null
                    || listEditorWrapper.HasDataSet();
            }
            this.ClearActiveFilterAction.Enabled[desc] = enabled;
        }

        /// <summary>
        /// Result of GetColumnActionMode; Cancel leaves the model untouched.
        /// </summary>
        private enum AddCustomColumnActionMode
        {
            Cancel,
            Add,
            Replace
        }

        /// <summary>
        /// Add when none of the new columns is in the list yet (by custom property key or by caption); otherwise the user
        /// chooses: Yes replaces the existing columns, No adds new ones beside them, Cancel leaves the list unchanged.
        /// </summary>
        private AddCustomColumnActionMode GetColumnActionMode(Dictionary<Int32, IModelUnboundColumn[]> columnsByCustomPropertyKey, Dictionary<String, IModelUnboundColumn[]> columnsByCaption, IEnumerable<(String Name, Int32? Id)> newColumns)
        {
            // A new column counts as existing when its id is a key of the first dictionary or its
            // name is a caption in the second; e.g. with a column captioned "Total", adding a
            // property named "Total" asks a question that lists "Total".
            var existing = newColumns
                .Where(x => (x.Id.HasValue && columnsByCustomPropertyKey.ContainsKey(x.Id.Value)) || (x.Name != null && columnsByCaption.ContainsKey(x.Name)))
                .Select(x => x.Name)
                .ToArray();
            if (existing.Length == 0)
            {
                return AddCustomColumnActionMode.Add;
            }
            var text = String.Format(LocalizationResource.TheListAlreadyHasTheColumns0ReplaceThem, String.Join(", ", existing));
            return Application.ShowQuestion(text, LocalizationResource.Columns, VELTETOR.Enterprise.UI.Dialogs.MessageDialogButtons.YesNoCancel) switch
            {
                VELTETOR.Enterprise.UI.Dialogs.GeneralDialogResult.Yes => AddCustomColumnActionMode.Replace,
                VELTETOR.Enterprise.UI.Dialogs.GeneralDialogResult.No => AddCustomColumnActionMode.Add,
                _ => AddCustomColumnActionMode.Cancel
            };
        }

        private void AddCustomColumnActionOnExecute(PopupWindowExecuteContext context)
        {
            // Works only for an ElrivioGridListEditor with a list model implementing
            // IElrivioModelListViewWin; otherwise it returns without changes.
            if (this.View.Model is not IElrivioModelListViewWin listModel)
            {
                return;
            }

            if (!this.IsGridListEditor(out var wrapper))
            {
                return;
            }

            if (wrapper.GridListEditor is not ElrivioGridListEditor gridListEditor)
            {
                return;
            }
            // Writes the grid's current state into the model before the model is edited, so
            // ApplyModel below starts from that state.
            gridListEditor.SaveModel();

            var popup = context.GetPopupWindowCurrentObject<AddCustomColumnDialog>();
            var model = (ModelApplicationBase)listModel.Application;
            // The edits are made with the model's current aspect switched to string.Empty; finally
            // restores the previous aspect even when an exception is thrown.
            var oldAspect = model.CurrentAspect;

            // All unbound columns keyed by node Id. Replace mode takes reused and removed columns
            // out of it, and Add mode shifts the remaining ones behind the new columns.
            var columnsWithCustomPropertyKey = listModel.UnboundColumns
                .ToDictionary(x => x.Id);

            // Unbound columns grouped by caption, skipping those without one.
            var nameGroups = listModel.UnboundColumns
                .Where(x => x.Caption != null)
                .GroupBy(x => x.Caption!)
                .ToDictionary(x => x.Key, x => x.ToArray());

            if (popup.Source == CustomColumnSource.CustomSchema)
            {
                // An empty selection means the popup ran in a state it should not allow, so it
                // throws.
                if (popup.SelectedCustomProperties.Count == 0)
                {
                    throw new InvalidOperationException($"Popup action should not be executable when {nameof(AddCustomColumnDialog)}.{nameof(AddCustomColumnDialog.Source)} == {nameof(CustomColumnSource.CustomSchema)} and has 0 selected properties from the {nameof(CustomPropertySchema)}!");
                }

                var newIndex = 0;

                // Columns that came from custom properties, grouped by their key, for matching in
                // Replace mode.
                var columnsFromCustomPropertyById = listModel.UnboundColumns
                    .Where(x => x.CustomPropertyKey != null)
                    .GroupBy(x => x.CustomPropertyKey!.Value)
                    .ToDictionary(x => x.Key, x => x.ToArray());

                var mode = this.GetColumnActionMode(columnsFromCustomPropertyById, nameGroups, popup.SelectedCustomProperties.Select(x => (x.Name, (int?)x.Id)));

                if (mode == AddCustomColumnActionMode.Cancel)
                {
                    return;
                }

                try
                {
                    model.SetCurrentAspect(string.Empty);

                    foreach (var customProperty in popup.SelectedCustomProperties)
                    {
                        IModelUnboundColumn? unboundColumn = null;
                        // Replace reuses the first column found, searching by custom property key
                        // and then by caption, and removes every further match that is still
                        // tracked. E.g. key matches A and B plus a caption match C: A is reused,
                        // and B and C are removed. The Remove check keeps the reused column, or
                        // one already removed, from being removed again.
                        if (mode == AddCustomColumnActionMode.Replace)
                        {
                            if (columnsFromCustomPropertyById.TryGetValue(customProperty.Id, out var columnsFromCustomProperty))
                            {
                                foreach (var c in columnsFromCustomProperty)
                                {
                                    if (unboundColumn == null)
                                    {
                                        unboundColumn = c;
                                        columnsWithCustomPropertyKey.Remove(unboundColumn.Id);
                                    }
                                    else
                                    {
                                        if (columnsWithCustomPropertyKey.Remove(c.Id))
                                        {
                                            c.Remove();
                                        }
                                    }
                                }
                            }

                            if (nameGroups.TryGetValue(customProperty.Name, out var columnsWithSameNameAsCustomProperty))
                            {
                                foreach (var c in columnsWithSameNameAsCustomProperty)
                                {
                                    if (unboundColumn == null)
                                    {
                                        unboundColumn = c;
                                        columnsWithCustomPropertyKey.Remove(unboundColumn.Id);
                                    }
                                    else
                                    {
                                        if (columnsWithCustomPropertyKey.Remove(c.Id))
                                        {
                                            c.Remove();
                                        }
                                    }
                                }
                            }
                        }

                        // When no column can be reused, a new node is added with the property name
                        // plus a GUID in "N" format as Id, so ids do not clash.
                        if (unboundColumn == null)
                        {
                            var id = $"{customProperty.Name}-{Guid.NewGuid():N}";
                            unboundColumn = listModel.UnboundColumns.AddNode<IModelUnboundColumn>(id);
                        }

                        unboundColumn.CustomPropertyKey = customProperty.Id;
                        unboundColumn.Caption = customProperty.Name;
                        unboundColumn.DisplayFormat = customProperty.DisplayFormat;
                        // Maps each custom property data type to an unbound column type; any other
                        // value throws.
                        unboundColumn.DataType = customProperty.DataType switch
                        {
                            CustomPropertyDataType.String => UnboundColumnDataType.String,
                            CustomPropertyDataType.Boolean => UnboundColumnDataType.Boolean,
                            CustomPropertyDataType.Integer => UnboundColumnDataType.Integer,
                            CustomPropertyDataType.Double => UnboundColumnDataType.Double,
                            CustomPropertyDataType.Date => UnboundColumnDataType.DateTime,
                            _ => throw ElrivioNotSupportedException.Create(customProperty.DataType)
                        };

                        String? contextObjectAlias = null;
                        // Path properties are evaluated against the path chosen in the dialog,
                        // when one is selected.
                        if (customProperty.PropertyType == CustomPropertyType.Path && popup.Path.SelectedItem.Value != null)
                        {
                            contextObjectAlias = popup.Path.SelectedItem.Value.Path;
                        }

                        unboundColumn.Expression = customProperty.GetExpression(contextObjectAlias);

                        // In Add mode the new columns take indices 0, 1, 2 and onward, in
                        // selection order.
                        if (mode == AddCustomColumnActionMode.Add)
                        {
                            ((IModelNode)unboundColumn).Index = newIndex++;
                        }
                    }

                    if (mode == AddCustomColumnActionMode.Add)
                    {
                        // Each existing column is then shifted by the number of new columns, which
                        // puts the new ones first; e.g. two new columns move existing indices 0,
                        // 1, 2 to 2, 3, 4.
                        foreach (var item in columnsWithCustomPropertyKey.Values)
                        {
                            ((IModelNode)item).Index = item.Index + newIndex;
                        }
                    }
                }
                finally
                {
                    model.SetCurrentAspect(oldAspect);
                }
            }
            else if (popup.Source == CustomColumnSource.Expression)
            {
                // Validation is expected to supply a result type; without one, the method throws.
                if (!popup.ExpressionResult.HasValue)
                {
                    throw new InvalidOperationException($"{nameof(AddCustomColumnDialog)} must have {nameof(AddCustomColumnDialog.ExpressionResult)}! This must be handled by validation!");
                }

                // Expression columns match only by caption, so an empty id dictionary is passed.
                var mode = this.GetColumnActionMode(new Dictionary<Int32, IModelUnboundColumn[]>(), nameGroups, (popup.Caption, (Int32?)null).ToEnumerable());

                if (mode == AddCustomColumnActionMode.Cancel)
                {
                    return;
                }

                try
                {
                    model.SetCurrentAspect(string.Empty);

                    // Compare Caption of column with something other than Caption causes problems with multiple selected columns of different types.
                    IModelUnboundColumn? unboundColumn = null;
                    // Replace reuses the first column with the same caption and removes the other
                    // tracked ones.
                    if (mode == AddCustomColumnActionMode.Replace && nameGroups.TryGetValue(popup.Caption, out var columnsWithSameNameAsCustomProperty))
                    {
                        foreach (var c in columnsWithSameNameAsCustomProperty)
                        {
                            if (unboundColumn == null)
                            {
                                unboundColumn = c;
                                columnsWithCustomPropertyKey.Remove(unboundColumn.Id);
                            }
                            else
                            {
                                if (columnsWithCustomPropertyKey.Remove(c.Id))
                                {
                                    c.Remove();
                                }
                            }
                        }
                    }

                    if (unboundColumn == null)
                    {
                        var id = $"{popup.Caption}-{Guid.NewGuid():N}";
                        unboundColumn = listModel.UnboundColumns.AddNode<IModelUnboundColumn>(id);
                    }
                    unboundColumn.DisplayFormat = popup.DisplayFormat;
                    unboundColumn.DataType = popup.ExpressionResult.Value;
                    unboundColumn.Expression = popup.Expression;
                    unboundColumn.Caption = popup.Caption;
                    // Clearing the key means a reused column is no longer matched by custom
                    // property key later on.
                    unboundColumn.CustomPropertyKey = null;

                    // Add puts the new column at index 0 and shifts each existing column by one.
                    if (mode == AddCustomColumnActionMode.Add)
                    {
                        foreach (var item in columnsWithCustomPropertyKey.Values)
                        {
                            ((IModelNode)item).Index = item.Index + 1;
                        }
                        ((IModelNode)unboundColumn).Index = 0;
                    }
                }
                finally
                {
                    model.SetCurrentAspect(oldAspect);
                }
            }
            else
            {
                // Any other dialog source throws.
                throw ElrivioNotSupportedException.Create(popup.Source);
            }

            // Pushes the edited model into the grid so the new or replaced columns appear.
            gridListEditor.ApplyModel();

            // Save the model so the unbound column properties are present when the
            // ElrivioGridView wrapper is rebuilt on ListView_SelectionChanged after the popup closes.
            gridListEditor.SaveModel();
        }

        private void AddCustomColumnActionOnCreatePopupWindow(PopupWindowCreateContext context)
        {
            // A view without type info throws here; the dialog is built on the popup object
            // space's session and the type's XPO class info.
            var typeInfo = this.View?.ObjectTypeInfo?.ToElrivioTypeInfo() ?? throw new InvalidOperationException("This action should not be active if current type does not have a XPClassInfo!");
            var popup = new AddCustomColumnDialog(((IElrivioSessionProvider)context.ObjectSpace).ElrivioSession, typeInfo.XPClassInfo);

            // When a custom schema path register exists and the controller has a type info, each
            // path registered for that type becomes a choice in the dialog's Path list;
            // AddCustomColumnActionOnExecute later reads that choice for Path properties.
            var register = ElrivioApplication.ElrivioModules.CustomProperties.CustomSchemaPathRegister;
            if (register != null && this.TypeInfo is not null)
            {
                var paths = register.GetPaths(this.TypeInfo);
                if (paths != null)
                {
                    foreach (var path in paths)
                    {
                        popup.Path.AddItem(path.Caption, path);
                    }
                }
            }

            context.ObjectToShow = popup;
        }
    }
}
