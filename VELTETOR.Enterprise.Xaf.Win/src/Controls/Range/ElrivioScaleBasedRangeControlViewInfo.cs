/*
 * View info for the Elrivio client that makes two protected hit-testing calls of the base public
 * and turns off selection on whatever element the pointer hovers over.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraScheduler.Drawing;
using DevExpress.XtraScheduler;
using System;
using System.Drawing;

namespace VELTETOR.Enterprise.Xaf.Win.Controls.Range
{
    public class ElrivioScaleBasedRangeControlViewInfo : ScaleBasedRangeControlViewInfo
    {
        public ElrivioScaleBasedRangeControlViewInfo(ScaleBasedRangeControlClient client, RangeControl rangeControl) : base(client, rangeControl)
        {
        }

        public RangeControlRulerHeaderHitInfo CalculateRulerHitInfo(Point point)
        {
            return base.CalculateRulerHeaderHitInfo(point);
        }

        public TimeInterval CalculateHitTimeInterval(RangeControlHitInfo hitInfo)
        {
            return base.CalculateHitInterval(hitInfo);
        }

        protected override void OnHotInfoChanged(RangeControlHitInfo prevInfo)
        {
            base.OnHotInfoChanged(prevInfo);

            // Runs after every hot-info change, so each newly hovered element gets AllowSelection
            // set to false; a null HotInfo means nothing is hovered.
            if (HotInfo != null)
                HotInfo.AllowSelection = false;
        }
    }
}
