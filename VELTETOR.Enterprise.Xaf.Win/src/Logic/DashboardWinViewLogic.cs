/*
 * Connects dashboard viewing and designing in Windows Forms detail and list views of dashboard
 * data objects to the application's permissions, connection settings and custom item controls.
 * OnActivated attaches handlers to the view, the viewer item and the designer manager, and
 * OnDeactivated detaches the same set. Viewer handlers are attached only after the viewer item has
 * created its control, and designer handlers only after the manager reports a new designer. Viewer
 * and designer events lead into shared helpers for SQL connection setup, data source refresh,
 * gauge recoloring and custom item control creation. UpdateActionsStatus recomputes the designer
 * action's state whenever the detail view's object or the list view's selection changes, and the
 * designer reference plus a registration flag keep designer handlers attached at most once.
 */
using System;
using System.ComponentModel;
using DevExpress.DashboardCommon;
using DevExpress.DashboardWin;
using DevExpress.DashboardWin.Native;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Dashboards;
using DevExpress.ExpressApp.Dashboards.Win;
using VELTETOR.Enterprise.Xaf.Logic;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Utils;
using DevExpress.DataAccess.ConnectionParameters;
using DevExpress.DataAccess.Sql;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using VELTETOR.Utils.Configuration;
using DevExpress.XtraNavBar;
using DevExpress.XtraRichEdit;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xaf.Win.Code;
using VELTETOR.Enterprise.Xaf.Win.Code.Dashboards;
using VELTETOR.Enterprise.Xaf.Win.Controls.Dashboards;
using VELTETOR.Enterprise.Xaf.Win.Editors;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Persistent.Impl.Dashboards;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings;

namespace VELTETOR.Enterprise.Xaf.Win.Logic {

    //###############################################################################################################

    /// <summary>
    /// Implements the dashboard scenarios specific per operating system.
    /// </summary>
    public class DashboardWinViewLogic : ElrivioWinViewLogic {

        /// <summary>
        /// Backing field for the lazily looked-up controller; it stays null when the frame has no
        /// such controller.
        /// </summary>
        private DevExpress.ExpressApp.Dashboards.Win.WinEditDashboardController winEditDashboardController;
        /// <summary>
        /// Set after the first lookup, so a missing controller is remembered and GetController is
        /// not called again on each access.
        /// </summary>
        private bool WinEditDashboardControllerSearched = false;
        /// <summary>
        /// Tracks whether the four designer handlers are attached, so register and unregister pair
        /// up and never add or remove a handler twice.
        /// </summary>
        private bool AreDashboardDesignerEventsRegistered = false;

        /// <summary>
        /// Raised from HandleCustomItem before the built-in Gantt handling; a subscriber that sets
        /// Handled supplies the control provider the viewer or designer then uses.
        /// </summary>
        public event EventHandler<CustomDashboardControlEventArgs> CustomDashboardItemControlCreating;

        /// <summary>
        /// Found by the "DashboardViewer" item id in detail views only; it stays null in list
        /// views.
        /// </summary>
        private WinDashboardViewerViewItem DashboardViewerViewItem { get; set; }

        /// <summary>
        /// The open designer, set when the manager reports creation and cleared on disposal;
        /// GetDashboard prefers it over the viewer.
        /// </summary>
        private DashboardDesigner DashboardDesigner { get; set; }

        private DashboardDesignerManager DashboardDesignerManager { get; set; }

        /// <summary>
        /// Used as a key in the designer action's Enabled list, so the system dashboard rule can
        /// disable the action independently of the write permission rule.
        /// </summary>
        private static string SYSTEM_DASHBOARDS_EDIT_MESSAGE => LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_Dashboards_DashboardViewController_EditSysObjects;

        private ListViewProcessCurrentObjectController ListViewProcessCurrentObjectController { get; set; }

        /// <summary>
        /// Looks the controller up once per instance; later calls return the cached result,
        /// including a cached null.
        /// </summary>
        public WinEditDashboardController WinEditDashboardController {
            get {
                if (!WinEditDashboardControllerSearched) {
                    this.winEditDashboardController = this.Frame.GetController<WinEditDashboardController>();
                    this.WinEditDashboardControllerSearched = true;
                }

                return this.winEditDashboardController;
            }
        }

