/*
 * Makes MetricValue views read-only except for two modify views, and in the modify detail view
 * removes the Info.AllowEdit lock.
 */
using VELTETOR.BOMES.Persistent;
using VELTETOR.Enterprise.Xaf.Win.Logic;

namespace XAF.Module.Win.Logic
{
    public class MetricValueViewLogic : ElrivioWinViewLogic
    {
        public MetricValueViewLogic()
        {
            TargetObjectType = typeof(MetricValue);
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            if (View != null)
            {
                // The keyed entry is true only for the two modify view ids, so any other
                // MetricValue detail or list view becomes read-only.
                View.AllowEdit["Edit allowed only in specific views"] = (View.Id == "MetricValue_Modify_DetailView" || View.Id == "Metric_MetricValues_Modify_ListView");
                if (View.Id == "MetricValue_Modify_DetailView")
                {
                    View.AllowEdit.RemoveItem("Info.AllowEdit"); // always allow because name (=info) cannot be set manually, id was changed after constructing
                }
            }
        }
    }
}
