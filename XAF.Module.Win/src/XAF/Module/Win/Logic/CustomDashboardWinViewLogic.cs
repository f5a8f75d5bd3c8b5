/*
 * Gives dashboard items that carry timeline metadata a timeline control provider by hooking the
 * item-control creation event of the view's DashboardWinViewLogic. The hook is attached on
 * activation, only when that logic is found, and detached on deactivation.
 */
using DevExpress.DashboardCommon;
using DevExpress.DashboardWin;
using VELTETOR.Enterprise.Xaf.Win.Code.Dashboards;
using VELTETOR.Enterprise.Xaf.Win.Controls.Dashboards;
using VELTETOR.Enterprise.Xaf.Win.Logic;

#nullable enable

namespace XAF.Module.Win.Logic
{
    public class CustomDashboardWinViewLogic : ElrivioWinViewLogic
    {
        /// <summary>
        /// Keeps the instance found at activation so that OnDeactivated unsubscribes from that same
        /// instance; it stays null when the view has no dashboard logic.
        /// </summary>
        private DashboardWinViewLogic? DashboardWinViewLogic { get; set; } = null;

        protected override void OnActivated()
        {
            base.OnActivated();

            DashboardWinViewLogic = GetViewLogic<DashboardWinViewLogic>();
            if (DashboardWinViewLogic != null)
            {
                DashboardWinViewLogic.CustomDashboardItemControlCreating += DashboardWinViewLogic_CustomDashboardItemControlCreating;
            }
        }

        protected override void OnDeactivated()
        {
            if (DashboardWinViewLogic != null)
            {
                DashboardWinViewLogic.CustomDashboardItemControlCreating -= DashboardWinViewLogic_CustomDashboardItemControlCreating;
            }

            base.OnDeactivated();
        }

        private void DashboardWinViewLogic_CustomDashboardItemControlCreating(object sender, CustomDashboardControlEventArgs e)
        {
            // Items with any other metadata type leave the event arguments untouched.
            if (e.MetadataType == typeof(TimeLineMetadataItem))
            {
                // The as cast yields null when the item is not a CustomDashboardItem of this
                // metadata type, and the provider then receives that null.
                var customDashboardItem = e.Dashboard.Items[e.DashboardItemName] as CustomDashboardItem<TimeLineMetadataItem>;
                e.CustomControlProvider = new TimeLineControlProvider(customDashboardItem);
                e.Handled = true;
            }
        }
    }
}