        //###########################################################################################################

        /// <summary>
        /// Initializes a new instance of the <see cref="DashboardWinViewLogic"/> class.
        /// </summary>
        public DashboardWinViewLogic() : base() {
            // Limits this logic to views whose object type is the dashboard data interface.
            this.TargetObjectType = typeof(IElrivioDashboardData);
        }

        //---------------------------------------------------------------------------------------------------------

        /// <inheritdoc />
        protected override void OnActivated() {
            base.OnActivated();

            // The designer action's active state follows the current user's action permissions,
            // but only when the controller exists.
            if (this.WinEditDashboardController != null) {
                PermissionHelper.SetActiveByActionPermissions(this.WinEditDashboardController.ShowDesignerAction);
            }

            var winShowDashboardDesignerController = this.Frame.GetController<WinShowDashboardDesignerController>();
            // The manager comes from the designer controller and stays null when that controller
            // is absent, in which case no designer events are handled at all.
            this.DashboardDesignerManager = winShowDashboardDesignerController?.DashboardDesignerManager;
            if (this.IsDetailView(out var dv)) {
                this.DashboardViewerViewItem = dv.FindItem("DashboardViewer") as WinDashboardViewerViewItem;
                if (DashboardViewerViewItem != null) {
                    // The viewer control does not exist yet at activation, so the viewer events
                    // are attached later in DashboardViewerViewItem_ControlCreated.
                    this.DashboardViewerViewItem.ControlCreated += this.DashboardViewerViewItem_ControlCreated;
                }

                dv.CurrentObjectChanged += DetailView_CurrentObjectChanged;
                // Sets the action state for the object shown at activation, before any change
                // event fires.
                UpdateActionsStatus();
            }
            else if (this.IsListView(out var lv)) {
                this.ListViewProcessCurrentObjectController = this.Frame.GetController<ListViewProcessCurrentObjectController>();
                this.ListViewProcessCurrentObjectController.CustomProcessSelectedItem += this.ListViewProcessCurrentObjectController_CustomProcessSelectedItem;
                this.ListViewProcessCurrentObjectController.CustomHandleProcessSelectedItem += this.ListViewProcessCurrentObjectController_CustomHandleProcessSelectedItem;
                // The open-item action stays active only for users the helper allows to edit
                // dashboards; the string is the key in the Active list.
                this.ListViewProcessCurrentObjectController.ProcessCurrentObjectAction.Active["CurrentUser - DASHBOARD_MANAGER or SysAdmin"] = DashboardHelper.CanCurrentUserEditDashboard(this.ObjectSpace);
                lv.SelectionChanged += ListView_SelectionChanged;
            }
            if (this.DashboardDesignerManager != null) {
                this.DashboardDesignerManager.DashboardDesignerCreated += DashboardDesignerManager_DashboardDesignerCreated;
            }
        }

        //---------------------------------------------------------------------------------------------------------

