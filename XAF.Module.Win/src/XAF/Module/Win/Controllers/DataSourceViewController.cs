/*
 * Opens the availability metric for the selected DataSource in a detail view. CreateActionsCore
 * builds the single-selection action, and UpdateActionAvailability deactivates it when the one
 * selected object is an MqttBroker. On execute, the controller builds an identifier from the
 * monitoring service code and the data source, queries a matching Metric, and either warns or
 * shows that metric.
 */
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using VELTETOR.BOMES.Persistent;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using XAF.Module.Win.Localization;

namespace XAF.Module.Win.Controllers
{
    public class DataSourceViewController : ElrivioWinViewController
    {
        public ElrivioSimpleAction ShowAvailabilityMetricAction { get; private set; }
        
        public DataSourceViewController()
        {
            TargetObjectType = typeof(DataSource);
        }

        protected override void UpdateActionAvailability(ChangeActionAvailabilityInvoker changeInvoker)
        {
            base.UpdateActionAvailability(changeInvoker);
            var selectedObjects = GetSelectedObjects<DataSource>().ToArray();
            // The localized text is the key in the Active collection, so this controller's reason
            // is set and cleared apart from any other reason.
            var key = LocalizationResource.MqttBrokerIsNotSupportedYet;
            // Any count other than one clears this reason; the single-object rule is left to the
            // selection dependency set in CreateActionsCore.
            if (selectedObjects.Length == 1)
            {
                ShowAvailabilityMetricAction.Active[key] = selectedObjects[0] is not MqttBroker;;
            }
            else
            {
                ShowAvailabilityMetricAction.Active[key] = true;
            }
        }
        
        protected override void CreateActionsCore(XafActionFactory factory)
        {
            base.CreateActionsCore(factory);
            ShowAvailabilityMetricAction = factory.CreateSimpleAction("ShowAvailabilityMetricAction", SecurityMode.Edit)
                .SetSelectionDependency(SelectionDependencyType.RequireSingleObject)
                .OnExecute(ShowAvailabilityMetricActionOnExecute)
                .Build();
        }
        
        private void ShowAvailabilityMetricActionOnExecute(SimpleExecuteContext context)
        {
            var monitoringServiceCode = MonitoringService.GetCurrentMonitoringServiceCode("DEFAULT");
            var dataSource = GetSelectedObjects<DataSource>().FirstOrDefault();
            var availabilityIdentifier = dataSource.GetAvailabilityIdentifier();
            // For example, service code "MS1" and identifier "X" give "MS1-X".
            var systemIdentificator = monitoringServiceCode + "-" + availabilityIdentifier;
            // Only availability metrics with no DateSafelyDeleted match, and the first match is
            // used.
            var metric = ObjectSpace.GetObjectsQuery<Metric>().FirstOrDefault(x =>
                x.MetricType == MetricType.Availability && x.SystemIdentificator == systemIdentificator &&
                x.DateSafelyDeleted == null);
            if (metric == null)
            {
                string message = string.Format(Localization.LocalizationResource.AvailabilityMetricForDatasourceDoesNotExist, dataSource.Name);
                // The wait form is hidden, a warning names the data source, and no view opens.
                Application.HideWaitForm();
                Application.ShowWarning(message);
                return;
            }
            // GetObject brings the metric into a new object space, so the detail view works apart
            // from the current view's object space.
            var objectSpace = Application.CreateElrivioObjectSpace();
            
            var parameters = new ShowViewParameters
            {
                CreatedView = Application.CreateDetailView(objectSpace, objectSpace.GetObject(metric)),
            };
            
            Application.ShowViewStrategy.ShowView(parameters, new ShowViewSource(Frame, ShowAvailabilityMetricAction));
        }
    }
}
