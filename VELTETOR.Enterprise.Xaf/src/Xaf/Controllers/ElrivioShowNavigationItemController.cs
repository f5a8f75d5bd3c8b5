using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.ExpressApp.ReportsV2;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Persistent.Base;
using DevExpress.Utils;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Persistent.Impl.Reporting;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.NavigationItemSettings;
using VELTETOR.Enterprise.Xaf.Code.Navigation;
using VELTETOR.Enterprise.Xaf.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Reporting;
using VELTETOR.Utils;
using VELTETOR.Utils.Exceptions;

namespace VELTETOR.Enterprise.Xaf.Controllers
{
    /// <summary>
    ///     Navigation controller.
    /// </summary>
    public class ElrivioShowNavigationItemController : ShowNavigationItemController, IElrivioController
    {
        #region Constructor, destructor

        /// <summary>
        ///     Constructor.
        /// </summary>
        public ElrivioShowNavigationItemController() : base() { }

        #endregion

        #region Overrides

        /// <summary>
        ///     Occurs when this <see cref="C:Controller" /> instance is activated by the specified <see cref="P:Controller.Frame" />.
        ///     Assign event handlers.
        /// </summary>
        /// <remarks>
        ///     A controller instance receives this notification after it has been assigned to a <see cref="T:Frame" />.
        /// </remarks>
        protected override void OnFrameAssigned()
        {
            // Removing before adding keeps a single subscription if the frame is assigned more
            // than once.
            CustomShowNavigationItem -= ElrivioShowNavigationItemController_CustomShowNavigationItem;
            base.OnFrameAssigned();
            CustomShowNavigationItem += ElrivioShowNavigationItemController_CustomShowNavigationItem;


            IModelApplicationNavigationItems modelApplicationNavigationItems
                = Application.Model as IModelApplicationNavigationItems;

            if (modelApplicationNavigationItems is
                { NavigationItems: { Items: not null } navigationItems })
            {
                IModelNavigationItem defaultItem = navigationItems.Items["Default"];
                if (defaultItem is not null)
                {
                    defaultItem.Visible = false;
                }
            }


            Type dataType =
                Application
                    .ToElrivioXafApplication()
                    .UnitOfWorkFactory
                    .ReportType;

            // Both read and navigate rights on the report type are required; without them no
            // report groups are built at all.
            HasCurrentUserReadonlyAccessToReports =
                    PermissionHelper.HasReadPermission(dataType) && PermissionHelper.HasNavigatePermission(dataType);




            IModelApplicationNavigationItems navItemsModel = Application.Model as
                    IModelApplicationNavigationItems;
            if (
                navItemsModel is
                    not null)
            {
                IElrivioModelNavigationItemsForReports model = navItemsModel.
                    NavigationItems as
                    IElrivioModelNavigationItemsForReports;

                if (
                    model is
                        not null)
                {
                    // Explicit True enables the groups; Default defers to the static
                    // DefaultReportGroupGeneratedInNavigation; anything else disables them.
                    ReportsEnabledInOptions = model.ElrivioGenerateRelatedReportsGroup == DefaultBoolean.True ||
                        (
                            model.ElrivioGenerateRelatedReportsGroup == DefaultBoolean.Default &&
                            DefaultReportGroupGeneratedInNavigation
                        );

                    ReportsCaptionInOptions = model.
                        ElrivioGenerateRelatedReportsGroupCaption;

                    if (
                        string.IsNullOrWhiteSpace(ReportsCaptionInOptions))
                    {
                        ReportsCaptionInOptions = "Reports";
                    }
                }
                else
                {
                    // Without the reports extension on the model, groups can only be enabled per
                    // item by an explicit True.
                    ReportsEnabledInOptions = false;
                    ReportsCaptionInOptions = null;
                }
            }
            else
            {
                ReportsEnabledInOptions = false;
                ReportsCaptionInOptions = null;
            }

            // The cache must be filled here, before navigation items are created, because
            // AddReportNodes reads only the cache and never queries the database.
            ReloadCache();
        }

        /// <summary>
        ///     Occurs when this <see cref="C:Controller" /> instance is activated.
        ///     Search controller in <paramref name="Frame" />.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();

            ReportServiceController = Frame.GetController<ReportServiceController>();
        }

        /// <summary>
        ///     Occurs when this <see cref="C:Controller" /> instance is deactivated.
        ///     Clear references on controllers, clear cache.
        /// </summary>
        protected override void OnDeactivated()
        {
            ReportServiceController = null;

            // The cache is emptied here but refilled only on the next frame assignment or an
            // explicit ReloadCache call.
            ClearCache();

            base.OnDeactivated();
        }

