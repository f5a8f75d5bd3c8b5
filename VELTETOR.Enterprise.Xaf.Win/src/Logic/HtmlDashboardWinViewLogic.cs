/*
 * Hides the Open Object action while a view of IHtmlDashboard objects is active. On each
 * activation it gets the frame's OpenObjectController and adds a named false entry to that
 * action's Active list.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win.SystemModule;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Xaf.Logic;

namespace VELTETOR.Enterprise.Xaf.Win.Logic
{
    public class HtmlDashboardWinViewLogic: 
        ElrivioWinViewLogic
    {
        public HtmlDashboardWinViewLogic()
        {
            TargetObjectType = typeof(IHtmlDashboard);
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            DeactivateActionsInDashboardView();
        }
        
        void DeactivateActionsInDashboardView()
        {
            var openObjComp = Frame.GetController<OpenObjectController>();

            if(openObjComp?.OpenObjectAction != null)
            {
                // The action stays inactive while any entry in Active is false. Clearing or
                // re-enabling this entry needs the same key string.
                openObjComp.OpenObjectAction.Active["ViewType.DashboardView - Action is not available in Dashboard view"] = false;
            }
        }
    }
}
