/*
 * Tracks which notification in a notification list stays selected and, once the user moves on or
 * the view closes after more than 350 ms, stamps it as displayed in the database. The selection
 * handler stores the chosen notification and its selection time in LastSelectedNotification.
 * ProcessLastNotification reads that pair on the next selection change or on deactivation, so
 * activation must subscribe and deactivation must flush before unsubscribing. The grid is made
 * read-only in place, and a toolbar action marks all of the current user's notifications as read
 * through a separate unit of work, then refreshes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.ExpressApp.Win.Templates;
using DevExpress.LookAndFeel;
using DevExpress.Persistent.Base;
using DevExpress.Utils;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using DevExpress.XtraNavBar;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.NotificationManagement;
using VELTETOR.Utils;
using Tuple = System.Tuple;
using DevExpress.XtraTreeList;
using VELTETOR.Enterprise.Xaf.Win.Logic;
using DevExpress.ExpressApp.DC;
using Microsoft.Extensions.Logging;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid;
using ListView = DevExpress.ExpressApp.ListView;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xaf.Win.Editors;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers
{
    public class NotificationViewController : ElrivioWinViewController
    {

        #region Fields

        private IContainer components;
        private SimpleAction MarkAllAsReadAction;

        #endregion

        #region Constructors

        public NotificationViewController()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        public override bool ShowActionsInPermissionLookup => false;

        /// <summary>
        /// Pairs the selected notification with the moment it was selected; null when zero or
        /// several rows are selected.
        /// </summary>
        Tuple<ApplicationNotification, DateTime> LastSelectedNotification { get; set; }
        #endregion


        #region Methods
        protected override void OnActivated()
        {
            base.OnActivated();


            // The handler is attached only when the list view has an EditView, yet detached
            // unconditionally on deactivation; removing a handler that was never added does
            // nothing.
            if (IsListView(out ListView lv))
            {
                if (lv.EditView != null)
                {
                    lv.SelectionChanged += listView_SelectionChanged;
                }
            }

            GetViewLogic<GeneralWinViewLogic>().ImmediateValidation?.Validate("Save");
        }

        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();

            if (IsGridListEditor(out var gle))
            {
                // Row selection with multi-select lets the user pick several rows, which the
                // action's selection dependency relies on.
                gle.GridView.OptionsSelection.MultiSelectMode = GridMultiSelectMode.RowSelect;
                gle.GridView.ShowingEditor += GridView_ShowingEditor;
            }
        }

        private void ProcessLastNotification()
        {

            if (LastSelectedNotification != null)
            {
                // Example: selected at 10:00:00.000 and left at 10:00:00.200 gives 200 ms, so
                // nothing is marked; left at 10:00:01.000 gives 1000 ms, so it is. Quickly
                // arrowing through rows marks none of them.
                if ((DateTimeProvider.Now - LastSelectedNotification.Item2).TotalMilliseconds > 350)
                {
                    // The cheap in-memory check skips the reload when the notification is already
                    // marked; the reloaded copy is checked again because the stored state may
                    // differ.
                    if (!LastSelectedNotification.Item1.DateDisplayed.HasValue)
                    {
                        // Reload from DB first: if deleted or missing, do not resurrect/re-evaluate the old in-memory snapshot.
                        var toProcess = ObjectSpace.ReloadObject(LastSelectedNotification.Item1) as ApplicationNotification;
                        if (toProcess != null && !toProcess.IsDeleted)
                        {
                            if (!toProcess.DateDisplayed.HasValue)
                            {
                                // CommitChanges saves every pending change in this ObjectSpace,
                                // not only this notification.
                                toProcess.DateDisplayed = DateTime.Now;
                                toProcess.IsShownBySystem = true;
                                ObjectSpace.CommitChanges();
                            }
                        }
                    }
                }
            }
        }

        private void listView_SelectionChanged(object sender, EventArgs e)
        {
            // Must run before LastSelectedNotification is overwritten, so the time measured
            // belongs to the row being left.
            ProcessLastNotification();

            var listView = (ListView)sender;
            if (listView.SelectedObjects.Count == 1)
            {
                // Brings the selected object into this controller's ObjectSpace so the later
                // reload and commit act on it.
                var notification = ObjectSpace.GetObject(listView.GetSelectedObjects()[0]) as ApplicationNotification;

                if (notification != null)
                {
                    LastSelectedNotification = new Tuple<ApplicationNotification, DateTime>(notification, DateTimeProvider.Now);
                }
            }
            else
            {
                // With no rows or several rows selected, nothing is tracked, so no notification is
                // marked from a multi-row selection.
                LastSelectedNotification = null;

            }
        }

        private void GridView_ShowingEditor(object sender, CancelEventArgs e)
        {

            // Cancelling every editor keeps the grid cells from being edited in place.
            e.Cancel = true;
        }



        protected override void OnDeactivated()
        {
            // Flushes the row still selected when the view closes, so it is marked if it was held
            // longer than 350 ms.
            ProcessLastNotification();

            if (IsListView(out var lv))
            {
                lv.SelectionChanged -= listView_SelectionChanged;
            }

            if (IsGridListEditor(out var gle))
            {
                if (gle.GridView != null)
                {
                    gle.GridView.ShowingEditor -= GridView_ShowingEditor;
                }
            }

            base.OnDeactivated();
        }


        public void MarkAllAsReadAction_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            try
            {
                Application.ShowWaitForm();

                // Blocks the UI thread until the async bulk update finishes; the finally block
                // hides the wait form even if it throws.
                TaskUtils.ToSynchronousTask(() =>
                    NotificationManager.MarkNotificationsAsReadByXpoAsync(UnitOfWorkFactory, ObjectSpace.GetCurrentUserId()))
                    .Wait();

                // The update ran through its own unit of work, so the ObjectSpace and then the
                // view are refreshed to show the new read state.
                ObjectSpace.Refresh();
                View.Refresh();

            }
            finally
            {
                Application.HideWaitForm();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Makes the action available only in list views and limits the controller to views of
        /// ApplicationNotification.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            MarkAllAsReadAction = new SimpleAction(components);
            MarkAllAsReadAction.Caption = "Mark All As Read";
            MarkAllAsReadAction.Category = "Edit";
            MarkAllAsReadAction.ConfirmationMessage = null;
            MarkAllAsReadAction.Id = "MarkAllAsReadAction";
            MarkAllAsReadAction.ImageName = "Alert_MarkAsRead";
            MarkAllAsReadAction.TargetViewType = ViewType.ListView;
            MarkAllAsReadAction.SelectionDependencyType = SelectionDependencyType.RequireMultipleObjects;
            MarkAllAsReadAction.ToolTip = null;
            MarkAllAsReadAction.TypeOfView = typeof(ListView);
            MarkAllAsReadAction.Execute += MarkAllAsReadAction_Execute;
            Actions.Add(MarkAllAsReadAction);
            TargetObjectType = typeof(ApplicationNotification);
        }
        #endregion


    }
}
