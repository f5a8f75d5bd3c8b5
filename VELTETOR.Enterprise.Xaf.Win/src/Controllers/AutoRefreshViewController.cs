/*
 * Reloads the object space and redraws a root list view on a WinForms timer, using an interval in
 * seconds taken from the list view's application-model settings. Activation reads those settings,
 * fills the interval choice action from a semicolon-separated list, selects the stored index and
 * starts the timer. Choosing another interval restarts the timer and writes the index back to the
 * model. Ticks refresh only while the view's frame template is the active MDI child of a ribbon
 * main window; otherwise the timer stops and waits for MdiChildActivate. Deactivation disposes the
 * timer and unsubscribes the interval action, MDI and filter-editor handlers.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.ExpressApp.Win.SystemModule;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTreeList;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings.AutoRefresh;
using VELTETOR.Enterprise.Xaf.Win.Editors;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using Timer = System.Windows.Forms.Timer;
using VELTETOR.Enterprise.Persistent.Impl;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers
{
    public class AutoRefreshViewController : ElrivioWinViewController
    {
        private GridView gridView;

        private TreeList treeList;

        /// <summary>
        /// Cache filled on first use by the AutoRefreshListViewSettings getter.
        /// </summary>
        private IAutoRefreshModuleListViewSettings autoRefreshListViewSettings;

        /// <summary>
        /// Owns both actions created in InitializeComponent and is disposed in Dispose(bool).
        /// </summary>
        private System.ComponentModel.IContainer components;

        public SingleChoiceAction AutoRefreshIntervalAction;

        private SimpleAction EnableAutoRefreshAction;

        public override bool ShowActionsInPermissionLookup => false;

        public AutoRefreshViewController()
        {
            this.InitializeComponent();
            // InitializeComponent must run first so that both actions exist in the container
            // before they are registered.
            this.RegisterActions(this.components);
        }





        /// <summary>
        /// Created lazily by SetTimerOn and set back to null by SetTimerOff, so a null value means
        /// no timer is running.
        /// </summary>
        private Timer Timer
        {
            get;
            set;
        }

        /// <summary>
        /// Set only when the main window is an MDI ribbon form. While it is null,
        /// IsCurrentViewActive is false, so the first tick stops the timer and no refresh happens.
        /// </summary>
        private RibbonForm Template
        {
            get;
            set;
        }

        /// <summary>
        /// Set when a tick arrives while another MDI child is active, so MdiChildActivate knows to
        /// restart the stopped timer.
        /// </summary>
        private bool IsAutoRefreshElapsed
        {
            get;
            set;
        }

        /// <summary>
        /// Raised by the grid's FilterEditorPopup or the tree list's FilterEditorCreated event, and
        /// cleared when the editor closes; RefreshListViewNow reads it.
        /// </summary>
        private bool IsFilterEditorShown
        {
            get;
            set;
        }

        /// <summary>
        /// Holds the action's designer confirmation text while the action's own ConfirmationMessage
        /// is nulled, so AutoRefreshIntervalAction_Executing can ask the question itself.
        /// </summary>
        private string ConfirmationMessage
        {
            get;
            set;
        }

        private IAutoRefreshModuleListViewSettings AutoRefreshListViewSettings
        {
            get
            {
                if (this.autoRefreshListViewSettings == null)
                {
                    // The cast throws if the view's model node does not implement
                    // IModelAutoRefreshModuleListView.
                    this.autoRefreshListViewSettings = ((IModelAutoRefreshModuleListView)base.View.Model).AutoRefreshModuleListViewSettings;
                }
                return this.autoRefreshListViewSettings;
            }
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // Limits the enable/disable action to the system account; SetEnableAutoRefreshAction
            // checks the resulting Active state before it changes the caption.
            PermissionHelper.ActivateForSystemAccountUserOnly(this.EnableAutoRefreshAction);
            this.SetEnableAutoRefreshAction(this.AutoRefreshListViewSettings.IsAutoRefreshEnabled);
            // Hides the interval action whenever auto refresh is disabled in the model.
            this.AutoRefreshIntervalAction.Active.SetItemValue("Je auto refresh povolen", this.AutoRefreshListViewSettings.IsAutoRefreshEnabled);
            if (this.AutoRefreshListViewSettings.IsAutoRefreshEnabled)
            {
                // Items must be added before the stored index is selected, and a selection must
                // exist before SetTimerOn reads SelectedItem.Data.
                this.SetAutoRefreshActionItems();
                this.SetAutoRefreshActionSelectedItem();
                this.IsAutoRefreshElapsed = false;
                this.SetTimerOn();
                RibbonForm ribbonForm = base.Application.MainWindow.Template as RibbonForm;
                if (ribbonForm != null && ribbonForm.IsMdiContainer)
                {
                    this.Template = ribbonForm;
                    IDockManagerHolder iDockManagerHolder = base.Application.MainWindow.Template as IDockManagerHolder;
                    if (iDockManagerHolder != null && iDockManagerHolder.DockManager != null && iDockManagerHolder.DockManager.DocumentManager != null)
                    {
                        iDockManagerHolder.DockManager.DocumentManager.MdiParent.MdiChildActivate += this.MdiParent_MdiChildActivate;
                    }
                }
                // Moves the confirmation text out of the action. On No, the Executing handler can
                // then cancel and reselect the model's index, which keeps the displayed choice in
                // step with the model.
                this.ConfirmationMessage = this.AutoRefreshIntervalAction.ConfirmationMessage;
                this.AutoRefreshIntervalAction.ConfirmationMessage = null;
            }
            // Subscribed even when auto refresh is off. ConfirmationMessage then stays null, so
            // the handler does nothing.
            this.AutoRefreshIntervalAction.Executing += this.AutoRefreshIntervalAction_Executing;
        }

        protected override void OnViewControlsCreated()
        {
            // Filter-editor tracking is set up only when auto refresh is enabled.
            if (!this.AutoRefreshListViewSettings.IsAutoRefreshEnabled)
            {
                return;
            }
            base.OnViewControlsCreated();


            IGridListWrapper iGridListWrapper;
            // A grid list editor exposes a GridView; other grid-like editors are checked for a
            // TreeList control. Only one of the two sets of hooks is attached.
            if (this.IsGridListEditor(out iGridListWrapper))
            {
                this.gridView = iGridListWrapper.GridView;
                ICustomizeFilterColumns iCustomizeFilterColumns = this.gridView as ICustomizeFilterColumns;
                if (iCustomizeFilterColumns != null)
                {
                    iCustomizeFilterColumns.FilterEditorPopup += this.gridView_FilterEditorPopup;
                    iCustomizeFilterColumns.FilterEditorClosed += this.gridView_FilterEditorClosed;
                    return;
                }
            }
            else
            {
                IGridLikeListEditorWrapper iGridLikeListEditorWrapper;
                if (this.IsGridLikeListEditor(out iGridLikeListEditorWrapper))
                {
                    TreeList treeList = iGridLikeListEditorWrapper.Control as TreeList;
                    if (treeList != null)
                    {
                        this.treeList = treeList;
                        this.treeList.FilterEditorCreated += this.treeList_FilterEditorCreated;
                    }
                }
            }
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            this.SetTimerOff();
            this.AutoRefreshIntervalAction.Executing -= this.AutoRefreshIntervalAction_Executing;
            IDockManagerHolder iDockManagerHolder = this.Template as IDockManagerHolder;
            // Short-circuiting keeps Template.IsMdiContainer safe, because a null Template makes
            // the `as` cast null first.
            if (iDockManagerHolder != null && this.Template.IsMdiContainer && iDockManagerHolder.DockManager != null &&
                iDockManagerHolder.DockManager.DocumentManager != null && iDockManagerHolder.DockManager.DocumentManager.MdiParent != null)
            {
                iDockManagerHolder.DockManager.DocumentManager.MdiParent.MdiChildActivate -= this.MdiParent_MdiChildActivate;
            }
            ICustomizeFilterColumns iCustomizeFilterColumns = this.gridView as ICustomizeFilterColumns;
            if (iCustomizeFilterColumns != null)
            {
                iCustomizeFilterColumns.FilterEditorPopup -= this.gridView_FilterEditorPopup;
                iCustomizeFilterColumns.FilterEditorClosed -= this.gridView_FilterEditorClosed;
                // When grid hooks were removed, the tree-list branch is skipped, since
                // OnViewControlsCreated attaches only one kind.
                return;
            }
            if (this.treeList != null)
            {
                this.treeList.FilterEditorCreated -= this.treeList_FilterEditorCreated;
            }
        }

        private void treeList_FilterEditorCreated(object sender, FilterControlEventArgs e)
        {
            ((DevExpress.XtraEditors.FilterControl)e.FilterControl).FindForm().FormClosed += this.filterEditorForm_FormClosed;
            this.IsFilterEditorShown = true;
        }

        private void filterEditorForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            this.IsFilterEditorShown = false;
        }

        private void gridView_FilterEditorClosed(object sender, EventArgs e)
        {
            this.IsFilterEditorShown = false;
        }

        private void gridView_FilterEditorPopup(object sender, EventArgs e)
        {
            this.IsFilterEditorShown = true;
        }

        private void MdiParent_MdiChildActivate(object sender, EventArgs e)
        {
            // Restarts only when this view's document became active again after a missed tick. The
            // next refresh then comes a full interval later, not at once.
            if (this.IsCurrentViewActive() && this.IsAutoRefreshElapsed)
            {
                this.Timer.Start();
                this.IsAutoRefreshElapsed = false;
            }
        }

        /// <summary>
        /// A tick for a view that is not the active MDI child stops the timer instead of refreshing
        /// it in the background.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            if (this.IsCurrentViewActive())
            {
                this.RefreshListViewNow();
                return;
            }
            this.IsAutoRefreshElapsed = true;
            this.Timer.Stop();
        }

        private void SetAutoRefreshActionItems()
        {
            if (this.AutoRefreshListViewSettings != null && !string.IsNullOrEmpty(this.AutoRefreshListViewSettings.AutoRefreshIntervals))
            {
                // Each segment must be an integer number of seconds, because int.Parse throws on
                // an empty segment such as one left by a trailing ';'. For "0;30;300", the
                // captions use the plain text, then "30" in the seconds format, then 300 / 60 = 5
                // in the minutes format.
                string[] array = this.AutoRefreshListViewSettings.AutoRefreshIntervals.Split(';');
                for (int i = 0; i < array.Length; i++)
                {
                    string text = array[i];
                    int num = int.Parse(text);
                    string caption = string.Empty;
                    // Values below 1 get a caption without a number; SetTimerOn stops the timer
                    // for them.
                    if (num < 1)
                    {
                        caption = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_AutoRefreshViewController_SetAutoRefreshActionItems_Caption;
                    }
                    else if (num < 60)
                    {
                        caption = string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_AutoRefreshViewController_SetAutoRefreshActionItems_CaptionSeconds, text);
                    }
                    else
                    {
                        caption = string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_AutoRefreshViewController_SetAutoRefreshActionItems_CaptionMinutes, num / 60);
                    }
                    // The item's Data keeps the seconds value, which SetTimerOn converts to
                    // milliseconds.
                    this.AutoRefreshIntervalAction.Items.Add(new ChoiceActionItem(caption, num));
                }
            }
        }

        private void AutoRefreshIntervalAction_Executing(object sender, CancelEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(this.ConfirmationMessage))
            {
                string caption = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_AutoRefreshViewController_OnActivated_IntervalChangeConfirmationQuestion;
                // Any answer other than Yes cancels execution and restores the selection stored in
                // the model.
                if (XtraMessageBox.Show(this.ConfirmationMessage, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    e.Cancel = true;
                    this.SetAutoRefreshActionSelectedItem();
                }
            }
        }

        private void AutomaticRefreshIntervalAction_Execute(object sender, SingleChoiceActionExecuteEventArgs e)
        {
            // Restarts the timer with the newly selected interval, then saves the selected index
            // so that the next activation restores it.
            this.SetTimerOn();
            this.SetCurrentIntervalIndexToApplicationModel();
        }

        private void SetEnableAutoRefreshAction(bool isActualEnable)
        {
            // The caption names the action that a click will perform: it shows the disable text
            // while auto refresh is on and the enable text while it is off.
            if ((bool)EnableAutoRefreshAction.Active)
            {
                if (isActualEnable)
                {
                    EnableAutoRefreshAction.Caption = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_AutoRefreshViewController_SetEnableAutoRefreshAction_DisableAutoRefresh;
                    return;
                }
                EnableAutoRefreshAction.Caption = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_AutoRefreshViewController_SetEnableAutoRefreshAction_EnableAutoRefresh;
            }
        }

        private void SetAutoRefreshActionSelectedItem()
        {
            // An index at or beyond the number of items built from AutoRefreshIntervals is
            // reported as a model error.
            if (this.AutoRefreshIntervalAction.Items.Count <= this.AutoRefreshListViewSettings.CurrentAutoRefreshIntervalIndex)
            {
                throw new InvalidOperationException($"In the application model, listView with id '{base.View.Id}' is wrongly set to CurrentAutoRefreshIntervalIndex - the index of the selected item for the AutoRefreshIntervalAction action.");
            }
            this.AutoRefreshIntervalAction.SelectedIndex = this.AutoRefreshListViewSettings.CurrentAutoRefreshIntervalIndex;
        }

        private void SetCurrentIntervalIndexToApplicationModel()
        {
            this.AutoRefreshListViewSettings.CurrentAutoRefreshIntervalIndex = this.AutoRefreshIntervalAction.SelectedIndex;
        }

        private void RefreshListViewNow()
        {
            // A refresh is skipped only when the filter editor is open and the object space has
            // unsaved changes; every other combination reloads the objects and redraws the view.
            if (!this.IsFilterEditorShown || !base.View.ObjectSpace.IsModified)
            {
                base.ObjectSpace.Refresh();
                base.View.Refresh();
            }
        }

        private bool IsCurrentViewActive()
        {
            // Compares the MDI container's active child with this controller's frame template.
            return base.Frame != null && base.Frame.Template != null && this.Template != null && this.Template.IsMdiContainer && this.Template.ActiveMdiChild == base.Frame.Template;
        }

        private void SetTimerOn()
        {
            // SelectedItem.Data holds seconds, for example 30, which gives an Interval of 30 *
            // 1000 = 30000 ms.
            int num = Convert.ToInt32(AutoRefreshIntervalAction.SelectedItem.Data);
            if (num > 0)
            {
                if (this.Timer == null)
                {
                    this.Timer = new Timer();
                    this.Timer.Tick += Timer_Tick;
                    this.Timer.Enabled = true;
                }
                else
                {
                    // An existing timer is stopped before its interval changes, so the countdown
                    // starts fresh with the new value.
                    this.Timer.Stop();
                }
                this.Timer.Interval = num * 1000;
                this.Timer.Start();
                return;
            }
            // A non-positive interval stops the timer but keeps it, so a later SetTimerOn reuses
            // it.
            if (this.Timer != null)
            {
                this.Timer.Stop();
            }
        }

        private void SetTimerOff()
        {
            if (this.Timer != null)
            {
                this.Timer.Stop();
                // Unhooking, disposing and clearing the property means the next activation builds
                // a new timer.
                this.Timer.Tick -= Timer_Tick;
                this.Timer.Dispose();
                this.Timer = null;
            }
        }

        private void EnableAutoRefreshAction_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            bool isAutoRefreshEnabled = this.AutoRefreshListViewSettings.IsAutoRefreshEnabled;
            ((IModelAutoRefreshModuleListView)base.View.Model).AutoRefreshModuleListViewSettings.IsAutoRefreshEnabled = !isAutoRefreshEnabled;
            // Rebuilding the view deactivates and reactivates controllers, so OnActivated applies
            // the flipped setting.
            base.Frame.RecreateFrameView();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both actions and the controller itself target root ListViews only. The interval action's
        /// Execute handler persists the choice, and the enable action flips the model flag.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            AutoRefreshIntervalAction = new SingleChoiceAction(components);
            EnableAutoRefreshAction = new SimpleAction(components);
            // 
            // AutoRefresh
            // 
            AutoRefreshIntervalAction.Caption = "Auto Refresh Interval";
            AutoRefreshIntervalAction.Category = "View";
            AutoRefreshIntervalAction.ConfirmationMessage = "Do you really want to change auto refresh interval?";
            AutoRefreshIntervalAction.Id = "AutoRefreshIntervalAction";
            AutoRefreshIntervalAction.ImageName = "Action_AutoRefreshInterval";
            AutoRefreshIntervalAction.Shortcut = null;
            AutoRefreshIntervalAction.Tag = "p";
            AutoRefreshIntervalAction.TargetObjectsCriteria = null;
            AutoRefreshIntervalAction.TargetViewId = null;
            AutoRefreshIntervalAction.TargetViewNesting = Nesting.Root;
            AutoRefreshIntervalAction.TargetViewType = ViewType.ListView;
            AutoRefreshIntervalAction.ToolTip = null;
            AutoRefreshIntervalAction.TypeOfView = typeof(DevExpress.ExpressApp.ListView);
            AutoRefreshIntervalAction.Execute += AutomaticRefreshIntervalAction_Execute;
            this.EnableAutoRefreshAction.Caption = "Povolit/Zakázat auto-refresh";
            this.EnableAutoRefreshAction.Category = "ViewDesign";
            this.EnableAutoRefreshAction.ConfirmationMessage = null;
            this.EnableAutoRefreshAction.Id = "EnableAutoRefreshAction";
            this.EnableAutoRefreshAction.ImageName = "Action_EnableAutoRefresh";
            this.EnableAutoRefreshAction.Tag = null;
            this.EnableAutoRefreshAction.TargetObjectsCriteria = null;
            this.EnableAutoRefreshAction.TargetViewId = null;
            this.EnableAutoRefreshAction.ToolTip = null;
            this.EnableAutoRefreshAction.TypeOfView = null;
            this.EnableAutoRefreshAction.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(this.EnableAutoRefreshAction_Execute);

            base.TargetViewNesting = Nesting.Root;
            base.TargetViewType = ViewType.ListView;
            base.TypeOfView = typeof(DevExpress.ExpressApp.ListView);
        }
        


    }
}
