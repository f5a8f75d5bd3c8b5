/*
 * Month time scale whose display format is replaced only when a non-blank format string is given.
 */
using DevExpress.XtraScheduler;
using System;

namespace VELTETOR.Enterprise.Xaf.Win.Controls.Range
{
    public class ElrivioTimeScaleMonth : TimeScaleMonth
    {
        public ElrivioTimeScaleMonth(string displayFormat = null)
        {
            if (!string.IsNullOrWhiteSpace(displayFormat))
                DisplayFormat = displayFormat;
        }
    }
}