        /// <inheritdoc />
        protected override void OnDeactivated() {
            // Detaches designer handlers first; the flag makes this do nothing when none were
            // attached.
            this.UnRegisterDashboardDesignerEvents();
            // Removes the viewer handlers added in DashboardViewerViewItem_ControlCreated and the
            // data source handler added on load; it is skipped when the viewer was never created.
            if (this.DashboardViewerViewItem?.Viewer != null) {
                this.DashboardViewerViewItem.Viewer.DashboardItemControlCreated -= Viewer_DashboardItemControlCreated;
                this.DashboardViewerViewItem.Viewer.ConfigureDataConnection -= Viewer_ConfigureDataConnection;
                this.DashboardViewerViewItem.Viewer.DashboardItemDoubleClick -= Viewer_DashboardItemDoubleClick;
                this.DashboardViewerViewItem.Viewer.CustomDashboardItemControlCreating -= DashboardDesigner_CustomDashboardItemControlCreating;
                this.DashboardViewerViewItem.Viewer.DashboardItemControlUpdated -= Viewer_DashboardItemControlUpdated;
                this.DashboardViewerViewItem.Viewer.DashboardLoaded -= Viewer_DashboardLoaded;
                if (this.DashboardViewerViewItem.Viewer.Dashboard != null) {
                    this.DashboardViewerViewItem.Viewer.Dashboard.DataSourceCollectionChanged -= Dashboard_DataSourceCollectionChanged;
                }
            }
            if (this.DashboardDesignerManager != null) {
                this.DashboardDesignerManager.DashboardDesignerCreated -= DashboardDesignerManager_DashboardDesignerCreated;
            }
            if (this.IsListView(out var lv)) {
                lv.SelectionChanged -= ListView_SelectionChanged;
                if (this.ListViewProcessCurrentObjectController != null) {
                    this.ListViewProcessCurrentObjectController.CustomHandleProcessSelectedItem -= this.ListViewProcessCurrentObjectController_CustomHandleProcessSelectedItem;
                    this.ListViewProcessCurrentObjectController.CustomProcessSelectedItem -= this.ListViewProcessCurrentObjectController_CustomProcessSelectedItem;
                }
            }
            else if (this.IsDetailView(out var dv)) {
                dv.CurrentObjectChanged -= DetailView_CurrentObjectChanged;
            }
            base.OnDeactivated();
        }

        private void DetailView_CurrentObjectChanged(object sender, EventArgs e) {
            UpdateActionsStatus();
        }

        private void ListView_SelectionChanged(object sender, EventArgs e) {
            UpdateActionsStatus();
        }

        /// <summary>
        /// Computes two separate switches of the designer action: one for write permission on the
        /// current or selected objects, one for the system dashboard rule. The local code is -1
        /// when the detail view object is not dashboard data, 0 for a non-system dashboard, 1 for a
        /// system dashboard and int.MinValue when a list view has other than exactly one row
        /// selected.
        /// </summary>
        private void UpdateActionsStatus() {
            if (this.WinEditDashboardController != null && this.WinEditDashboardController.ShowDesignerAction != null && this.WinEditDashboardController.Active) {
                bool hasWritePermissionWithReason = true;
                int isCurrentObjectSystemDashboard = -1;
                string reason = null;
                if (this.View is DetailView dv) {
                    reason = PermissionHelper.CURRENT_USER_HAS_NO_WRITE_PERMISSION_DETAILVIEW;
                    // Without an object space the permission switch is turned off.
                    hasWritePermissionWithReason = this.ObjectSpace != null ? PermissionHelper.HasWritePermission(this.ObjectSpace, dv.CurrentObject) : false;
                    if (dv.CurrentObject is DashboardData dd) {
                        isCurrentObjectSystemDashboard = dd.IsSystemObject ? 1 : 0;
                    }
                }
                else if (this.View is ListView lv) {
                    reason = PermissionHelper.CURRENT_USER_HAS_NO_WRITE_PERMISSION_LISTVIEW;
                    var selectedObjects = lv.GetSelectedObjects();
                    // With zero or several selected rows the system rule is not applied, so two
                    // selected system dashboards leave that switch on; with zero rows the loop
                    // does not run and both switches stay true.
                    if (selectedObjects.Count != 1) {
                        isCurrentObjectSystemDashboard = int.MinValue;
                    }
                    // Write permission stays true until the first row that fails and is not
                    // rechecked after that; the system code is taken from each row until it
                    // reaches 1, then kept.
                    for (int i = 0; i < selectedObjects.Count; i++) {
                        DashboardData dd = selectedObjects[i] as DashboardData;
                        if (hasWritePermissionWithReason) {
                            hasWritePermissionWithReason = this.ObjectSpace != null ? PermissionHelper.HasWritePermission(this.ObjectSpace, dd) : false;
                        }
                        if (isCurrentObjectSystemDashboard != int.MinValue && isCurrentObjectSystemDashboard != 1) {
                            isCurrentObjectSystemDashboard = dd.IsSystemObject ? 1 : 0;
                        }
                        if (!hasWritePermissionWithReason) {
                            // Once permission has failed, the loop stops early when nothing left
                            // can change the outcome: the system code is final or the user has a
                            // system account.
                            if (isCurrentObjectSystemDashboard == 1 || isCurrentObjectSystemDashboard == int.MinValue || this.ObjectSpace.HasCurrentUserSystemAccount()) {
                                i = selectedObjects.Count;   // end condition
                            }
                        }
                    }
                }
                bool isCurrentUserAllowed = isCurrentObjectSystemDashboard == int.MinValue || isCurrentObjectSystemDashboard == 0 || this.ObjectSpace.HasCurrentUserSystemAccount();  // deactivte "Edit System Dashboards" when the dashboard is selected and is system and user is not allowed
                // Example: one selected system dashboard (code 1), a user without a system account
                // and without write permission sets both keys to false; a non-system dashboard
                // (code 0) with write permission sets both to true.
                this.WinEditDashboardController.ShowDesignerAction.Enabled[SYSTEM_DASHBOARDS_EDIT_MESSAGE] = isCurrentUserAllowed;
                // The reason text doubles as the key, so detail and list views use different keys;
                // the action is enabled only while every key in its Enabled list is true.
                this.WinEditDashboardController.ShowDesignerAction.Enabled[reason] = hasWritePermissionWithReason;
            }
        }

