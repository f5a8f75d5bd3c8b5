/*
 * Non-persistent dialog object that collects the settings for deploying a monitoring board: the
 * startup type, whether diagnostics start enabled, and the target monitoring service. Every setter
 * stores its value through SetPropertyValue, which raises the property-change notification the XAF
 * UI relies on. Only the monitoring service is validated: it must be set before the Save context
 * passes.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.General;


namespace VELTETOR.BOMES.Persistent.Dialogs
{
    /// <summary>
    /// Dialog class for deploying a monitoring board to a monitoring service.
    /// </summary>
    [DomainComponent]
    [TypeId("b224b9cc-1bec-43ea-bda2-6ec518ac803e")]
    public class DeployBoardComponent : BaseNonPersistentClass
    {
        /// <summary>
        /// Starts at the enum's default value until the user picks one.
        /// </summary>
        private MonitoringBoardStartupType startupType;
        private bool enableDiagnosticOnStartup;
        /// <summary>
        /// Null until the user selects a service; the required rule on MonitoringService blocks a
        /// save in that state.
        /// </summary>
        private MonitoringService monitoringService;

        public DeployBoardComponent(Session session)
            : base(session)
        {
        }


        public MonitoringBoardStartupType StartupType
        {
            get { return startupType; }
            set { SetPropertyValue(nameof(StartupType), ref startupType, value); }
        }


        public bool EnableDiagnosticOnStartup
        {
            get { return enableDiagnosticOnStartup; }
            set { SetPropertyValue(nameof(EnableDiagnosticOnStartup), ref enableDiagnosticOnStartup, value); }
        }

        /// <summary>
        /// ImmediatePostData pushes the chosen service to the object as soon as it changes, so
        /// dependent UI can refresh.
        /// </summary>
        [RuleRequiredField("DeployBoardComponent_MonitoringService_Required", DefaultContexts.Save)]
        [ImmediatePostData]
        public MonitoringService MonitoringService
        {
            get
            {
                return monitoringService;
            }
            set
            {
                SetPropertyValue(nameof(MonitoringService), ref monitoringService, value);
            }
        }
    }
}
