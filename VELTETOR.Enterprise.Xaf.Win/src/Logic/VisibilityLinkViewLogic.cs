/*
 * For VisibilityLink views, turns off the multi-edit action of the general list view controller
 * when the frame has that controller.
 */
using DevExpress.ExpressApp.Actions;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Win.Controllers;

namespace VELTETOR.Enterprise.Xaf.Win.Logic;

public class VisibilityLinkViewLogic : ElrivioWinViewLogic {
        public VisibilityLinkViewLogic() {
            TargetObjectType = typeof(VisibilityLink);
        }

        protected override void OnActivated() {
            base.OnActivated();

            GeneralListViewController generalListViewController = Frame.GetController<GeneralListViewController>();
            if (generalListViewController != null) {
                // The named Active entry blocks only this action for this reason; the action's
                // other Active entries are left as they are.
                generalListViewController.MultiEditAction.Active["Disabled for VisibilityLink"] = false;
            }
        }

    }
