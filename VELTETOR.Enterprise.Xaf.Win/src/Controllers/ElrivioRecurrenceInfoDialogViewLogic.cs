/*
 * Keeps the display format of the four periodicity editors in the recurrence dialog's detail view
 * matched to their current values. A value of 1 reads as every day, week, month or year, and other
 * values use a count form. OnActivated hooks the layout manager's ItemCreated, which captures each
 * periodicity layout item by view item id, and the dialog object's Changed event. Formats are
 * applied at three points: when view controls are created, when a layout item's control is first
 * queried (if it had none when captured), and whenever the object changes.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win.Layout;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xaf.Win.Logic;
using System.Windows.Forms;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers
{
    public class ElrivioRecurrenceInfoDialogViewLogic : ElrivioWinViewLogic
    {
        /// <summary>
        /// These four items are captured in ItemCreated and stay null until the matching layout
        /// item is created, which the ?.Control calls in UpdateCaptions and CurrentObject_Changed
        /// tolerate.
        /// </summary>
        private XafLayoutControlItem Weekly_PeriodicityItem { get; set; }
        private XafLayoutControlItem Daily_PeriodicityItem { get; set; }
        private XafLayoutControlItem Monthly_PeriodicityItem { get; set; }
        private XafLayoutControlItem Yearly_PeriodicityItem { get; set; }

        public ElrivioRecurrenceInfoDialogViewLogic() : base()
        {
            TargetObjectType = typeof(ElrivioRecurrenceInfoDialog);
        }

        protected override void OnActivated()
        {
            if (IsDetailView(out DetailView view))
            {
                ((WinLayoutManager)view.LayoutManager).ItemCreated += ItemCreated;
                var dialogObj = GetCurrentObject<ElrivioRecurrenceInfoDialog>();
                // Each Changed event reformats all four editors from the object's current values,
                // so editing one periodicity refreshes every caption.
                dialogObj.Changed += CurrentObject_Changed;
            }
        }

        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();
            // Runs after the base call, so controls that exist by then get their formats; items
            // whose controls arrive later are formatted by their QueryControl handlers.
            UpdateCaptions();
        }

        /// <summary>
        /// Formats whichever of the four controls exist; a null item or a control that is not a
        /// BaseEdit is skipped by the Change methods.
        /// </summary>
        public void UpdateCaptions()
        {
            if (IsDetailView())
            {
                var currObj = GetCurrentObject<ElrivioRecurrenceInfoDialog>();
                ChangeDailyPeriodicityCaptions(Daily_PeriodicityItem?.Control, currObj.Daily_Periodicity);
                ChangeWeeklyPeriodicityCaptions(Weekly_PeriodicityItem?.Control, currObj.Weekly_Periodicity);
                ChangeMonthlyPeriodicityCaptions(Monthly_PeriodicityItem?.Control, currObj.Monthly_Periodicity);
                ChangeYearlyPeriodicityCaptions(Yearly_PeriodicityItem?.Control, currObj.Yearly_Periodicity);
            }
        }

        protected override void OnDeactivated()
        {
            // Uses the same cast as OnActivated to detach ItemCreated, and the base deactivation
            // runs last.
            if (IsDetailView(out DetailView view))
            {
                ((WinLayoutManager)view.LayoutManager).ItemCreated -= ItemCreated;
            }

            base.OnDeactivated();
        }

        /// <summary>
        /// Each branch matches one exact view item id and stores its layout item. When that item
        /// has no control yet, it waits for QueryControl to format the control once it is supplied.
        /// Items with other ids, or that are not XafLayoutControlItem, are ignored.
        /// </summary>
        public void ItemCreated(object sender, ItemCreatedEventArgs e)
        {
            if (e.Item != null && e.ViewItem != null)
            {
                if (e.ViewItem.Id == "Weekly_Periodicity")
                {
                    if (e.Item is XafLayoutControlItem item)
                    {
                        Weekly_PeriodicityItem = item;
                        if (item.Control == null)
                        {
                            Weekly_PeriodicityItem.QueryControl += Weekly_PeriodicityItem_QueryControl;
                        }
                    }
                }
                else if (e.ViewItem.Id == "Daily_Periodicity")
                {
                    if (e.Item is XafLayoutControlItem item)
                    {
                        Daily_PeriodicityItem = item;
                        if (item.Control == null)
                        {
                            Daily_PeriodicityItem.QueryControl += Daily_PeriodicityItem_QueryControl;
                        }
                    }
                }
                else if (e.ViewItem.Id == "Monthly_Periodicity")
                {
                    if (e.Item is XafLayoutControlItem item)
                    {
                        Monthly_PeriodicityItem = item;
                        if (item.Control == null)
                        {
                            Monthly_PeriodicityItem.QueryControl += Monthly_PeriodicityItem_QueryControl;
                        }
                    }
                }
                else if (e.ViewItem.Id == "Yearly_Periodicity")
                {
                    if (e.Item is XafLayoutControlItem item)
                    {
                        Yearly_PeriodicityItem = item;
                        if (item.Control == null)
                        {
                            Yearly_PeriodicityItem.QueryControl += Yearly_PeriodicityItem_QueryControl;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Formats the newly supplied control, then unsubscribes so this runs only once. Later
        /// updates come from CurrentObject_Changed and UpdateCaptions.
        /// </summary>
        private void Daily_PeriodicityItem_QueryControl(object sender, QueryControlEventArgs e)
        {
            if (IsDetailView())
            {
                var currObj = GetCurrentObject<ElrivioRecurrenceInfoDialog>();
                ChangeDailyPeriodicityCaptions(e.Control, currObj.Daily_Periodicity);
                Daily_PeriodicityItem.QueryControl -= Daily_PeriodicityItem_QueryControl;
            }
        }

        /// <summary>
        /// Same one-shot pattern as the daily handler, for the monthly editor.
        /// </summary>
        private void Monthly_PeriodicityItem_QueryControl(object sender, QueryControlEventArgs e)
        {
            if (IsDetailView())
            {
                var currObj = GetCurrentObject<ElrivioRecurrenceInfoDialog>();
                ChangeMonthlyPeriodicityCaptions(e.Control, currObj.Monthly_Periodicity);
                Monthly_PeriodicityItem.QueryControl -= Monthly_PeriodicityItem_QueryControl;
            }
        }

        /// <summary>
        /// Same one-shot pattern as the daily handler, for the yearly editor.
        /// </summary>
        private void Yearly_PeriodicityItem_QueryControl(object sender, QueryControlEventArgs e)
        {
            if (IsDetailView())
            {
                var currObj = GetCurrentObject<ElrivioRecurrenceInfoDialog>();
                ChangeYearlyPeriodicityCaptions(e.Control, currObj.Yearly_Periodicity);
                Yearly_PeriodicityItem.QueryControl -= Yearly_PeriodicityItem_QueryControl;
            }
        }

        /// <summary>
        /// Same one-shot pattern as the daily handler, for the weekly editor.
        /// </summary>
        private void Weekly_PeriodicityItem_QueryControl(object sender, QueryControlEventArgs e)
        {
            if (IsDetailView())
            {
                var currObj = GetCurrentObject<ElrivioRecurrenceInfoDialog>();
                ChangeWeeklyPeriodicityCaptions(e.Control, currObj.Weekly_Periodicity);
                Weekly_PeriodicityItem.QueryControl -= Weekly_PeriodicityItem_QueryControl;
            }
        }

        /// <summary>
        /// Picks a format by value: 1 gives the singular text and 2 to 4 the LessThan5 form.
        /// Everything else, including 0, negatives and 5 or more, gets the MoreThan4 form. For
        /// example, 3 selects Every0N0WeeksLessThan5 and 7 selects Every0N0WeeksMoreThan4. Only
        /// BaseEdit controls are changed, so a null control does nothing.
        /// </summary>
        private void ChangeWeeklyPeriodicityCaptions(Control control, int value)
        {
            if (control is BaseEdit edit)
            {
                if (value == 1)
                {
                    edit.Properties.DisplayFormat.FormatString = LocalizationResource.EveryWeek;
                }
                else if (value > 1 && value < 5)
                {
                    edit.Properties.DisplayFormat.FormatString = LocalizationResource.Every0N0WeeksLessThan5;
                }
                else
                {
                    edit.Properties.DisplayFormat.FormatString = LocalizationResource.Every0N0WeeksMoreThan4;
                }
            }
        }

        /// <summary>
        /// Same thresholds as the weekly method, using the day texts; for example 1 gives EveryDay
        /// and 12 gives Every0N0DaysMoreThan4.
        /// </summary>
        private void ChangeDailyPeriodicityCaptions(Control control, int value)
        {
            if (control is BaseEdit edit)
            {
                if (value == 1)
                {
                    edit.Properties.DisplayFormat.FormatString = LocalizationResource.EveryDay;
                }
                else if (value > 1 && value < 5)
                {
                    edit.Properties.DisplayFormat.FormatString = LocalizationResource.Every0N0DaysLessThan5;
                }
                else
                {
                    edit.Properties.DisplayFormat.FormatString = LocalizationResource.Every0N0DaysMoreThan4;
                }
            }
        }

        /// <summary>
        /// Same thresholds as the weekly method, using the month texts.
        /// </summary>
        private void ChangeMonthlyPeriodicityCaptions(Control control, int value)
        {
            if (control is BaseEdit edit)
            {
                if (value == 1)
                {
                    edit.Properties.DisplayFormat.FormatString = LocalizationResource.EveryMonth;
                }
                else if (value > 1 && value < 5)
                {
                    edit.Properties.DisplayFormat.FormatString = LocalizationResource.Every0N0MonthsLessThan5;
                }
                else
                {
                    edit.Properties.DisplayFormat.FormatString = LocalizationResource.Every0N0MonthsMoreThan4;
                }
            }
        }

        /// <summary>
        /// Applies the Day0N0 format whatever value is passed.
        /// </summary>
        private void ChangeMonthlyBasicDayCaptions(Control control, int value)
        {
            if (control is BaseEdit edit)
            {
                edit.Properties.DisplayFormat.FormatString = LocalizationResource.Day0N0;
            }
        }

        /// <summary>
        /// Same thresholds as the weekly method, using the year texts.
        /// </summary>
        private void ChangeYearlyPeriodicityCaptions(Control control, int value)
        {
            if (control is BaseEdit edit)
            {
                if (value == 1)
                {
                    edit.Properties.DisplayFormat.FormatString = LocalizationResource.EveryYear;
                }
                else if (value > 1 && value < 5)
                {
                    edit.Properties.DisplayFormat.FormatString = LocalizationResource.Every0N0YearsLessThan5;
                }
                else
                {
                    edit.Properties.DisplayFormat.FormatString = LocalizationResource.Every0N0YearsMoreThan4;
                }
            }
        }

        /// <summary>
        /// Reads values from the object carried by the event rather than from the view's current
        /// object; events whose object is not a recurrence dialog are ignored.
        /// </summary>
        private void CurrentObject_Changed(object sender, DevExpress.Xpo.ObjectChangeEventArgs e)
        {
            if (e.Object is ElrivioRecurrenceInfoDialog currObj)
            {
                ChangeDailyPeriodicityCaptions(Daily_PeriodicityItem?.Control, currObj.Daily_Periodicity);
                ChangeWeeklyPeriodicityCaptions(Weekly_PeriodicityItem?.Control, currObj.Weekly_Periodicity);
                ChangeMonthlyPeriodicityCaptions(Monthly_PeriodicityItem?.Control, currObj.Monthly_Periodicity);
                ChangeYearlyPeriodicityCaptions(Yearly_PeriodicityItem?.Control, currObj.Yearly_Periodicity);
            }
        }
    }
}
