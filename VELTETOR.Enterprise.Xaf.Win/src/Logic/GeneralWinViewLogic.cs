/*
 * Adds WinForms behaviour to XAF list and detail views: validation as values are edited, layout
 * item styling, hints on empty editors, locking and simultaneous-change alerts, keyboard shortcuts
 * for documentation, and tooltips for disabled check boxes. OnActivated picks the list or detail
 * branch, builds the matching ImmediateValidation and hooks layout, lock and label events.
 * OnViewControllersActivated hooks the form's Shown event. OnViewControlsCreated then tunes the
 * created controls. OnDeactivated removes the handlers that activation added and disposes the
 * tooltip controller. Frame controllers are looked up lazily and cached in fields, so later
 * handlers reuse the same instances.
 */
#region using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Win.SystemModule;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.ExpressApp.Win.Layout;
using DevExpress.ExpressApp.Win.Templates.ActionContainers;
using DevExpress.Utils;

using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.DMS;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using DevExpress.ExpressApp.Layout;
using DevExpress.ExpressApp.Model.NodeGenerators;
using DevExpress.ExpressApp.Xpo;
using DevExpress.XtraTab;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.Filtering;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ListAndDetailView;
using VELTETOR.Enterprise.UI.ApplicationModelling.Layout;
using VELTETOR.Enterprise.Xaf.Win.Editors;
using VELTETOR.Enterprise.Xaf.Win.Editors.TokenEditor;
using System.ComponentModel;
using VELTETOR.Enterprise.Xaf.Win.Code.Validation;
using System.Drawing;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Templates;
using VELTETOR.Enterprise.BusinessModelling.ObjectLocking;
using VELTETOR.Enterprise.UI.Alert;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Logic;
using VELTETOR.Enterprise.Xaf.Win.Controllers;

#endregion

namespace VELTETOR.Enterprise.Xaf.Win.Logic
{
    /// <summary>
    /// View logic that the framework drives through its activation, controls-created and
    /// deactivation overrides; every handler below is subscribed from one of these steps.
    /// </summary>
    public class GeneralWinViewLogic : ElrivioWinViewLogic
    {
        /// <summary>
        /// View ids compared with View.Id in OnViewControlsCreated; grids in these two views are
        /// forced to single-row selection.
        /// </summary>
        public const string DOCUMENTTYPE_CHOOSER_LISTVIEW = "DocumentType_Chooser_ListView";
        public const string DOCUMENT_SINGLESELECT_LISTVIEW = "Document_SingleSelect_ListView";

        /// <summary>
        /// Cache behind LayoutManager; it is filled only when the view is a detail view whose
        /// layout manager is a WinLayoutManager.
        /// </summary>
        private WinLayoutManager layoutManager;
        private ListViewProcessCurrentObjectController listViewProcessCurrentObjectController;
        private SysAdminViewController sysAdminViewController;
        private LockController lockController;
        private GeneralViewController generalViewController;
        /// <summary>
        /// Resolves the layout manager on first read and caches it; for a list view it returns
        /// null, and the lookup is tried again on every read.
        /// </summary>
        public WinLayoutManager LayoutManager
        {
            get
            {
                DetailView detailView;
                if (layoutManager == null && IsDetailView(out detailView))
                {
                    // A direct cast, so a detail view whose layout manager is not a
                    // WinLayoutManager throws here instead of yielding null.
                    layoutManager = ((WinLayoutManager)detailView.LayoutManager);
                }
                return layoutManager;
            }
        }
        /// <summary>
        /// Null when Frame is null or the controller is not registered; a null result is not
        /// cached, so later reads look it up again.
        /// </summary>
        private ListViewProcessCurrentObjectController ListViewProcessCurrentObjectController
        {
            get
            {
                if (listViewProcessCurrentObjectController == null)
                {
                    listViewProcessCurrentObjectController = Frame?.GetController<ListViewProcessCurrentObjectController>();
                }
                return listViewProcessCurrentObjectController;
            }
        }
        /// <summary>
        /// The controller is looked up only when the current user has a system account; for other
        /// users this stays null, and Ctrl+Alt+F1 in Form_KeyDown does nothing.
        /// </summary>
        internal SysAdminViewController SysAdminViewController
        {
            get
            {
                if (sysAdminViewController == null && ICurrentUserProviderExtension.HasCurrentUserSystemAccount((ICurrentUserProvider)ObjectSpace))
                {
                    sysAdminViewController = Frame.GetController<SysAdminViewController>();
                }
                return sysAdminViewController;
            }
        }
        /// <summary>
        /// The WinForms LockController is named in full; its simultaneous-modification event is
        /// hooked in OnActivated and unhooked in OnDeactivated.
        /// </summary>
        internal LockController LockController
        {
            get
            {
                if (lockController == null)
                {
                    lockController = Frame.GetController<DevExpress.ExpressApp.Win.SystemModule.LockController>();
                }
                return lockController;
            }
        }
        /// <summary>
        /// Used as the owner when customizing static text items, and as the source of the
        /// documentation action run by F1.
        /// </summary>
        internal GeneralViewController GeneralViewController
        {
            get
            {
                if (generalViewController == null)
                {
                    generalViewController = Frame.GetController<GeneralViewController>();
                }
                return generalViewController;
            }
        }
        /// <summary>
        /// Set in OnActivated to the list or detail variant; each lifecycle override forwards its
        /// event to this object.
        /// </summary>
        public ImmediateValidation ImmediateValidation
        {
            get;
            private set;
        }

