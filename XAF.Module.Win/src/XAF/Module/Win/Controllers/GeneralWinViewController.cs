/*
 * Adds a Windows view action that opens a Grafana dashboard for the selected metric providers, and
 * shows an alert after a save that changed monitoring-relevant data source settings. OnActivated
 * decides whether the action is shown from the view id or object type, hooks Committing and
 * Committed on root object spaces, and hooks Reloaded when the action is shown; OnDeactivated
 * removes all three handlers. Committing records a flag that Committed reads to decide whether to
 * raise the alert. Executing the action reloads the selection into a new session, builds a
 * dashboard URL from the Grafana configuration and opens it through the shell.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text.Json;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.UI.Alert;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Actions.Build;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using XAF.Module.Win.Localization;
using XAF.Module.Win.MonitoringDesigner;

namespace XAF.Module.Win.Controllers
{
    public class GeneralWinViewController : ElrivioWinViewController
    {
        /// <summary>
        /// Upper bound on providers per dashboard request: 50 selected passes, while 51 makes
        /// execution throw a UserFriendlyException with 50 formatted into the message.
        /// </summary>
        private const int MAX_METRIC_PROVIDER_COUNT = 50;

        private System.ComponentModel.IContainer components;

        public GeneralWinViewController()
        {
            InitializeComponent();
        }

        public ElrivioSimpleAction OpenGrafanaDashboardAction { get; set; }

        protected override void CreateActionsCore(XafActionFactory factory)
        {
            base.CreateActionsCore(factory);
            // OnActivated and the handlers dereference this property without a null check, so it
            // must be assigned before activation.
            OpenGrafanaDashboardAction = CreateOpenGrafanaDashboardAction(factory);
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            var visibleState = false;
            if (this.View is not null)
            {
                // The diagram instance view shows the action whatever its object type, and its
                // selection dependency is left unchanged.
                if (this.View.Id == "ProcessingNode_ListView_Diagram_Instance")
                    visibleState = true;
                else if (typeof(IMetricsProvider).IsAssignableFrom(this.View.ObjectTypeInfo.Type)
                    && this.View.ObjectTypeInfo.Type != typeof(MonitoringBoard)
                )
                {
                    // For other views, the object type must implement IMetricsProvider and not be
                    // MonitoringBoard itself.
                    this.OpenGrafanaDashboardAction.SetSelectionDependency(SelectionDependencyType.RequireMultipleObjects);
                    visibleState = true;
                }
            }

            // Nested object spaces are skipped, so the data source check runs only for root object
            // space commits.
            if (this.ObjectSpace is not null && !this.ObjectSpace.IsNested)
            {
                this.ObjectSpace.Committing += ObjectSpace_Committing;
                this.ObjectSpace.Committed += ObjectSpace_Committed;
            }

            // Any view not matched above gets false here, which hides the action under this key.
            this.OpenGrafanaDashboardAction.Active[LocalizationResource.ViewNowSupported] = visibleState;

            // Only configure the Grafana action if the view is supported
            if (visibleState)
            {
                var grafanaConfig = ApplicationSetup.GetGrafanaConfiguration(this.ObjectSpace.ElrivioSession);
                this.UpdateGrafanaActionFromConfiguration();
                // Reloading the object space rechecks the configuration, so changes to Grafana
                // settings update the enabled state without reactivating the view.
                this.ObjectSpace.Reloaded += this.ObjectSpace_Reloaded;
            }
        }

        private void ObjectSpace_Reloaded(object sender, EventArgs e)
        {
            this.UpdateGrafanaActionFromConfiguration();
        }

        private void UpdateGrafanaActionFromConfiguration()
        {
            var configuration = ApplicationSetup.GetGrafanaConfiguration(this.ObjectSpace.ElrivioSession);
            // Enabled only when a configuration exists and both BaseUrl and MetricDashboard hold
            // non-whitespace text; a value of only spaces counts as missing.
            this.OpenGrafanaDashboardAction.Enabled[LocalizationResource.GrafanaIntegrationIsConfigured] =
                configuration is not null
                && !string.IsNullOrWhiteSpace(configuration.BaseUrl)
                && !string.IsNullOrWhiteSpace(configuration.MetricDashboard);
        }

        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();
        }

        protected override void OnDeactivated()
        {
            // All three handlers are removed even if OnActivated did not add them; removing a
            // handler that was never added has no effect on a .NET event.
            if (this.ObjectSpace != null)
            {
                this.ObjectSpace.Reloaded -= this.ObjectSpace_Reloaded;
                this.ObjectSpace.Committing -= this.ObjectSpace_Committing;
                this.ObjectSpace.Committed -= this.ObjectSpace_Committed;
            }

            base.OnDeactivated();
        }

        /// <summary>
        /// Set on every Committing and read in the Committed that follows, carrying the result of
        /// the check across the save.
        /// </summary>
        private bool HasRelevantDataSourceChange { get; set; }

        private void ObjectSpace_Committing(object sender, CancelEventArgs e)
        {
            var objectSpace = (DevExpress.ExpressApp.IObjectSpace)sender;
            // True when any changed DataSource that already existed before this save has a
            // property relevant to the monitoring service; new data sources never set it.
            this.HasRelevantDataSourceChange = objectSpace.ToElrivioObjectSpace().ElrivioSession
                .GetChangedObjects<DataSource>()
                .Any(x =>
                {
                    return !x.IsNewObject
                        && x.HasChangedPropertyRelevantToTheMonitoringService();
                });
        }

        private void ObjectSpace_Committed(object sender, EventArgs e)
        {
            if (this.HasRelevantDataSourceChange)
            {
                var title = LocalizationResource.DataSourceHasChanged;
                var message = LocalizationResource.DataSourceHasChangedText;
                var alert = new ElrivioAlertInfo(title, message)
                {
                    ImageName = "ErrorReporter_Warning"
                };

                // The application is captured so the button can still open the view after the
                // alert outlives this call.
                var application = base.Application;
                var linkAction = new ElrivioAlertButton(LocalizationResource.Open, "Action_Open_Object", () =>
                {
                    // Each click creates its own object space and opens the
                    // MonitoringBoardInstance list as a root view.
                    var objectSpace = application.CreateElrivioObjectSpace();
                    var showViewParameters = new ShowViewParameters(application.CreateListView(objectSpace, typeof(MonitoringBoardInstance), isRoot: true));
                    application.ShowViewStrategy.ShowView(showViewParameters, new ShowViewSource(sourceFrame: null, sourceAction: null));
                }, false);
                alert.Buttons.Add(linkAction);

                // The alert templates show an alert without waiting for it to be closed.
                application.ShowAlert(alert);
            }
        }
        /// <summary>
        /// In a diagram view the result is the editor's monitoring board as a one-element array, or
        /// empty when there is no editor or board; in other views it is the selected objects that
        /// implement IMetricsProvider.
        /// </summary>
        private IMetricsProvider[] GetSelectedMetrics()
        {
            if (this.View.Id.IsDiagramViewId())
            {
                DiagramListPropertyEditor diagramEditor = this.GetDiagramEditor();
                if (diagramEditor is not null && diagramEditor.MonitoringBoard is not null)
                {
                    return diagramEditor.MonitoringBoard.ToEnumerable().ToArray();
                }
            }
            else
            {
                return this.GetSelectedObjects<IMetricsProvider>().ToArray();
            }

            return [];
        }

        private ElrivioSimpleAction CreateOpenGrafanaDashboardAction(XafActionFactory factory)
        {
            return factory.CreateSimpleAction(nameof(OpenGrafanaDashboardAction))
                .WithoutSavedObjectSpaceCriteria()
                .OnExecute(OpenGrafanaDashboardActionOnExecute)
                .Build();
        }
        private void OpenGrafanaDashboardActionOnExecute(SimpleExecuteContext context)
        {
            var metricProviders = GetSelectedMetrics();
            if (metricProviders.Length > MAX_METRIC_PROVIDER_COUNT)
            {
                var message = LocalizationResource.YouHaveExceededTheMaximumAllowedNumberOfMetricsToBeDisplayedAtOnce;
                throw new UserFriendlyException(string.Format(message, MAX_METRIC_PROVIDER_COUNT));
            }

            using (var uow = this.UnitOfWorkFactory.CreateSession())
            {
                // The Select is lazy, so CreateUrl enumerates it while the session is still open;
                // each provider must be an ElrivioBaseObject or the cast throws.
                var selectedObjects = GetSelectedMetrics().Select(i => (IMetricsProvider)uow.GetObject((ElrivioBaseObject)i));

                var configuration = ApplicationSetup.GetGrafanaConfiguration(uow);
                var url = new GrafanaUrlBuilder(configuration.BaseUrl, configuration.MetricDashboard)
                    .CreateUrl(selectedObjects);

                // A blank URL means no related metrics were found, so a critical alert is shown
                // and no browser is opened.
                if (string.IsNullOrWhiteSpace(url))
                {
                    var text = LocalizationResource.UnableToFindRelatedMetrics;
                    var title = LocalizationResource.GrafanaIntegration;
                    this.Application.ShowAlert(text, title, ElrivioAlertLevel.Critical);
                    return;
                }
                // UseShellExecute passes the URL to the operating system, which opens it with the
                // default handler for links.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url) { UseShellExecute = true });

            }
        }

        /// <summary>
        /// Disposes the designer container only on explicit disposal, not during finalization.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
