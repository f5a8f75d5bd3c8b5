/*
 * Scale-based range control client that keeps a typed reference to the view info it creates and
 * republishes range changes as a TimeInterval event. The base calls CreateViewInfo, which fills
 * ElrivioViewInfo. After the base has handled a range change, RangeChanged fires with both bounds
 * wrapped in one TimeInterval.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraScheduler.Drawing;
using DevExpress.XtraScheduler;
using System;

namespace VELTETOR.Enterprise.Xaf.Win.Controls.Range
{
    public class ElrivioScaleBaseRangeControlClient : ScaleBasedRangeControlClient
    {
        /// <summary>
        /// Null until the base calls CreateViewInfo.
        /// </summary>
        public ElrivioScaleBasedRangeControlViewInfo ElrivioViewInfo { get; private set; }
        public ElrivioScaleBaseRangeControlClient(ElrivioRangeControl rangeControl) : base(rangeControl) { }

        protected override ScaleBasedRangeControlViewInfo CreateViewInfo(RangeControl rangeControl)
        {
            ElrivioViewInfo = new ElrivioScaleBasedRangeControlViewInfo(this, rangeControl);
            return ElrivioViewInfo;
        }

        public event EventHandler<TimeIntervalEventArgs> RangeChanged;
        protected override void OnRangeChangedCore(object rangeMinimum, object rangeMaximum)
        {
            base.OnRangeChangedCore(rangeMinimum, rangeMaximum);

            // Subscribers are told only when both bounds are DateTime values; any other bound type
            // raises nothing.
            if (RangeChanged != null && rangeMinimum is DateTime)
            {
                DateTime min = (DateTime)rangeMinimum;
                if (rangeMaximum is DateTime)
                {
                    DateTime max = (DateTime)rangeMaximum;
                    TimeIntervalEventArgs ea = new TimeIntervalEventArgs(new TimeInterval(min, max));
                    RangeChanged.Invoke(this, ea);
                }
            }
        }
    }
}