        private void Viewer_DashboardItemDoubleClick(object sender, DashboardItemMouseActionEventArgs e) {
            // Double clicks are ignored when the viewer item or its viewer is missing; otherwise
            // the extension decides whether a record is shown.
            if (this.DashboardViewerViewItem?.Viewer is not DashboardViewer viewer) {
                return;
            }
            DashboardExtension.TryShowRecordOnDoubleClick(viewer, this.Application, e);
        }

        /// <summary>
        /// Runs when the viewer item builds its control; it attaches every viewer handler that
        /// OnDeactivated later removes, then unsubscribes itself so the handlers are attached once
        /// per item.
        /// </summary>
        private void DashboardViewerViewItem_ControlCreated(object sender, EventArgs e) {
            var dashboardViewerViewItem = sender as WinDashboardViewerViewItem;
            dashboardViewerViewItem.Viewer.DashboardLoaded += Viewer_DashboardLoaded;
            dashboardViewerViewItem.Viewer.ConfigureDataConnection += Viewer_ConfigureDataConnection;
            dashboardViewerViewItem.Viewer.DashboardItemControlCreated += Viewer_DashboardItemControlCreated;
            dashboardViewerViewItem.Viewer.DashboardItemControlUpdated += Viewer_DashboardItemControlUpdated;
            dashboardViewerViewItem.Viewer.DashboardItemDoubleClick += Viewer_DashboardItemDoubleClick;
            dashboardViewerViewItem.Viewer.CustomDashboardItemControlCreating += DashboardDesigner_CustomDashboardItemControlCreating;
            dashboardViewerViewItem.Viewer.UseNeutralFilterMode = false;
            dashboardViewerViewItem.ControlCreated -= this.DashboardViewerViewItem_ControlCreated;
        }

        private void Viewer_DashboardLoaded(object sender, DashboardLoadedEventArgs e) {
            // Refreshes the loaded dashboard's data sources through the helper, then watches its
            // collection so later additions or removals get the same refresh.
            DashboardDataSourceHelper.Update(e.Dashboard, null, this.UnitOfWorkFactory);
            e.Dashboard.DataSourceCollectionChanged += Dashboard_DataSourceCollectionChanged;
        }

        private void Dashboard_DataSourceCollectionChanged(object sender, DevExpress.DataAccess.NotifyingCollectionChangedEventArgs<IDashboardDataSource> e) {
            // Same refresh after any change to the data source collection; the sender is the
            // dashboard that raised it.
            DashboardDataSourceHelper.Update(sender as DevExpress.DashboardCommon.Dashboard, null, this.UnitOfWorkFactory);
        }

        private void Viewer_ConfigureDataConnection(object sender, DashboardConfigureDataConnectionEventArgs e) {
            // Viewer and designer both route here, so connections are configured the same way in
            // either.
            this.ConfigureSqlConnection(e);
        }

        private void DashboardDesigner_ConfigureDataConnection(object sender, DashboardConfigureDataConnectionEventArgs e) {
            this.ConfigureSqlConnection(e);
        }

