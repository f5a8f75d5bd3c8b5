/*
 * Manages list views whose editor is a pivot grid. UpdateActions enables the five pivot actions
 * only while the editor is a pivot, and forces DataView access with no row limit. Once the grid
 * control exists, OnViewControlsCreated removes irrelevant fields and sets formats and captions
 * through PivotHelper, sharing a per-activation ModelCache. The mode action switches between
 * standard mode (DataView, unlimited) and design mode (Client, 1000 rows) and then recreates the
 * frame's view; the resulting design flag decides whether the wizard menu item is visible.
 * OnDeactivated unhooks the handlers that activation and control creation attached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.XtraPivotGrid;
using VELTETOR.Enterprise.Xaf.Win.Code.Pivot;
using VELTETOR.Enterprise.Xaf.Win.Editors;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.PivotGrid.Win;
using VELTETOR.Enterprise.UI.Alert;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Code.Tags;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers {
    public class PivotGridViewController : ElrivioWinViewController {
        /// <summary>
        /// The two choice item IDs; InitializeComponent assigns them to the mode action's items,
        /// and the mode handler and UpdateActions compare against them, so they must stay in step.
        /// </summary>
        private const string PIVOT_USER_MODE_ID = "User";
        private const string PIVOT_DESIGNER_MODE_ID = "Design";

        /// <summary>
        /// Created lazily by the getter below, so Clear in OnActivated and OnDeactivated never
        /// meets null; it is emptied on both so model classes are not carried across activations.
        /// </summary>
        private Dictionary<Type, IModelClass> modelCache;
        private Dictionary<Type, IModelClass> ModelCache {
            get {
                if (modelCache == null) {
                    modelCache = new Dictionary<Type, IModelClass>();
                }
                return modelCache;
            }
        }

        /// <summary>
        /// Written only by the mode action handler and read by the popup handler; it starts false,
        /// so the wizard item stays hidden until design mode is chosen.
        /// </summary>
        private bool IsInDesignerMode { get; set; }

        /// <summary>
        /// In some cases, this action needs to be inactive on Permission Policy forms (when changes should not be saved)
        /// </summary>
        public override bool ShowActionsInPermissionLookup => false;

        private IContainer components;
        private SimpleAction PivotRemoveAllIrrelevantFieldsAction;
        private SimpleAction PivotAddAllRelevantFieldsAction;
        private SimpleAction ClearFilterAreaAction;
        private SimpleAction MoveToFilterAreaAction;
        private SingleChoiceAction ChangePivotDataSourceAction;

        public PivotGridViewController() {
            InitializeComponent();
        }

        /// <summary>
        /// UpdateActions runs before the EditorChanged subscription, so actions are correct for the
        /// current editor and are then re-evaluated whenever the list view swaps editors.
        /// </summary>
        protected override void OnActivated() {
            base.OnActivated();
            UpdateActions();
            ModelCache.Clear();
            if (IsListView(out var listView)) {
                listView.EditorChanged += View_EditorChanged;
                //pokud je EditorType deklarován na StandardPivotGrid, tak není vydefinován detail view (který na základě
                //atributů Model.Filter obsahuje nastavení vychozího filtru) a je nutné zde neparádní explicitně
                //vymazat filtr na modelu
                if (typeof(PivotGridListEditor).IsAssignableFrom(listView.Model.EditorType)) {
                    listView.Model.Filter = null;
                }
            }
        }

        /// <summary>
        /// All five actions share one reason key, so each call overwrites that key's earlier value
        /// instead of adding another entry to the Active list.
        /// </summary>
        private void UpdateActions() {
            bool active = IsPivotGridListEditor();
            string reason = "Editor is not Pivot";
            PivotRemoveAllIrrelevantFieldsAction.Active.SetItemValue(reason, active);
            PivotAddAllRelevantFieldsAction.Active.SetItemValue(reason, active);
            ClearFilterAreaAction.Active.SetItemValue(reason, active);
            MoveToFilterAreaAction.Active.SetItemValue(reason, active);
            ChangePivotDataSourceAction.Active.SetItemValue(reason, active);
            //pokud editor je pivot, nastavim přístup k záznamům na DataView
            if (active && this.IsListView(out var listView)) {
                // The model is only rewritten when it is not already DataView, so an existing
                // TopReturnedObjects under DataView is kept. For example, a model left at Client
                // with 1000 rows becomes DataView with 0 (no limit), and the selection then resets
                // to the standard item.
                if (listView.Model.DataAccessMode != CollectionSourceDataAccessMode.DataView) {
                    listView.Model.DataAccessMode = CollectionSourceDataAccessMode.DataView;
                    listView.Model.TopReturnedObjects = 0; //nechceme, aby se vracel jen omezený počet záznamů
                }
                //nastavení výchozího zobrazení vlastnosti (standardní Pivot Mode)
                ChangePivotDataSourceAction.SelectedItem =
                    ChangePivotDataSourceAction.Items.FindItemByID(PIVOT_USER_MODE_ID);
            }
        }

        private void View_EditorChanged(object sender, EventArgs e) {
            UpdateActions();
        }

        protected override void OnViewChanging(View view) {
            base.OnViewChanging(view);
        }

        protected override void OnViewChanged() {
            base.OnViewChanged();
        }

        protected override void OnViewControlsCreated() {
            base.OnViewControlsCreated();
            // Runs only after the grid control exists, because PivotControl and its Fields are
            // needed here; AllowHideFields Always lets the user hide any field.
            if (IsPivotGridListEditor(out var listViewEditor)) {
                listViewEditor.PivotControl.FieldAreaChanging += Control_FieldAreaChanging;
                listViewEditor.PivotControl.OptionsCustomization.AllowHideFields = AllowHideFieldsType.Always;

                var modelListView = View.Model as IModelListView;
                //cyklus v obráceném pořadí - odebrání pole neposune indexy polí, která se ještě mají projít
                for (int i = listViewEditor.PivotControl.Fields.Count - 1; i >= 0; i--) {
                    var field = listViewEditor.PivotControl.Fields[i];
                    if (field == null) {
                        continue;
                    }
                    // Irrelevant fields are removed before formatting, and continue skips the
                    // format and caption work for them.
                    if (!PivotHelper.IsRelevantField(field, listViewEditor.ListView)) {
                        listViewEditor.PivotControl.Fields.RemoveAt(i);
                        continue;
                    }
                    //this method reads application model (warning: if this code will be made configurable throw an model, caching model call NumericFormat and DateTime MIGHT be moved to BeforeShow method)
                    PivotHelper.SetPivotGridFieldFormat(field, modelListView, ModelCache);
                    PivotHelper.SetPivotFieldCaptionFromModel(field, listViewEditor.ListView);
                }

                listViewEditor.PivotControl.PopupMenuShowing += Control_PopupMenuShowing;
            }
        }

        void Control_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e) {
            // Only the header area menu is touched, and the wizard entry is assumed to sit at
            // index 2. A blank caption becomes an empty string, which matches neither word, so
            // that item keeps its visibility.
            if (e.MenuType == PivotGridMenuType.HeaderArea) {
                var wizardItem = e.Menu.Items[2];
                string caption = string.IsNullOrWhiteSpace(wizardItem.Caption) ? string.Empty : wizardItem.Caption.ToLowerInvariant();
                if (caption.Contains("průvodce") || caption.Contains("wizard")) {  //Výraz "Průvodce" pro zapnutou český, "Wizard" - pro anglickou verzi
                    wizardItem.Visible = IsInDesignerMode;
                }
            }
        }

        /// <summary>
        /// Re-applies the field format each time a field is about to move between areas, reusing
        /// the same cache as the initial pass.
        /// </summary>
        void Control_FieldAreaChanging(object sender, PivotAreaChangingEventArgs e) {
            PivotHelper.SetPivotGridFieldFormat(e.Field, View.Model as IModelListView, ModelCache);
        }

        protected override void OnDeactivated() {
            if (IsListView(out var listView)) {
                listView.EditorChanged -= View_EditorChanged;
            }
            // The PivotControl null check covers deactivation before controls were created, when
            // no handlers were attached; the cache is cleared before base deactivation.
            if (IsPivotGridListEditor(out var listEditor) && listEditor.PivotControl != null) {
                listEditor.PivotControl.FieldAreaChanging -= Control_FieldAreaChanging;
                listEditor.PivotControl.PopupMenuShowing -= Control_PopupMenuShowing;
            }
            ModelCache.Clear();
            base.OnDeactivated();
        }

        /// <summary>
        /// Each action handler does nothing unless the editor is a pivot, and otherwise hands the
        /// grid and list view to PivotHelper.
        /// </summary>
        private void AddAllRelevantFieldsAction_Execute(object sender,
                                                        SimpleActionExecuteEventArgs
                                                            e) {
            if (IsPivotGridListEditor(out var listEditor)) {
                PivotHelper.AddAllRelevantFields(listEditor.PivotControl, listEditor.ListView);
            }
        }

        private void PivotRemoveAllIrrelevantFieldsAction_Execute(object sender,
                SimpleActionExecuteEventArgs e) {
            if (IsPivotGridListEditor(out var listEditor)) {
                PivotHelper.RemoveAllIrrelevantFields(listEditor.PivotControl, listEditor.ListView);
            }
        }

        /// <summary>
        /// The filter-area helpers take the list view's model rather than the list view itself.
        /// </summary>
        private void ClearFilterAreaAction_Execute(object sender, SimpleActionExecuteEventArgs e) {
            if (IsPivotGridListEditor(out var listEditor)) {
                PivotHelper.ClearFilterArea(listEditor.PivotControl, listEditor.ListView.Model);
            }
        }

        private void MoveToFilterAreaAction_Execute(object sender, SimpleActionExecuteEventArgs e) {
            if (IsPivotGridListEditor(out var listEditor)) {
                PivotHelper.MoveToFilterArea(listEditor.PivotControl, listEditor.ListView.Model);
            }
        }

        private void ChangePivotDataSourceAction_Execute(object sender,
                SingleChoiceActionExecuteEventArgs e) {
            // A missing selection leaves the mode and the view unchanged.
            if (e.SelectedChoiceActionItem == null) {
                return;
            }
            if (IsPivotGridListEditor(out var listEditor)) {
                // The cast relies on the controller targeting only ListView, as set by TypeOfView
                // in InitializeComponent.
                var listView = (ListView) View;
                if (e.SelectedChoiceActionItem.Id == PIVOT_USER_MODE_ID) {
                    // v druhem pripade nastavim mode na DataView aby se mi prekreslil 
                    listView.Model.DataAccessMode = CollectionSourceDataAccessMode.DataView;
                    listView.Model.TopReturnedObjects = 0; //nechceme, aby se vracel jen omezený počet záznamů
                    IsInDesignerMode = false;
                } else if (e.SelectedChoiceActionItem.Id == PIVOT_DESIGNER_MODE_ID) {
                    // V pripade, ze som v designer modu, potrebujem spravny PivotWizzard, takze musim nastavit DataAccessMode na Client
                    listView.Model.DataAccessMode = CollectionSourceDataAccessMode.Client;
                    //nastavim max moznej pocet zaznamu - 1000 zaznamu
                    listView.Model.TopReturnedObjects = 1000;
                    IsInDesignerMode = true;
                }

                // The model changes only take effect on a freshly created view, so the frame's
                // view is rebuilt from the same view ID after either mode change.
                ViewExtension.RecreateFrameView(Frame, listView.Id);

                // The alert is shown only when switching into design mode, after the view has been
                // recreated.
                if (e.SelectedChoiceActionItem.Id == PIVOT_DESIGNER_MODE_ID) {
                    string alertCaption =
                        LocalizationResource
                            .VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_PivotGridControllers_PivotGridViewController_ChangePivotDataSourceAction_Execute_PivotDesignModeEnabled;
                    string alertDescription =
                        LocalizationResource
                            .VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_PivotGridControllers_PivotGridViewController_ChangePivotDataSourceAction_Execute_PivotDesignModeRecordLimit;
                    XafApplicationExtension.ShowAlert(Application, new ElrivioAlertInfo(alertCaption, alertDescription), "DesignModeEnabled", true);
                }
            }
        }

        protected override bool IsRelevant(XafApplication application, IViewTag viewTag) {
            if (!base.IsRelevant(application, viewTag)) {
                return false;
            }
            // A null viewTag yields null, which is not equal to Pivot, so the controller is
            // irrelevant when no tag is given even if the base check passes.
            return viewTag?.ListEditorType == KnownListEditorType.Pivot;
        }

        protected override void Dispose(bool disposing) {
            // The container owns the five actions, since each is constructed with it, so disposing
            // it disposes them.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the actions, attaches their Execute handlers and registers them, then restricts
        /// the controller to list views; the choice items get their IDs from the mode constants.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            DevExpress.ExpressApp.Actions.ChoiceActionItem choiceActionItem1 =
                new DevExpress.ExpressApp.Actions.ChoiceActionItem();
            DevExpress.ExpressApp.Actions.ChoiceActionItem choiceActionItem2 =
                new DevExpress.ExpressApp.Actions.ChoiceActionItem();
            this.PivotRemoveAllIrrelevantFieldsAction = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
            this.PivotAddAllRelevantFieldsAction = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
            this.ClearFilterAreaAction = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
            this.MoveToFilterAreaAction = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
            this.ChangePivotDataSourceAction = new DevExpress.ExpressApp.Actions.SingleChoiceAction(this.components);
            // 
            // PivotRemoveAllIrrelevantFieldsAction
            // 
            this.PivotRemoveAllIrrelevantFieldsAction.Caption = "Remove All Irrelevant Fields";
            this.PivotRemoveAllIrrelevantFieldsAction.Category = "ViewOperations";
            this.PivotRemoveAllIrrelevantFieldsAction.ConfirmationMessage = null;
            this.PivotRemoveAllIrrelevantFieldsAction.Id = "PivotRemoveAllIrrelevantFieldsAction";
            this.PivotRemoveAllIrrelevantFieldsAction.ImageName = "Action_RemoveAllIrrelevantFields";
            this.PivotRemoveAllIrrelevantFieldsAction.ToolTip = null;
            this.PivotRemoveAllIrrelevantFieldsAction.Execute +=
                new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(
                    this.PivotRemoveAllIrrelevantFieldsAction_Execute);
            // 
            // PivotAddAllRelevantFieldsAction
            // 
            this.PivotAddAllRelevantFieldsAction.Caption = "Add All Relevant Fields";
            this.PivotAddAllRelevantFieldsAction.Category = "ViewOperations";
            this.PivotAddAllRelevantFieldsAction.ConfirmationMessage = null;
            this.PivotAddAllRelevantFieldsAction.Id = "PivotAddAllRelevantFieldsAction";
            this.PivotAddAllRelevantFieldsAction.ImageName = "Action_AddAllRelevantFields";
            this.PivotAddAllRelevantFieldsAction.ToolTip = null;
            this.PivotAddAllRelevantFieldsAction.Execute +=
                new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(this
                    .AddAllRelevantFieldsAction_Execute);
            // 
            // ClearFilterAreaAction
            // 
            this.ClearFilterAreaAction.Caption = "Clear Filter Area";
            this.ClearFilterAreaAction.Category = "ViewOperations";
            this.ClearFilterAreaAction.ConfirmationMessage = null;
            this.ClearFilterAreaAction.Id = "ClearFilterAreaAction";
            this.ClearFilterAreaAction.ImageName = "Action_ClearFilterArea";
            this.ClearFilterAreaAction.PaintStyle = DevExpress.ExpressApp.Templates.ActionItemPaintStyle.Image;
            this.ClearFilterAreaAction.ToolTip = null;
            this.ClearFilterAreaAction.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(
                this.ClearFilterAreaAction_Execute);
            // 
            // MoveToFilterAreaAction
            // 
            this.MoveToFilterAreaAction.Caption = "Move To Filter Area";
            this.MoveToFilterAreaAction.Category = "ViewOperations";
            this.MoveToFilterAreaAction.ConfirmationMessage = null;
            this.MoveToFilterAreaAction.Id = "MoveToFilterAreaAction";
            this.MoveToFilterAreaAction.ImageName = "Action_MoveToFilterArea";
            this.MoveToFilterAreaAction.ToolTip = null;
            this.MoveToFilterAreaAction.PaintStyle = DevExpress.ExpressApp.Templates.ActionItemPaintStyle.Image;
            this.MoveToFilterAreaAction.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(
                this.MoveToFilterAreaAction_Execute);
            // 
            // ChangePivotDataSourceAction
            // 
            this.ChangePivotDataSourceAction.Caption = "Pivot Mode";
            this.ChangePivotDataSourceAction.Category = "ViewOperations";
            this.ChangePivotDataSourceAction.ConfirmationMessage = null;
            this.ChangePivotDataSourceAction.Id = "ChangePivotDataSourceAction";
            choiceActionItem1.Caption = "Standard Pivoting Mode";
            choiceActionItem1.Id = PIVOT_USER_MODE_ID;
            choiceActionItem1.ImageName = null;
            choiceActionItem1.Shortcut = null;
            choiceActionItem1.ToolTip = null;
            choiceActionItem2.Caption = "Pivot Design Mode";
            choiceActionItem2.Id = PIVOT_DESIGNER_MODE_ID;
            choiceActionItem2.ImageName = null;
            choiceActionItem2.Shortcut = null;
            choiceActionItem2.ToolTip = null;
            this.ChangePivotDataSourceAction.Items.Add(choiceActionItem1);
            this.ChangePivotDataSourceAction.Items.Add(choiceActionItem2);
            this.ChangePivotDataSourceAction.ShowItemsOnClick = true;
            this.ChangePivotDataSourceAction.ToolTip = null;
            this.ChangePivotDataSourceAction.Execute +=
                new DevExpress.ExpressApp.Actions.SingleChoiceActionExecuteEventHandler(this
                    .ChangePivotDataSourceAction_Execute);
            // 
            // PivotGridViewController
            // 
            this.Actions.Add(this.PivotRemoveAllIrrelevantFieldsAction);
            this.Actions.Add(this.PivotAddAllRelevantFieldsAction);
            this.Actions.Add(this.ClearFilterAreaAction);
            this.Actions.Add(this.MoveToFilterAreaAction);
            this.Actions.Add(this.ChangePivotDataSourceAction);
            this.TargetViewType = DevExpress.ExpressApp.ViewType.ListView;
            this.TypeOfView = typeof(DevExpress.ExpressApp.ListView);
        }
    }
}
