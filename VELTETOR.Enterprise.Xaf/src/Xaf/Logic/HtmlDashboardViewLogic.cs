/*
 * For views of IHtmlDashboard objects, hides the New action and the Save, Save and Close and Save
 * and New actions. Each is hidden on activation by adding a false item to the action's Active
 * list. A controller the frame does not provide is skipped.
 */
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.Enterprise.BusinessModelling.General;

namespace VELTETOR.Enterprise.Xaf.Logic
{
    public class HtmlDashboardViewLogic : ElrivioViewLogic
    {
        public HtmlDashboardViewLogic()
        {
            TargetObjectType = typeof(IHtmlDashboard);
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            DeactivateActionsInDashboardView();
        }

        private void DeactivateActionsInDashboardView()
        {
            NewObjectViewController newObject = Frame.GetController<NewObjectViewController>();
            if (newObject != null)
            {
                // All four actions share one Active key, so any code that re-enables them must
                // clear that same key.
                newObject.NewObjectAction.Active.SetItemValue("ViewType.DashboardView - Akce neni v Dashboard view dostupna.", false);
            }
            ModificationsController modify = Frame.GetController<ModificationsController>();
            if (modify != null)
            {
                modify.SaveAction.Active.SetItemValue("ViewType.DashboardView - Akce neni v Dashboard view dostupna.", false);
                modify.SaveAndCloseAction.Active.SetItemValue("ViewType.DashboardView - Akce neni v Dashboard view dostupna.", false);
                modify.SaveAndNewAction.Active.SetItemValue("ViewType.DashboardView - Akce neni v Dashboard view dostupna.", false);
            }
        }
    }
}