        private void DashboardDesignerManager_DashboardDesignerCreated(object sender, DashboardDesignerShownEventArgs e) {
            // Detaches handlers from any previous designer before switching the reference, so only
            // the new designer is wired.
            this.UnRegisterDashboardDesignerEvents();
            this.DashboardDesigner = e.DashboardDesigner;
            if (DashboardDesigner != null) {
                // The Disposed hook later detaches handlers and clears the reference when the
                // designer closes.
                this.DashboardDesigner.Disposed += this.DashboardDesigner_Disposed;
                var settings = this.Application.Model.Options as IElrivioModelWinOptions;
                // main dashboard datasources
                if (settings != null && settings.ShowAllDashboardDataSources) {
                    // With the model option on, the wizard offers the full list of source types;
                    // when the option is off or the options do not implement the interface, only
                    // SQL and JSON are offered.
                    DashboardDesigner.DataSourceWizard.AvailableDataSourceTypes = DashboardDesignerDataSourceType.Sql |
                       DashboardDesignerDataSourceType.Olap |
                       DashboardDesignerDataSourceType.EF |
                       DashboardDesignerDataSourceType.Object |
                       DashboardDesignerDataSourceType.Excel |
                       DashboardDesignerDataSourceType.Extract |
                       DashboardDesignerDataSourceType.XPObject |
                       DashboardDesignerDataSourceType.Federation |
                       DashboardDesignerDataSourceType.Json |
                       DashboardDesignerDataSourceType.MongoDB;
                }
                else {
                    DashboardDesigner.DataSourceWizard.AvailableDataSourceTypes = DashboardDesignerDataSourceType.Sql |
                       DashboardDesignerDataSourceType.Json;
                }

                // New connections cannot be created in the wizard, so the choices come from the
                // replaced connection storage service and the application configuration.
                DashboardDesigner.DataSourceWizard.SqlWizardSettings.DisableNewConnections = true;
                DashboardDesigner.AllowInspectRawData = true;
                DashboardDesigner.AllowInspectAggregatedData = true;
                DashboardDesigner.UseNeutralFilterMode = false;
                // Swaps the designer's connection storage for the application's own service,
                // wrapped together with the designer.
                DashboardDesigner.ServiceContainer.ReplaceService<IConnectionStorageService>(new DashboardConnectionStorageService(DashboardDesigner, new ElrivioSqlConnectionStorageService()), false);
                DashboardDesigner.DataSourceWizard.ShowConnectionsFromAppConfig = true;
                DashboardDesigner.DataSourceWizard.SqlWizardSettings.EnableCustomSql = true;
                DashboardDesigner.DataSourceWizard.SqlWizardSettings.QueryBuilderDiagramView = true;

                if (ElrivioXafEditorsOptions.DashboardExtenders != null && ElrivioXafEditorsOptions.DashboardExtenders.EnableGaugeColorization) {
                    // designer settings, items coloring
                    GaugeDashboardHelper.ModifyDesigner(DashboardDesigner);
                }
                // Attached after all settings are applied; the flag keeps a repeated creation
                // event from attaching twice.
                this.RegisterDashboardDesignerEvents();
                // Custom item bars are added for any extender setting other than None.
                if (ElrivioXafEditorsOptions.DashboardExtenders != null && ElrivioXafEditorsOptions.DashboardExtenders != Editors.Dashboards.ElrivioXafDashboardExtenders.None) {
                    DashboardDesigner.CreateCustomItemBars();
                }
            }
        }

        /// <summary>
        /// Detaches handlers, removes this hook and clears the reference, so GetDashboard falls
        /// back to the viewer afterwards.
        /// </summary>
        private void DashboardDesigner_Disposed(object sender, EventArgs e) {
            this.UnRegisterDashboardDesignerEvents();
            (sender as DashboardDesigner).Disposed -= this.DashboardDesigner_Disposed;
            this.DashboardDesigner = null;
        }

