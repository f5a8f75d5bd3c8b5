using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise.Xaf.Win.Logic;

public class IWorkflowModuleLogic : ElrivioWinViewLogic {
        public IWorkflowModuleLogic() {
            TargetObjectType = typeof(IWorkflowModule);
        }

        protected override void OnActivated() {
            base.OnActivated();

            if (Application.ToElrivioXafApplication() is IElrivioXafApplication elrivioApplication) {
                // Only users without a system account are locked out while the workflow module is
                // inactive. If the application is not an IElrivioXafApplication, nothing is
                // restricted.
                if (!elrivioApplication.ElrivioModules.Workflow.IsActive
                    && !((VELTETOR.Enterprise.BusinessModelling.Security.ICurrentUserProvider)ObjectSpace).HasCurrentUserSystemAccount()) {
                    // All three permissions share one reason key, so they are always set together.
                    View.AllowDelete["Workflow module is not active!"] = false;
                    View.AllowEdit["Workflow module is not active!"] = false;
                    View.AllowNew["Workflow module is not active!"] = false;
                }
            }
        }
    }