        private WinModificationsController NewObjectModificationController { get; set; }

        public GeneralWinViewLogic()
        {
        }
        /// <summary>
        /// The list branch and the detail branch exclude each other; the lock and validation steps
        /// after them run for both.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();
            DevExpress.ExpressApp.ListView listView;
            if (IsListView(out listView))
            {
                ImmediateValidation = new ImmediateValidationListView(listView, Frame);
                // Only non-persistent list views shown in a lookup popup get the edit action
                // enabled, and only when the process-current-object controller exists in the
                // frame.
                if (listView.ObjectTypeInfo != null && !listView.ObjectTypeInfo.IsPersistent && Frame.Template is ILookupPopupFrameTemplate && ListViewProcessCurrentObjectController != null)
                {
                    this.EnableEditActionInNonPersistentView(this.ListViewProcessCurrentObjectController);
                }
            }
            else
            {
                DetailView detailView;
                if (IsDetailView(out detailView))
                {
                    ImmediateValidation = new ImmediateValidationDetailView(detailView);
                    
                    // ItemCreated must be subscribed before the layout builds its items, because
                    // only items created after this point pass through LayoutManager_ItemCreated.
                    WinLayoutManager winLayoutManager = detailView.LayoutManager as WinLayoutManager;
                    if (winLayoutManager != null)
                    {
                        winLayoutManager.ItemCreated += LayoutManager_ItemCreated;
                        // HTML formatting lets the HTML captions enabled per item in
                        // LayoutManager_ItemCreated render as markup.
                        winLayoutManager.SetHtmlFormattingEnabled(true);
                    }

                    // Raises an alert when the first selected object is locked, so the user sees
                    // why fields may be read-only.
                    ShowLockingReasonsInAlerter();
                    // Each static text item whose control is a LabelControl routes its hyperlink
                    // clicks to LabelControl_HyperlinkClick.
                    detailView.CustomizeViewItemControl<ViewItem>(GeneralViewController, delegate(ViewItem i)
                    {
                        if (i is DevExpress.ExpressApp.Win.Editors.StaticTextViewItem)
                        {
                            LabelControl labelControl = i.Control as LabelControl;
                            if (labelControl != null)
                            {
                                labelControl.HyperlinkClick += LabelControl_HyperlinkClick;
                            }
                        }
                    });
                }
            }

            // Reading the property caches the controller in lockController; OnDeactivated reads
            // that field directly to unsubscribe.
            if (LockController != null)
            {
                LockController.CustomProcessSimultaneousModificationsException += LockController_CustomProcessSimultaneousModificationsException;
            }
           
            // A validator that is not enabled receives no lifecycle calls here or in
            // OnViewControlsCreated.
            if (ImmediateValidation != null && ImmediateValidation.IsEnabled)
            {
                ImmediateValidation.HandleOnActivatedEvent();
            }
        }