        private void RegisterDashboardDesignerEvents() {
            // Attaches only when not yet registered and a designer exists; the flag is set only
            // together with the handlers.
            if (!AreDashboardDesignerEventsRegistered && this.DashboardDesigner != null) {
                this.DashboardDesigner.ConfigureDataConnection += DashboardDesigner_ConfigureDataConnection;
                this.DashboardDesigner.CustomDashboardItemControlCreating += DashboardDesigner_CustomDashboardItemControlCreating;
                this.DashboardDesigner.DashboardItemControlUpdated += DashboardDesigner_DashboardItemControlUpdated;
                this.DashboardDesigner.DashboardLoaded += DashboardDesigner_DashboardLoaded;
                this.AreDashboardDesignerEventsRegistered = true;
            }
        }
        private void DashboardDesigner_DashboardLoaded(object sender, DashboardLoadedEventArgs e) {
            // Same data source refresh and collection watch as for the viewer, applied to
            // dashboards opened in the designer.
            DashboardDataSourceHelper.Update(e.Dashboard, null, this.UnitOfWorkFactory);
            e.Dashboard.DataSourceCollectionChanged += Dashboard_DataSourceCollectionChanged;
        }

        private void Viewer_DashboardItemControlUpdated(object sender, DevExpress.DashboardWin.DashboardItemControlEventArgs e) {
            this.HandleDabhaordItemControlUpdated(sender, e);
        }

        private void DashboardDesigner_DashboardItemControlUpdated(object sender, DevExpress.DashboardWin.DashboardItemControlEventArgs e) {
            this.HandleDabhaordItemControlUpdated(sender, e);
        }

        /// <summary>
        /// Shared by viewer and designer; only a gauge control whose named item in the current
        /// dashboard is a gauge item gets recolored, while other item types cast to null and are
        /// left alone.
        /// </summary>
        private void HandleDabhaordItemControlUpdated(object sender, DevExpress.DashboardWin.DashboardItemControlEventArgs e) {
            // gauge coloring
            if (ElrivioXafEditorsOptions.DashboardExtenders != null && e.DashboardItemName != null) {
                Dashboard dashboard = this.GetDashboard();
                if (dashboard != null && e.GaugeControl != null && ElrivioXafEditorsOptions.DashboardExtenders.EnableGaugeColorization) {
                    var gaugeDashboardItem = dashboard.Items[e.DashboardItemName] as GaugeDashboardItem;
                    if (gaugeDashboardItem != null) {
                        GaugeDashboardHelper.UpdateItem(gaugeDashboardItem, e.GaugeControl);
                    }
                }
            }
        }

        private void UnRegisterDashboardDesignerEvents() {
            // The flag is reset even when the designer is already null, so a later designer can
            // register again.
            if (this.AreDashboardDesignerEventsRegistered) {
                if (this.DashboardDesigner != null) {
                    this.DashboardDesigner.ConfigureDataConnection -= DashboardDesigner_ConfigureDataConnection;
                    this.DashboardDesigner.CustomDashboardItemControlCreating -= DashboardDesigner_CustomDashboardItemControlCreating;
                    this.DashboardDesigner.DashboardItemControlUpdated -= DashboardDesigner_DashboardItemControlUpdated;
                    this.DashboardDesigner.DashboardLoaded -= DashboardDesigner_DashboardLoaded;
                }
                this.AreDashboardDesignerEventsRegistered = false;
            }
        }

        private void DashboardDesigner_CustomDashboardItemControlCreating(object sender, CustomDashboardItemControlCreatingEventArgs e) {
            this.HandleCustomItem(sender, e);
        }

        /// <summary>
        /// The designer takes precedence, so while a designer is open, custom items and gauge
        /// updates use its dashboard rather than the viewer's.
        /// </summary>
        private Dashboard GetDashboard() {
            if (DashboardDesigner != null) {
                return DashboardDesigner.Dashboard;
            }

            if (this.DashboardViewerViewItem != null && this.DashboardViewerViewItem.Viewer != null) {
                return this.DashboardViewerViewItem.Viewer.Dashboard;
            }
            return null;
        }