        /// <summary>
        ///     Unassign event handlers.
        /// </summary>
        ///     <param name="disposing">
        ///     <see langword='true' />to release both managed and unmanaged resources;
        ///     <see langword='false' /> to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            //Disposing.
            if (disposing)
            {
                CustomShowNavigationItem -= ElrivioShowNavigationItemController_CustomShowNavigationItem;
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Utils

        /// <summary>
        /// <para>
        /// Creates and returns the navigation structure snapshot
        /// based on the current navigation structure.
        /// </para>
        /// <para>
        /// It is useful when navigation structure is changed
        /// and you need to recover it to default state later.
        /// </para>
        /// </summary>
        /// <returns>Navigation structure snapshot.</returns>
        public NavigationShapshot GetNavigationShapshot()
        {
            NavigationShapshot snapshot = new();

            // Items already shown are recorded first, then model items; AddIfNotExist keeps one
            // entry per item.
            if (ShowNavigationItemAction != null && ShowNavigationItemAction.Items != null && ShowNavigationItemAction.Items.Count > 0)
            {
                FillCurrentNavigationItemsCore(snapshot, ShowNavigationItemAction.Items);
            }

            IModelApplicationNavigationItems modelNavigationItems = Application.Model as IModelApplicationNavigationItems;
            if (modelNavigationItems != null && modelNavigationItems.NavigationItems != null && modelNavigationItems.NavigationItems.Items != null)
            {
                FillModelNavigationItemsCore(snapshot, modelNavigationItems.NavigationItems.Items);
            }

            return snapshot;
        }

        /// <summary>
        ///     Fill snapshot from a model navigation structure.
        /// </summary>
        /// <param name="snapshot">Snapshot.</param>
        /// <param name="collection">Model navigation structure.</param>
        private void FillModelNavigationItemsCore(NavigationShapshot snapshot, IModelNavigationItems collection)
        {
            // Recursion follows the model tree depth, one call per nesting level.
            foreach (IModelNavigationItem item in collection)
            {
                snapshot.AddIfNotExist(item);

                if (item.Items.Count > 0)
                {
                    FillModelNavigationItemsCore(snapshot, item.Items);
                }
            }
        }

        /// <summary>
        ///     Fill snapshot from a current navigation structure.
        /// </summary>
        /// <param name="snapshot">Snapshot.</param>
        /// <param name="collection">Current navigation structure.</param>
        private void FillCurrentNavigationItemsCore(NavigationShapshot snapshot, ChoiceActionItemCollection collection)
        {
            foreach (ChoiceActionItem item in collection)
            {
                snapshot.AddIfNotExist(item);

                if (item.Items.Count > 0)
                {
                    FillCurrentNavigationItemsCore(snapshot, item.Items);
                }
            }
        }

        /// <summary>
        ///     Called when navigation item is created.
        ///     Extends base method with reports nodes logic.
        /// </summary>
        /// <param name="item">Navigation item in the navigation structure in the application Model.</param>
        /// <param name="navigationItem">Navigation item in the ShowNavigationItemAction.</param>
        protected override void OnNavigationItemCreated(IModelNavigationItem item, ChoiceActionItem navigationItem)
        {
            base.OnNavigationItemCreated(item, navigationItem);
            //show reports
            if (HasCurrentUserReadonlyAccessToReports && item is not null && navigationItem is not null)
            {
                AddReportNodes(item, navigationItem);
            }
        }

        /// <summary>
        ///     Add report nodes to navigation item.
        /// </summary>
        /// <param name="navigationItem">Navigation item in the navigation structure in the application Model.</param>
        /// <param name="actionItem">Navigation item in the ShowNavigationItemAction.</param>
        private void AddReportNodes
            (IModelNavigationItem navigationItem, ChoiceActionItem actionItem)
        {
            bool reportsEnabled = ReportsEnabledInOptions;
            string innerReportsCaption = ReportsCaptionInOptions;

            if (navigationItem is IElrivioModelNavigationItemsForReports model)
            {
                // An explicit True on the item turns the group on even if the application-level
                // option is off; Default inherits the application-level value, and False always
                // turns it off.
                reportsEnabled = model.ElrivioGenerateRelatedReportsGroup == DefaultBoolean.True ||
                    (
                        model.ElrivioGenerateRelatedReportsGroup == DefaultBoolean.Default &&
                        ReportsEnabledInOptions
                    );

                // A blank item caption falls back to the application-level caption, which itself
                // falls back to "Reports".
                if (!string.IsNullOrWhiteSpace(model.ElrivioGenerateRelatedReportsGroupCaption))
                {
                    innerReportsCaption = model.ElrivioGenerateRelatedReportsGroupCaption;
                }
            }

            if (reportsEnabled)
            {
                // The group is added only when the item's view is an object view whose type has
                // cached reports, so entries without a data type or without saved reports get no
                // empty "Reports" group.
                if (navigationItem.View is IModelObjectView { ModelClass.TypeInfo.Type: { } objectType } && CachedReports.TryGetValue(objectType, out List<CachedBaseReport> currentObjectReports))
                {
                    // Ids are built from the model item id, e.g. item "Order_ListView" gives
                    // "Order_ListView/Reports" and each report "Order_ListView/Report_{Guid}", so
                    // they stay distinct across entries that share a data type.
                    ChoiceActionItem newActionItem = new($"{navigationItem.Id}/Reports", innerReportsCaption, null)
                    {
                        ImageName = "BO_BaseReport"
                    };
                    actionItem.Items.Add(newActionItem);

                    foreach (CachedBaseReport report in currentObjectReports)
                    {
                        AddReportToItems(navigationItem, newActionItem, report);
                    }
                }
            }
        }

        /// <summary>
        ///     Add report to navigation items.
        /// </summary>
        /// <param name="navigationItem">Navigation item in the navigation structure in the application Model.</param>
        /// <param name="owner">Owner navigation item in the ShowNavigationItemAction.</param>
        /// <param name="report">Cached report.</param>
        private void AddReportToItems(IModelNavigationItem navigationItem, ChoiceActionItem owner, CachedBaseReport report)
        {
            ChoiceActionItem reportChoiceActionItem = new($"{navigationItem.Id}/Report_{report.Id}", report.Name, report)
            {
                ImageName = "BO_BaseReport"
            };

            owner.Items.Add(reportChoiceActionItem);
        }

        /// <summary>
        ///     EventHandler for show report item.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event data.</param>
        private void ElrivioShowNavigationItemController_CustomShowNavigationItem(object sender, CustomShowNavigationItemEventArgs e)
        {
            // Only report items carry a CachedBaseReport in Data; all other items fall through to
            // the base navigation handling.
            if (e.ActionArguments.SelectedChoiceActionItem.Data is CachedBaseReport { } report && ReportServiceController is not null)
            {
                // The report is loaded again in a fresh session because the cache holds only id,
                // name and type and the report may have changed since it was cached.
                using (IElrivioSession session = Application.ToElrivioXafApplication().CreateSession())
                {
                    BaseReport currentReport = report.GetReport(session);

                    if (currentReport is null || currentReport.IsDeleted == true)
                    {
                        // The item is deactivated before throwing so the stale entry disappears
                        // from the menu and cannot be chosen again.
                        e.ActionArguments.SelectedChoiceActionItem.Active.SetItemValue("Report was deleted by another user.", false);
                        throw ModelValidationException.User(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainWindowController_StoredFilters_ShowNavigationItemController_CustomShowNavigationItem_ReportWasDeleted, null, 1000);
                    }

                    string reportHandle = ElrivioReportDataProvider.GetReportContainerHandle(currentReport);
                    if (!string.IsNullOrWhiteSpace(reportHandle))
                    {
                        ReportServiceController.ShowPreview(reportHandle);
                    }
                }

                // Set even when the handle is blank, so the base controller never treats a report
                // item as a view shortcut.
                e.Handled = true;
            }
        }

        /// <summary>
        ///     Clear cache.
        /// </summary>
        public void ClearCache()
        {
            CachedReports.Clear();
        }

        /// <summary>
        ///     Load reports from DB into cache.
        /// </summary>
        public void ReloadCache()
        {
            ClearCache();

            using IElrivioSession session = Application.ToElrivioXafApplication().CreateSession();

            // Only the three needed columns are projected, and inplace reports and reports without
            // an object type are excluded.
            var reportRows = ElrivioReportStorage.GetReportLoader().CreateReportQuery(session)
                .Where(x => x.IsInplaceReport == false && x.ReportObjectType != null)
                .Select(x => new
                {
                    Guid = x.Guid,
                    Name = x.Name,
                    ReportObjectType = x.ReportObjectType
                })
                .ToArray();

            foreach (var reportRow in reportRows)
            {
                // Reports whose object type cannot be resolved in this application are skipped
                // rather than failing the whole load.
                if (reportRow.ReportObjectType?.IsValid == true)
                {
                    // Reports are grouped by system type; the cache is emptied before each load.
                    if (!CachedReports.TryGetValue(reportRow.ReportObjectType.SystemType, out var list))
                    {
                        list = new List<CachedBaseReport>(10);
                        CachedReports[reportRow.ReportObjectType.SystemType] = list;
                    }

                    list.Add(new CachedBaseReport
                    {
                        Id = reportRow.Guid,
                        Name = reportRow.Name,
                        DataType = reportRow.ReportObjectType.SystemType
                    });
                }
            }
        }

        /// <summary>
        ///     Determines whether the specified item is available to the current user depending on the security permissions.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="views"></param>
        /// <returns></returns>
        protected override bool HasRights(ChoiceActionItem item, IModelViews views)
        {
            // The cast throws if Data is not a ViewShortcut; a null Data gives a null type.
            Type objectType =
                GetTypeFromShortCut(
                    (ViewShortcut)item.Data, views);

            return PermissionHelper.CanNavigate(null, objectType);
        }


        /// <summary>
        ///     Determines whether the specified item is available to the current user depending on the security permissions.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override bool IsGranted(ChoiceActionItem item)
        {
            ViewShortcut shortcut = item.Data as ViewShortcut;
            IModelViews views = GetModelViews();
            Type dataType =
                GetTypeFromShortCut(
                    shortcut, views);

            // Backslashes from Path.Combine on Windows are turned into "/" so the path matches the
            // model node path format.
            return

                PermissionHelper.CanNavigate(
                    GetNavItemPath(item, "Application/NavigationItems/Items/").Replace(
                        "\\", "/"), dataType);
        }

        /// <summary>
        ///     Returns a ViewShortcut's target Type.
        /// </summary>
        /// <param name="shortcut"></param>
        /// <param name="views"></param>
        /// <returns></returns>
        private static Type GetTypeFromShortCut(ViewShortcut shortcut, IModelViews views)
        {
            Type objectType = null;
            if (shortcut != null)
            {
                // A shortcut naming a view missing from the model throws rather than granting or
                // denying silently.
                IModelView modelView = views[shortcut.ViewId];
                if (modelView == null)
                {
                    ArgumentException argumentException = new("Cannot find the '" + shortcut.ViewId + "' view specified by the shortcut: " + shortcut);
                    // When sensitive data must not be logged, the traced message uses a copy of
                    // the shortcut with its object key blanked.
                    if (!Tracing.LogSensitiveData && !LogSensitiveDataSettings.ShortcutProcessingException)
                    {
                        ViewShortcut lightShortcut = new ();
                        shortcut.CopyTo(lightShortcut);
                        lightShortcut.ObjectKey = "";
                        argumentException.Data["TracingExceptionMessage"] = "Cannot find the '" + shortcut.ViewId + "' view specified by the shortcut: " + lightShortcut;
                    }
                    throw argumentException;
                }
                // Non-object views, such as dashboards, yield a null type.
                objectType = ((modelView is IModelObjectView) ? ((IModelObjectView)modelView).ModelClass.TypeInfo.Type : null);
            }
            return objectType;
        }

        /// <summary>
        ///     Returns a path to a navigation item in the Navigation Nodes tree.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="itemPath"></param>
        /// <returns></returns>
        private string GetNavItemPath(ChoiceActionItem item, string itemPath = "Application/NavigationItems/Items/")
        {
            if (item != null)
            {
                // Items backed by a model node use its path; others build one recursively from
                // their parents, e.g. "Application/NavigationItems/Items/Parent/Items/Child".
                itemPath = item.Model is ModelNode ? ((ModelNode)item.Model).Path :
                    System.IO.Path.Combine(
                        GetNavItemPath(item.ParentItem, "Application/NavigationItems/"), "Items",
                            item.Id);
            }

            return itemPath;
        }

        /// <summary>
        ///     Returns a Type by its FullName string.
        /// </summary>
        /// <param name="dataTypeName"></param>
        /// <returns></returns>
        private Type GetDataType(string dataTypeName)
        {
            if (dataTypeName is not (null or ""))
            {
                ElrivioTypeInfo typeInfo = XpoCache.FindTypeInfo(dataTypeName, true);
                if (typeInfo is not null)
                {
                    return typeInfo.Type;
                }
            }

            return null;
        }

        #endregion

        #region Properties

        private ReportServiceController ReportServiceController { get; set; }

        private bool HasCurrentUserReadonlyAccessToReports { get; set; }

        private string ReportsCaptionInOptions { get; set; }

        private bool ReportsEnabledInOptions { get; set; }

        [DefaultValue(true)]
        public static bool DefaultReportGroupGeneratedInNavigation { get; set; } = true;

        public bool ShowActionsInPermissionLookup => false;

        public Dictionary<Type, List<CachedBaseReport>> CachedReports { get; } = new();

        #endregion
    }
}
