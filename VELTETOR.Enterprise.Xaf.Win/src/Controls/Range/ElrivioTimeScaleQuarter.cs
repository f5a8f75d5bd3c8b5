/*
 * Quarter time scale that keeps the base display format unless a non-blank format string is passed
 * in.
 */
using DevExpress.XtraScheduler;
using System;

namespace VELTETOR.Enterprise.Xaf.Win.Controls.Range
{
    public class ElrivioTimeScaleQuarter : TimeScaleQuarter
    {
        public ElrivioTimeScaleQuarter(string displayFormat = null)
        {
            if (!string.IsNullOrWhiteSpace(displayFormat))
                DisplayFormat = displayFormat;
        }
    }
}