        /// <summary>
        /// With no subscribers args stays null and the Gantt branch is checked; a subscriber that
        /// leaves Handled false also falls through to it. Nothing is changed when neither designer
        /// nor viewer has a dashboard.
        /// </summary>
        private void HandleCustomItem(object sender, CustomDashboardItemControlCreatingEventArgs e) {
            Dashboard dashboard = this.GetDashboard();

            if (dashboard != null) {
                CustomDashboardControlEventArgs args = null;
                if (this.CustomDashboardItemControlCreating != null) {
                    args = new CustomDashboardControlEventArgs(e.DashboardItemName, e.MetadataType, dashboard, e.CustomControlProvider);
                    this.CustomDashboardItemControlCreating(this, args);
                }

                if (args != null && args.Handled) {
                    e.CustomControlProvider = args.CustomControlProvider;
                }
                else if (ElrivioXafEditorsOptions.DashboardExtenders != null && ElrivioXafEditorsOptions.DashboardExtenders.EnableGanttControl && e.MetadataType == typeof(GanttMetadataItem)) {
                    // The Gantt provider is built from the unit of work factory and the item
                    // looked up by name in the current dashboard.
                    CustomDashboardItem<GanttMetadataItem> ganttItem = dashboard.Items[e.DashboardItemName] as CustomDashboardItem<GanttMetadataItem>;
                    e.CustomControlProvider = new GanttControlProvider(this.UnitOfWorkFactory, ganttItem);
                }
            }
        }

        private sealed class DashboardSqlProvider : DevExpress.DataAccess.Sql.DBSchemaProviderEx {
            public override DBTable[] GetViews(SqlDataConnection connection, params string[] viewList) {
                return base.GetViews(connection, viewList);
            }
            public override DBTable[] GetTables(SqlDataConnection connection, params string[] tableList) {
                return base.GetTables(connection, tableList);
            }
        }

        private void ConfigureSqlConnection(DashboardConfigureDataConnectionEventArgs e) {
            // Only custom connection string parameters are overwritten, with the normalized main
            // database connection string from the application configuration; other parameter types
            // pass through unchanged.
            if (e.ConnectionParameters is CustomStringConnectionParameters cscp) {
                ConnectionString cs = AppConfigManager.GetMainDatabaseConnectionString();
                cscp.ConnectionString = ElrivioSqlConnectionStorageService.NormalizeConnectionString(cs);
            }
        }