        /// <summary>
        /// Runs after the view's controls exist, so the split container, grid columns and layout
        /// container can be reached directly.
        /// </summary>
        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();
            DevExpress.ExpressApp.ListView listView;
            if (IsListView(out listView))
            {
                if (listView.LayoutManager != null)
                {
                    DevExpress.ExpressApp.Win.Layout.SplitContainer splitContainer = listView.LayoutManager.Container as DevExpress.ExpressApp.Win.Layout.SplitContainer;

                    if (splitContainer != null)
                    {
                        var modelListView = listView.Model;

                        if (modelListView != null)
                        {
                            var modelSource = modelListView.SplitLayout as IModelListAndDetailViewSplitFixedPanelMode;
                            if (modelSource != null)
                            {
                                // BothPanels maps to FixedPanel.None, and every other value is
                                // cast by number. For example, a model value equal to
                                // FixedPanel.Panel2 (2) fixes the second panel. Every other
                                // GeneralSplitFixedPanel member must keep the same numeric value
                                // as its FixedPanel counterpart.
                                splitContainer.FixedPanel = modelSource.SplitFixedPanelMode == GeneralSplitFixedPanel.BothPanels ? System.Windows.Forms.FixedPanel.None : (System.Windows.Forms.FixedPanel)modelSource.SplitFixedPanelMode;
                            }
                        }
                    }
                }
                // Applies the per-column filter settings from the model to every grid-like column.
                UpdateColumnsByModel();

                IGridListWrapper gridListWrapper;
                // Every guard must hold: the editor is a grid list editor, its GridView and
                // OptionsSelection exist, and the view id is one of the two constants.
                if (IsGridListEditor(out gridListWrapper) && gridListWrapper.GridView != null && gridListWrapper.GridView.OptionsSelection != null && (View.Id == DOCUMENTTYPE_CHOOSER_LISTVIEW || View.Id == DOCUMENT_SINGLESELECT_LISTVIEW))
                {
                    gridListWrapper.GridView.OptionsSelection.MultiSelect = false;
                }
            }
            else
            {
                DetailView detailView;
                if (IsDetailView(out detailView))
                {
                    // Detail views only, because the tooltip handling works on the detail layout
                    // container.
                    ActivateTootipsForDisabledCheckedits(detailView);
                }
            }

