/*
 * Turns off the refresh action for views whose object type implements IDisabledRefreshAction. It
 * does this by adding a false item to the RefreshController's Active list, when the frame has that
 * controller.
 */
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.Enterprise.Persistent.Impl.UI;

namespace VELTETOR.Enterprise.Xaf.Logic
{
    public class DisabledRefreshActionViewLogic : ElrivioViewLogic
    {
        public DisabledRefreshActionViewLogic()
        {
            TargetObjectType = typeof(IDisabledRefreshAction);
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            RefreshController refreshController = Frame.GetController<RefreshController>();
            if (refreshController != null)
            {
                refreshController.Active.SetItemValue("Object implements IDisabledRefreshAction.", false);
            }
        }
    }
}