        private void Viewer_DashboardItemControlCreated(object sender, DashboardItemControlEventArgs e) {
            // Acts only when the item behind the new control is a data dashboard item, whose
            // measures supply the styling values read below.
            if (sender is DashboardViewer viewer && viewer.Dashboard is Dashboard dashboard
                && dashboard.FindDashboardItem(e.DashboardItemName) is DataDashboardItem ddi) {
                if (e.ChartControl != null) {
                    // Charts animate when their data changes.
                    e.ChartControl.AnimationStartMode = DevExpress.XtraCharts.ChartAnimationMode.OnDataChanged;
                }
                else if (e.GridControl != null) {
                    var gv = e.GridControl.MainView as GridDashboardView;
                    // A FontSize measure that parses in the current culture, such as "12", gives
                    // 12 point header and row fonts in the grid's font family and 35 pixel header
                    // and row heights; otherwise the fonts are 9.2 point and the heights stay as
                    // they are.
                    if (double.TryParse(ddi.GetStringValueFromMeasure("FontSize"), out double fontSize)) {
                        gv.Appearance.HeaderPanel.Font = new System.Drawing.Font(e.GridControl.Font.FontFamily.Name, (float)fontSize, System.Drawing.FontStyle.Regular);
                        gv.Appearance.Row.Font = new System.Drawing.Font(e.GridControl.Font.FontFamily.Name, (float)fontSize, System.Drawing.FontStyle.Regular);
                        gv.ColumnPanelRowHeight = 35;
                        gv.RowHeight = 35;
                    }
                    else {
                        gv.Appearance.HeaderPanel.Font = new System.Drawing.Font(e.GridControl.Font.FontFamily.Name, 9.2f, System.Drawing.FontStyle.Regular);
                        gv.Appearance.Row.Font = new System.Drawing.Font(e.GridControl.Font.FontFamily.Name, 9.2f, System.Drawing.FontStyle.Regular);
                    }
                }
                else if (e.RichEditControl != null) {
                    // The handler is attached only when the measure exists at creation, but the
                    // value is read again from the parent viewer's data at each document load, and
                    // an empty value changes nothing.
                    if (ddi.GetStringValueFromMeasure("BackgroundColor") != null) {
                        EventHandler documentLoaded = (innerSender, innerArgs) => {
                            var richEditControl = innerSender as RichEditControl;

                            string? backgroundColor = (richEditControl.Parent as DashboardItemViewer).MultiDimensionalData.GetStringValueFromMeasure("BackgroundColor");
                            if (!string.IsNullOrWhiteSpace(backgroundColor)) {
                                // For HtmlText containing <body bgcolor="#FFFFFF"> and the value
                                // Red, toReplace becomes <body bgcolor="#FFFFFF" and replaceWith
                                // becomes <body bgcolor="Red", which leaves the closing bracket
                                // untouched.
                                string subString = "<body bgcolor=\"";
                                int startIndex = richEditControl.HtmlText.IndexOf(subString);
                                if (startIndex >= 0) {
                                    // IndexOf returns -1 when no closing quote follows, so the
                                    // check below skips text without one.
                                    int endIndex = richEditControl.HtmlText.IndexOf('\"', startIndex + subString.Length);
                                    if (endIndex >= startIndex + subString.Length) { // ensure that we have a magic " at the end
                                        string toReplace = richEditControl.HtmlText.Substring(startIndex, endIndex + 1 - startIndex);
                                        string replaceWith = subString + backgroundColor + "\"";

                                        string before = richEditControl.HtmlText;
                                        // Replace changes every occurrence of that exact text, not
                                        // only the first.
                                        string after = richEditControl.HtmlText.Replace(toReplace, replaceWith);
                                        // HtmlText is written only when the result differs by more
                                        // than letter case, so a document whose color already
                                        // matches is not reassigned.
                                        if (!string.Equals(before, after, StringComparison.OrdinalIgnoreCase)) {
                                            richEditControl.HtmlText = after;
                                        }
                                    }
                                }
                            }
                        };
                        // Declared before it is assigned so the lambda can remove itself; on
                        // disposal both handlers are detached from the control.
                        EventHandler disposedHandler = null;
                        disposedHandler = (innerSender, innerArgs) => {
                            (innerSender as RichEditControl).DocumentLoaded -= documentLoaded;
                            (innerSender as RichEditControl).Disposed -= disposedHandler;
                        };

                        e.RichEditControl.DocumentLoaded += documentLoaded;
                        e.RichEditControl.Disposed += disposedHandler;
                    }
                }
            }
        }

        private void ListViewProcessCurrentObjectController_CustomHandleProcessSelectedItem(object sender, HandledEventArgs e) {
            // Handles only a single selection: it opens the object in a detail view over a fresh
            // object space through the show view strategy and marks the event handled; any other
            // count leaves default processing in place.
            if (this.View.SelectedObjects.Count == 1) {
                IObjectSpace os = this.Application.CreateObjectSpace();
                ShowViewParameters showViewParameters = new ShowViewParameters();
                // GetObject loads the selected object into the new object space, so edits there
                // are kept apart from the list's object space.
                showViewParameters.CreatedView = this.Application.CreateDetailView(os, os.GetObject(this.View.GetSelectedObjects()[0]));
                this.Application.ShowViewStrategy.ShowView(showViewParameters, new ShowViewSource(null, null));
                e.Handled = true;
            }
        }

        private void ListViewProcessCurrentObjectController_CustomProcessSelectedItem(object sender, CustomProcessListViewSelectedItemEventArgs e) {
            // Always uses this fixed detail view id; the object is reloaded into a new object
            // space, the view is created as root, and default processing is suppressed.
            string viewId = "DashboardData_DetailView";
            IObjectSpace os = this.Application.CreateObjectSpace();
            e.InnerArgs.ShowViewParameters.CreatedView = this.Application.CreateDetailView(os, viewId, true, os.GetObject(e.InnerArgs.CurrentObject));
            e.Handled = true;
        }
    }
    //###############################################################################################################
}
