/*
 * Adjusts the generated Views node by visiting each list view whose class has type info and
 * switching on the embedded navigator for every non-lookup one. The SystemLog list view also gets
 * its range control settings filled in by the private helper before the navigator step. Each
 * change applies only when the view node also implements the matching extension interface;
 * otherwise that view is left as generated.
 */
using System;

using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.NodeGenerators;
using DevExpress.ExpressApp.Model.Core;

using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings.RangeControlSettings;

namespace VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings.NodesGenerators {
    public class ModelViewsNodesGeneratorRangeControlWinUpdater : ModelNodesGeneratorUpdater<ModelViewsNodesGenerator> {
        public override void UpdateNode(DevExpress.ExpressApp.Model.Core.ModelNode node) {
            // Runs for every generated view. Lookup views get neither the range control nor the
            // navigator.
            foreach (IModelView modelView in (IModelViews)node) {
                if (modelView is IModelListView listView && listView.ModelClass?.TypeInfo != null) {
                    // Lookup views are recognised only by this Id suffix, so a lookup view with a
                    // differently ending Id is treated as a normal list view.
                    var isLookupListView = modelView.Id.EndsWith("_LookupListView");

                    // Only the SystemLog list view gets range filtering, keyed to its DateOccurred
                    // column.
                    if (!isLookupListView && listView.ModelClass.TypeInfo.Type == typeof(SystemLog)) {
                        if (listView is IModelRangeControlModuleListView rangeControlListView) {
                            // nameof keeps the column name in step with renames of the SystemLog
                            // property.
                            var rangeControlPropertyName = nameof(SystemLog.DateOccurred);
                            SetIModelRangeControlModuleListViewProperties(rangeControlListView.RangeControlModuleSettings, rangeControlPropertyName);
                        }
                    }

                    if (!isLookupListView) {
                        if (listView is IElrivioModelListViewWin listViewWin) {
                            listViewWin.UseEmbeddedNavigator = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts filtered to the past year up to today, shown day by day.
        /// </summary>
        private static void SetIModelRangeControlModuleListViewProperties(IModelRangeControlModuleListViewSettings rangeControlSettings, string rangeControlPropertyName) {
            rangeControlSettings.IsRangeControlModuleEnabled = true;
            rangeControlSettings.SetRangeControlToTodayAfterStart = true;
            // With the flag above, the range opens 365 days before the day the view starts and
            // ends on that day.
            rangeControlSettings.StartRangeOffsetInDays = -365;
            rangeControlSettings.PropertyName = rangeControlPropertyName;
            rangeControlSettings.SchedulerViewType = RangeControlViewType.Daily;
        }
    }
}
