/*
 * Week time scale that sets its first day of the week through SetFirstDayOfWeek, then replaces the
 * display format only when a non-blank one is given.
 */
using DevExpress.XtraScheduler;
using System;

namespace VELTETOR.Enterprise.Xaf.Win.Controls.Range
{
    public class ElrivioTimeScaleWeek : TimeScaleWeek
    {
        public ElrivioTimeScaleWeek(DayOfWeek firstDayOfWeek, string displayFormat = null)
        {
            ChangeFirstDayOfWeek(firstDayOfWeek);

            if (!string.IsNullOrWhiteSpace(displayFormat))
                DisplayFormat = displayFormat;
        }

        void ChangeFirstDayOfWeek(DayOfWeek firstDayOfWeek)
        {
            this.SetFirstDayOfWeek(firstDayOfWeek);
        }
    }
}