            if (ImmediateValidation != null && ImmediateValidation.IsEnabled)
            {
                ImmediateValidation.HandleOnControlsCreatedEvent();
            }
        }

        /// <summary>
        /// Undoes what activation and control creation set up; the null-conditional call covers
        /// views that were neither list nor detail, where no validator was built.
        /// </summary>
        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            ImmediateValidation?.HandleOnDeactivatedEvent();

            DetailView detailView;
            if (IsDetailView(out detailView))
            {
                WinLayoutManager winLayoutManager = detailView.LayoutManager as WinLayoutManager;
                if (winLayoutManager != null)
                {
                    winLayoutManager.ItemCreated -= LayoutManager_ItemCreated;
                }
            }

            // Uses the field, not the property, so deactivation never triggers a controller
            // lookup; if the property was never read, there is no handler to remove.
            if (lockController != null)
            {
                lockController.CustomProcessSimultaneousModificationsException -= LockController_CustomProcessSimultaneousModificationsException;
            }

            // Unhooks MouseMove and disposes the tooltip controller; the next
            // OnViewControlsCreated builds a new one.
            DeactivateTootipsForDisabledCheckedits();

            // Removes the Shown handler added in OnViewControllersActivated; the KeyDown handler
            // attached in Form_Shown is not removed here.
            RegisterFrameTemplateFormEvents(true);
        }

        /// <summary>
        /// Subscribes to the template form's Shown event once the view's controllers are active;
        /// OnDeactivated passes true to remove it.
        /// </summary>
        protected override void OnViewControllersActivated()
        {
            base.OnViewControllersActivated();
            RegisterFrameTemplateFormEvents(false);
        }

        /// <summary>
        /// Passes the clicked link text unchanged to the application's URI handler.
        /// </summary>
        void LabelControl_HyperlinkClick(object sender, HyperlinkClickEventArgs e)
        {
            IElrivioXafApplication XafApplication = Application.ToElrivioXafApplication();

            XafApplication.HandleApplicationUri(e.Link);
        }
        /// <summary>
        /// A setting on the column wins when it is Yes or No. When it is NoValue, the column falls
        /// back to the member, and only an explicit No there disables the filter. For example, a
        /// column with NoValue on a member with No gets AllowFilter false, and a column with Yes on
        /// the same member gets true. Columns whose model lacks these options keep both filters on.
        /// </summary>
        private void UpdateColumnsByModel()
        {
            IGridLikeListEditorWrapper gridLikeListEditorWrapper;
            if (IsGridLikeListEditor(out gridLikeListEditorWrapper))
            {
                foreach (IGridLikeColumnInfo columnInfo in gridLikeListEditorWrapper.Columns)
                {
                    bool isExcelFilterEnabled = true;
                    bool isAutoFilterRowEnabled = true;
                    IModelFilterColumnOptions modelFilterColumnOptions = columnInfo.ModelColumn as IModelFilterColumnOptions;
                    if (modelFilterColumnOptions != null)
                    {
                        // Reads the options of the underlying model member; this cast assumes
                        // every column model with filter options is also an IModelMemberViewItem.
                        IModelFilterColumnOptions modelMemberFilterColumnOptions = ((IModelMemberViewItem)columnInfo.ModelColumn).ModelMember as IModelFilterColumnOptions;
                        if (modelFilterColumnOptions.IsExcelFilterEnabled == BooleanList.NoValue)
                        {
                            if (modelMemberFilterColumnOptions != null && modelMemberFilterColumnOptions.IsExcelFilterEnabled == BooleanList.No)
                            {
                                isExcelFilterEnabled = false;
                            }
                        }
                        else
                        {
                            isExcelFilterEnabled = modelFilterColumnOptions.IsExcelFilterEnabled == BooleanList.Yes;
                        }

                        if (modelFilterColumnOptions.IsAutoFilterRowEnabled == BooleanList.NoValue)
                        {
                            if (modelMemberFilterColumnOptions != null && modelMemberFilterColumnOptions.IsAutoFilterRowEnabled == BooleanList.No)
                            {
                                isAutoFilterRowEnabled = false;
                            }
                        }
                        else
                        {
                            isAutoFilterRowEnabled = modelFilterColumnOptions.IsAutoFilterRowEnabled == BooleanList.Yes;
                        }                        
                    }

                    // Excel-style filtering and the auto filter row are set on their own, each
                    // from its own pair of model settings.
                    columnInfo.AllowFilter = isExcelFilterEnabled;
                    columnInfo.AllowAutoFilter = isAutoFilterRowEnabled;
                }
            }
        }

        /// <summary>
        /// Every created item first gets its empty-value hint and, for tab groups, its wait-form
        /// hooks. After that, the first matching type decides the styling and returns: tabbed
        /// group, layout group, splitter, then control items from a view item model.
        /// </summary>
        private void LayoutManager_ItemCreated(object sender, ItemCreatedEventArgs e)
        {
            HandleNullTextItem(e);

            HandleTabbedGroup(e);

            BaseLayoutItem item = e.Item;
            TabbedGroup tabbedGroup = item as TabbedGroup;
            if (tabbedGroup != null)
            {
                // Keeps the left and right caption image padding and sets the remaining two sides
                // to 1 and 0.
                tabbedGroup.CaptionImagePadding = new DevExpress.XtraLayout.Utils.Padding(tabbedGroup.CaptionImagePadding.Left, tabbedGroup.CaptionImagePadding.Right, 1, 0);
                return;
            }

            LayoutGroup layoutGroup = item as LayoutGroup;
            if (layoutGroup != null)
            {
                // Lines up the controls in the group even when some items hide their caption text.
                layoutGroup.OptionsItemText.AlignControlsWithHiddenText = true;
                layoutGroup.CaptionImagePadding = new DevExpress.XtraLayout.Utils.Padding(layoutGroup.CaptionImagePadding.Left, layoutGroup.CaptionImagePadding.Right, 1, 0);
                return;
            }

            SplitterItem splitterItem = item as SplitterItem;
            if (splitterItem != null)
            {
                splitterItem.ShowSplitGlyph = DefaultBoolean.True;
                return;
            }

            IModelLayoutViewItem modelLayoutElement = e.ModelLayoutElement as IModelLayoutViewItem;
            if (modelLayoutElement != null)
            {
                // Only XafLayoutControlItem instances get the styling below; other item types for
                // view items are left as they are.
                XafLayoutControlItem xafLayoutControlItem = e.Item as XafLayoutControlItem;
                if (xafLayoutControlItem != null)
                {
                    xafLayoutControlItem.AppearanceItemCaption.TextOptions.VAlignment = VertAlignment.Center;

                    bool applyActionContainerRules = false;
                    // Action container items hook QueryControl to reach their ButtonsContainer;
                    // the local handler removes that hook and itself when the item is disposed.
                    if (modelLayoutElement.ViewItem is IModelActionContainerViewItem)
                    {
                        applyActionContainerRules = true;
                        xafLayoutControlItem.QueryControl += ControlItem_QueryControl;
                        void disposedControlEvent(object disposedSender, EventArgs disposedArgs)
                        {
                            XafLayoutControlItem item = (XafLayoutControlItem) disposedSender;
                            item.QueryControl -= ControlItem_QueryControl;
                            item.Disposed -= disposedControlEvent;
                        }
                        xafLayoutControlItem.Disposed += disposedControlEvent;
                    }
                    else if (modelLayoutElement.ViewItem is IModelStaticText)
                    {
                        applyActionContainerRules = true;
                    }

                    if (applyActionContainerRules)
                    {
                        xafLayoutControlItem.AllowHtmlStringInCaption = true;
                        xafLayoutControlItem.TextAlignMode = TextAlignModeItem.AutoSize;
                    }
                }
            }
        }

        //Helper function because the button does not autoresize otherwise
        private void ButtonsContainer_ControlAdded(object sender, ControlEventArgs e)
        {
            // Only SimpleButton children are changed; each fills its cell with a 2-pixel padding.
            SimpleButton simpleButton = e.Control as SimpleButton;
            if (simpleButton != null)
            {
                simpleButton.AutoSize = true;
                simpleButton.Dock = DockStyle.Fill;
                simpleButton.Padding = new System.Windows.Forms.Padding(2);                
            }
        }

        /// <summary>
        /// Reacts only when the item's control is a ButtonsContainer. Only buttons added after this
        /// subscription pass through ButtonsContainer_ControlAdded, and both handlers are removed
        /// when the container is disposed.
        /// </summary>
        private void ControlItem_QueryControl(object sender, QueryControlEventArgs e)
        {
            ButtonsContainer buttonsContainer = e.Control as ButtonsContainer;
            if (buttonsContainer != null)
            {
                buttonsContainer.ControlAdded += ButtonsContainer_ControlAdded;
                void disposedButtonContainerEvent(object disposedSender, EventArgs disposedArgs)
                {
                    ButtonsContainer container = (ButtonsContainer)disposedSender;
                    container.ControlAdded -= ButtonsContainer_ControlAdded;
                    container.Disposed -= disposedButtonContainerEvent;
                }
                buttonsContainer.Disposed += disposedButtonContainerEvent;
            }
        }

        /// <summary>
        /// Acts on property editors only. If the editor has no control yet, a one-shot
        /// ControlCreated handler applies the hint later and then removes itself.
        /// </summary>
        private void HandleNullTextItem(ItemCreatedEventArgs e)
        {
            ViewItem viewItem = e.ViewItem;

            PropertyEditor propertyEditor = viewItem as PropertyEditor;

            if (propertyEditor != null)
            {
                if (e.ViewItem.Control == null)
                {
                    void controlCreatedEvent(object controlSender, EventArgs controlArgs)
                    {
                        HandleTextExitNullValuePrompt(propertyEditor, e.ModelLayoutElement);
                        e.ViewItem.ControlCreated -= controlCreatedEvent;
                    }
                    e.ViewItem.ControlCreated += controlCreatedEvent;
                }
                else
                {
                    HandleTextExitNullValuePrompt(propertyEditor, e.ModelLayoutElement);
                }
            }
        }

        /// <summary>
        /// An existing prompt or null text is kept, and only an empty one is filled from
        /// WinXafCache.FindNullText. For a TextEdit the prompt shows only while the value is empty.
        /// A token edit gets NullText instead, and its display mode is left unchanged.
        /// </summary>
        private void HandleTextExitNullValuePrompt(PropertyEditor propertyEditor, IModelViewLayoutElement modelLayoutElement)
        {
            if (propertyEditor != null)
            {
                TextEdit textEdit = propertyEditor.Control as TextEdit;
                if (textEdit != null)
                {
                    if (string.IsNullOrEmpty(textEdit.Properties.NullValuePrompt))
                    {
                        textEdit.Properties.NullValuePrompt = WinXafCache.FindNullText(propertyEditor, modelLayoutElement);
                    }
                    textEdit.Properties.ShowNullValuePrompt = ShowNullValuePromptOptions.EmptyValue;
                }
                else
                {
                    ElrivioTokenEdit tokenEdit = propertyEditor.Control as ElrivioTokenEdit;
                    if (tokenEdit != null)
                    {
                        if (string.IsNullOrEmpty(tokenEdit.Properties.NullText))
                        {
                            tokenEdit.Properties.NullText = WinXafCache.FindNullText(propertyEditor, modelLayoutElement);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hooks page changes so that a wait form covers the switch; the Disposed handler removes
        /// all three subscriptions.
        /// </summary>
        private void HandleTabbedGroup(ItemCreatedEventArgs e)
        {
            TabbedControlGroup tabbedControlGroup = e.Item as TabbedControlGroup;
            if (tabbedControlGroup != null)
            {
                tabbedControlGroup.SelectedPageChanging += DetailViewTabbedControlGroup_SelectedPageChanging;
                tabbedControlGroup.SelectedPageChanged += DetailViewTabbedControlGroup_SelectedPageChanged;
                tabbedControlGroup.Disposed += TabbedGroup_Disposed;

                // Tab headers are horizontal when the caption sits on the left or top; other text
                // locations keep the header orientation.
                if (tabbedControlGroup.TextLocation == Locations.Left || tabbedControlGroup.TextLocation == Locations.Top)
                {
                    tabbedControlGroup.HeaderOrientation = TabOrientation.Horizontal;
                }
            }
        }

        private void TabbedGroup_Disposed(object sender, EventArgs e)
        {
            TabbedControlGroup tabbedControlGroup = (TabbedControlGroup)sender;

            tabbedControlGroup.SelectedPageChanging -= DetailViewTabbedControlGroup_SelectedPageChanging;
            tabbedControlGroup.SelectedPageChanged -= DetailViewTabbedControlGroup_SelectedPageChanged;
            tabbedControlGroup.Disposed -= TabbedGroup_Disposed;
        }

        /// <summary>
        /// Closes the wait form opened by the matching SelectedPageChanging handler.
        /// </summary>
        private void DetailViewTabbedControlGroup_SelectedPageChanged(object sender, LayoutTabPageChangedEventArgs e)
        {
            Application.HideWaitForm();
        }

        /// <summary>
        /// Shows the wait form before the new page is built; SelectedPageChanged hides it.
        /// </summary>
        private void DetailViewTabbedControlGroup_SelectedPageChanging(object sender, LayoutTabPageChangingEventArgs e)
        {
            Application.ShowWaitForm(AsynchronousOperationsOnFormActivationMessage.OnTabbedGroupItemChanging); 
        }

        /// <summary>
        /// Only the first selected object is checked, and only when the view's type info has the
        /// locking interface and the selection is not empty.
        /// </summary>
        private void ShowLockingReasonsInAlerter()
        {
            if (ViewHolder.TypeInfo.HasBaseObjectLockingInterface && View.SelectedObjects != null && View.SelectedObjects.Count > 0)
            {
                List<object> selecableObjects = View.GetSelectedObjects();

                object obj = selecableObjects[0];
                IBaseObjectLocking locking = obj as IBaseObjectLocking;
                if (locking != null && locking.IsLocked)
                {
                    ElrivioAlertInfo alertInfo = new ElrivioAlertInfo(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_ShowLockingReasonsInAlerter_Caption, LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_ShowLockingReasonsInAlerter_Text);

                    alertInfo.Buttons.Add(new ElrivioAlertButton(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_ShowLockingReasonsInAlerter_OpenDetail,
                    "Alert_GoToObject",
                    delegate ()
                    {
                        // Each locking reason goes on its own line; two reasons give a two-line
                        // message box.
                        IndependentMessageBox.Show(Application, string.Join(Environment.NewLine, locking.GetLockingReasons().Select(x => x.Reason)));
                    }, false));
                    Application.ShowAlert(alertInfo, true);
                }
            }
        }

        /// <summary>
        /// Does nothing when the frame template is not a WinForms Form; true removes the Shown
        /// handler and false adds it.
        /// </summary>
        private void RegisterFrameTemplateFormEvents(bool isUnregisterRequested)
        {
            Form form = Frame.Template as Form;
            if (form != null)
            {
                if (!isUnregisterRequested)
                {
                    form.Shown += Form_Shown;
                }
                else
                {
                    form.Shown -= Form_Shown;
                }
            }
        }

        /// <summary>
        /// Modal forms only: KeyPreview lets the form receive F1 before the focused control handles
        /// it.
        /// </summary>
        private void Form_Shown(object sender, EventArgs e)
        {
            Form shownForm = sender as Form;
            if (shownForm != null && shownForm.Modal)
            {
                shownForm.KeyDown += Form_KeyDown;
                shownForm.KeyPreview = true;
            }
        }

        /// <summary>
        /// Ctrl+Alt+F1 runs the sysadmin documentation-page action when that controller exists. Any
        /// other F1 press runs the view documentation action, but only if that action is active and
        /// enabled. When the sysadmin controller is missing, Ctrl+Alt+F1 does not fall back to the
        /// plain F1 action.
        /// </summary>
        private void Form_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1)
            {
                if (e.Control && e.Alt)
                {
                    if (SysAdminViewController != null)
                    {
                        SysAdminViewController.SetDocumentationPageToViewAction.DoExecute();
                    }
                }
                else if (GeneralViewController.ShowViewDocumentationAction.Active && GeneralViewController.ShowViewDocumentationAction.Enabled)
                {
                    GeneralViewController.ShowViewDocumentationAction.DoExecute();
                }
            }
        }

        private void LockController_CustomProcessSimultaneousModificationsException(object sender, CustomProcessSimultaneousModificationsExceptionEventArgs e)
        {
            // Marking the event handled comes first, so the default processing is skipped even
            // when the filter below leaves no changes and no alert appears.
            e.Handled = true;
            // Only changes to ElrivioBaseObject instances are kept whose class either lacks
            // OptimisticLockingAttribute or has it enabled. Classes with optimistic locking turned
            // off are ignored. The query is deferred and runs again on each enumeration, including
            // when the info button is pressed.
            IEnumerable<SimultaneousChange> simlutaneousChanges = e.Exception.SimultaneousChanges
                .Where(x => x.ModifiedObject is ElrivioBaseObject && (!((ElrivioBaseObject)x.ModifiedObject).ClassInfo.HasAttribute(typeof(OptimisticLockingAttribute)) || ((OptimisticLockingAttribute)((ElrivioBaseObject)x.ModifiedObject).ClassInfo.GetAttributeInfo(typeof(OptimisticLockingAttribute))).Enabled));

            // No alert is shown when the filter keeps no changes; the exception is still marked
            // handled.
            if (simlutaneousChanges.Any())
            {
                ElrivioAlertButton showAdditionalInfoButton = ElrivioAlertButton.CreateInfoButton(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_LockController_CustomProcessSimultaneousModificationsException_MoreInfo, delegate ()
                {
                    StringBuilder stringBuilder = new StringBuilder();

                    stringBuilder.AppendFormat(LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_winApplication_CustomHandleException_SimultaneousChangeExceptionMessage, Environment.NewLine);
                    // Output is de-duplicated by view id plus object text. For example, two
                    // entries for object X in view V give a single line "X : V".
                    List<String> alreadySeenCombination = new List<string>();
                    foreach (SimultaneousChange simultaneousChange in simlutaneousChanges)
                    {
                        foreach (SimultaneousChangeEntry simultaneousChangeEntry in simultaneousChange.Entries)
                        {
                            // The text is "NULL" when the entry has no object; a named object
                            // shows its Name, and any other object shows its ToString result.
                            string modifiedObjectValue = "NULL";
                            string viewId = simultaneousChangeEntry.View.Id;
                            if (simultaneousChangeEntry.ModifiedObject is INamedObject)
                            {
                                modifiedObjectValue = ((INamedObject)simultaneousChangeEntry.ModifiedObject).Name;
                            }
                            else if (simultaneousChangeEntry.ModifiedObject != null)
                            {
                                modifiedObjectValue = simultaneousChangeEntry.ModifiedObject.ToString();
                            }

                            string comb = String.Format("{0};{1}", simultaneousChangeEntry.View.Id, modifiedObjectValue);

                            if (!alreadySeenCombination.Contains(comb))
                            {
                                // Each new pair goes on its own line as the object text, a colon,
                                // then the view id.
                                stringBuilder.AppendFormat("{0}{1} : {2}", Environment.NewLine, modifiedObjectValue, viewId);

                                alreadySeenCombination.Add(comb);
                            }
                        }
                    }

                    IndependentMessageBox.Show(Application, stringBuilder.ToString());
                }, true);

                string finalShortMessage = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_LockController_CustomProcessSimultaneousModificationsException_SimultaneousChangeExceptionMessageShort;

                // The warning carries a short message; the full list opens only through the info
                // button.
                ElrivioAlertInfo alertInfo = ElrivioAlertInfo.CreateWarning(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_LockController_CustomProcessSimultaneousModificationsException_WarningSimultaneousChanges, finalShortMessage);
                alertInfo.Buttons.Add(showAdditionalInfoButton);
                Application.ShowAlert(alertInfo, false);
            }
        }

        /// <summary>
        /// Created when a detail view's controls exist and disposed in
        /// DeactivateTootipsForDisabledCheckedits, so it is null whenever no detail view is active.
        /// </summary>
        private ToolTipController ToolTipController = null;
        /// <summary>
        /// Records whether this class is showing a hint, so that mouse moves do not show the same
        /// hint again and the hint is hidden only once.
        /// </summary>
        private bool IsHintShown = false;
        /// <summary>
        /// Requires the layout manager and its container; when either is missing, no controller is
        /// created and no mouse handler is added.
        /// </summary>
        private void ActivateTootipsForDisabledCheckedits(DetailView detailView)
        {
            if (LayoutManager != null && LayoutManager.Container != null)
            {
                if (ToolTipController == null)
                {
                    ToolTipController = new ToolTipController();
                }

                LayoutManager.Container.MouseMove += Container_MouseMove;
            }
        }
        /// <summary>
        /// Runs on every mouse move over the layout container and checks what lies under the
        /// pointer.
        /// </summary>
        private void Container_MouseMove(object sender, MouseEventArgs e)
        {
            ShowHintIfInMouseInPosition(LayoutManager);
        }

        /// <summary>
        /// Disabled controls do not get mouse input in WinForms, so the container's MouseMove is
        /// used to find a disabled CheckEdit under the pointer. GetChildAtPoint returns only direct
        /// children of the container. A hint appears when that child is a disabled CheckEdit with
        /// non-blank ToolTip text. Moving onto anything that is not a CheckEdit hides the hint.
        /// </summary>
        private void ShowHintIfInMouseInPosition(WinLayoutManager layoutManager)
        {
            if (layoutManager != null && layoutManager.Container != null)
            {
                // The mouse position is in screen coordinates and must be turned into container
                // client coordinates before hit testing.
                Point controlLocation = layoutManager.Container.PointToClient(Control.MousePosition);
                Control childAtPoint = layoutManager.Container.GetChildAtPoint(controlLocation);
                if (ToolTipController != null && childAtPoint is CheckEdit)
                {
                    CheckEdit checkEdit = (CheckEdit)childAtPoint;
                    if (!checkEdit.Enabled && !string.IsNullOrWhiteSpace(checkEdit.ToolTip) && !IsHintShown)
                    {
                        ToolTipControllerShowEventArgs args = new ToolTipControllerShowEventArgs();

                        SuperToolTip superTip = new SuperToolTip();
                        SuperToolTipSetupArgs superToolTipSetupArgs = new SuperToolTipSetupArgs();
                        superToolTipSetupArgs.Contents.Text = checkEdit.ToolTip;
                        superTip.Setup(superToolTipSetupArgs);
                        args.SuperTip = superTip;
                        args.ToolTipType = ToolTipType.SuperTip;

                        ToolTipController.ShowBeak = false;
                        // The hint is shown at the screen position of the mouse, without the
                        // pointer beak.
                        ToolTipController.ShowHint(args, Control.MousePosition);
                        IsHintShown = true;
                    }
                }
                else if (ToolTipController != null && IsHintShown)
                {
                    ToolTipController.HideHint();
                    IsHintShown = false;
                }
            }
        }
        /// <summary>
        /// Mirrors the activation step. When the layout manager or its container is null, neither
        /// the handler nor the controller is touched.
        /// </summary>
        private void DeactivateTootipsForDisabledCheckedits()
        {
            if (LayoutManager != null && LayoutManager.Container != null)
            {
                LayoutManager.Container.MouseMove -= Container_MouseMove;
                if (ToolTipController != null)
                {
                    ToolTipController.Dispose();
                    ToolTipController = null;
                }
            }
        }
    }
}
