/*
 * Adds a date range bar above a list view and turns its selected interval into a half-open filter
 * on one date property of the listed objects. That filter is stored under a fixed key in the
 * collection source criteria. OnActivated reads the settings from the list view's model node,
 * checks the configured property and fills the view-type and date-property choice actions. The
 * control is built in OnViewControlsCreated and inserted into the view site. Dragging, ruler
 * clicks, go-to-today and view-type changes all end in a SelectedRange assignment, and
 * ExecuteSelectionChanged then writes the dates into the model and refreshes the filter, unless
 * InternalChangeCount marks the change as the controller's own.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Templates;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraScheduler.Drawing;

using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Actions.Build;
using VELTETOR.Enterprise.Xaf.Code.Tags;
using VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings.RangeControlSettings;
using VELTETOR.Enterprise.Xaf.Win.Controls.Range;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers
{
    public class RangeControlViewController : ElrivioWinViewController
    {
        /// <summary>
        /// Key of this controller's entry in CollectionSource.Criteria. Keeping the range filter
        /// under its own key lets it be replaced or removed without touching criteria stored under
        /// other keys.
        /// </summary>
        private const string RANGE_MAXIMUM_KEY = "RangeControlKey";
        /// <summary>
        /// Used as the key of the Active entry that hides the date-property choice action when the
        /// model turns CanUserSelectDate off.
        /// </summary>
        private const string USER_DATE_SELECTION_DISABLED_MESSAGE = "Uživatelský výběr datumů je vypnutý v aplikačním modelu pomocí 'CanUserSelectDate' = False";

        /// <summary>
        /// Separator for both comma lists read from the model: AvailableSchedulerViewTypes and
        /// SelectionDateItems.
        /// </summary>
        private static readonly string[] separator = { "," };

        public ElrivioSingleChoiceAction ChangeRangeTypeAction { get; private set; }
        public ElrivioSingleChoiceAction SelectRangeDateAction { get; private set; }
        public ElrivioSimpleAction RangeControlGoToTodayAction { get; private set; }

        public ElrivioRangeControl RangeControl { get; private set; }
        public ElrivioScaleBaseRangeControlClient RangeControlClient { get; private set; }

        /// <summary>
        /// Stays null until OnActivated finds a range control model node; the members that run
        /// later dereference it with ! and so rely on activation having set it.
        /// </summary>
        public IModelRangeControlModuleListViewSettings? RangeControlModel { get; private set; }

        public RangeControlViewController()
        {
            this.TargetViewType = ViewType.ListView;
        }

        /// <summary>
        /// The two single choice actions are created empty; their items are filled in OnActivated
        /// once the model settings are known.
        /// </summary>
        protected override void CreateActionsCore(XafActionFactory factory)
        {
            base.CreateActionsCore(factory);

            this.RangeControlGoToTodayAction = factory.CreateSimpleAction("RangeControlGoToTodayAction")
                .SetCategory("GoTo")
                .SetImageName("Action_GoToToday")
                .OnExecute(this.RangeControlGoToTodayActionOnExecute)
                .Build();

            this.ChangeRangeTypeAction = factory.CreateSingleChoiceAction("ChangeRangeTypeAction")
                .SetCategory("Organize")
                .OnExecute(this.ChangeRangeTypeActionOnExecute)
                .Build();

            this.SelectRangeDateAction = factory.CreateSingleChoiceAction("SelectRangeDateAction")
                .SetCategory("Organize")
                .OnExecute(this.SelectRangeDateActionOnExecute)
                .Build();
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // The control and its client are disposed only from the controller's own Disposed
            // event, so OnDeactivated just detaches event handlers.
            this.Disposed += RangeControlViewController_Disposed;

            if (this.IsListView(out var listView) && listView.Model is IModelRangeControlModuleListView modelRangeControlModuleListView)
            {
                this.RangeControlModel = modelRangeControlModuleListView.RangeControlModuleSettings;
                // The filter property is required; a missing name makes activation throw instead
                // of showing an unfiltered view.
                if (string.IsNullOrEmpty(this.RangeControlModel.PropertyName))
                {
                    throw new InvalidOperationException($"In application settings, View {this.View.Id} is filtered by selecting a time range, but the property to be used for filtering is not set.");
                }

                if (this.View?.ObjectTypeInfo is { } objectTypeInfo)
                {
                    // An unknown name also makes activation throw; a found member becomes the item
                    // preselected in the date-property choice.
                    if (objectTypeInfo.FindMember(this.RangeControlModel.PropertyName) is not { } propertyMember)
                    {
                        throw new InvalidOperationException($"In the application settings, " +
                            $"View {this.View.Id} is turned on by filtering by selecting a time range, and the property " +
                            $"to be used for filtering is set to '{this.RangeControlModel.PropertyName}' - but this is not " +
                            $"a valid property of the {this.View.ObjectTypeInfo.Type} object.");
                    }

                    this.UpdateSelectionDateAction(propertyMember);
                }

                this.UpdateChangeRangeTypeItems();
                string message = LocalizationResource.CurrentUserCannotChangeTheRangeType;
                // The localized message is the key of the Enabled entry. With
                // CanUserSelectViewType off the view-type choice is greyed, while the scale set by
                // the model still applies.
                this.ChangeRangeTypeAction!.Enabled[message] = this.RangeControlModel!.CanUserSelectViewType;
            }
        }

        /// <summary>
        /// Rebuilds the view-type choices from AvailableSchedulerViewTypes, a comma list of
        /// RangeControlViewType names in which a leading '*' makes it an exclusion list. Example:
        /// "*,Hourly" keeps every type but Hourly (TrimStart leaves ",Hourly" and the empty entry
        /// is dropped), while "Daily,Weekly" offers only those two. Names must equal the enum's
        /// ToString exactly. A blank setting leaves the existing items untouched.
        /// </summary>
        private void UpdateChangeRangeTypeItems()
        {
            if (!string.IsNullOrWhiteSpace(this.RangeControlModel!.AvailableSchedulerViewTypes))
            {
                this.ChangeRangeTypeAction!.BeginUpdate();
                this.ChangeRangeTypeAction.ClearItems();

                bool showExceptStringTypes = this.RangeControlModel.AvailableSchedulerViewTypes.StartsWith('*');
                var deliminatedTypes = this.RangeControlModel.AvailableSchedulerViewTypes.TrimStart('*').Split(separator, StringSplitOptions.RemoveEmptyEntries);

                RangeControlViewType? defaultSelectedValue = null;

                // Items follow enum value order, not the order in which they are written in the
                // setting.
                foreach (var viewType in Enum.GetValues<RangeControlViewType>())
                {
                    bool add = showExceptStringTypes
                        ? !deliminatedTypes.Contains(viewType.ToString())
                        : deliminatedTypes.Contains(viewType.ToString());

                    if (add)
                    {
                        // Keeps the first added type other than Disabled: when Disabled comes
                        // first, null is assigned and the ??= stays free for the next type.
                        defaultSelectedValue ??= viewType == RangeControlViewType.Disabled ? null : viewType;

                        string caption = viewType switch
                        {
                            RangeControlViewType.Disabled => LocalizationResource.RangeControlViewController_UpdateChangeRangeTypeItems_Disabled,
                            RangeControlViewType.Hourly => LocalizationResource.RangeControlViewController_UpdateChangeRangeTypeItems_Hourly,
                            RangeControlViewType.Daily => LocalizationResource.RangeControlViewController_UpdateChangeRangeTypeItems_Daily,
                            RangeControlViewType.Weekly => LocalizationResource.RangeControlViewController_UpdateChangeRangeTypeItems_Weekly,
                            RangeControlViewType.Monthly => LocalizationResource.RangeControlViewController_UpdateChangeRangeTypeItems_Monthly,
                            RangeControlViewType.Quarterly => LocalizationResource.RangeControlViewController_UpdateChangeRangeTypeItems_Quarterly,
                            RangeControlViewType.Yearly => LocalizationResource.RangeControlViewController_UpdateChangeRangeTypeItems_Yearly,
                            _ => throw ElrivioNotSupportedException.Create(viewType)
                        };

                        this.ChangeRangeTypeAction.AddItem(viewType.ToString(), caption, viewType);
                        // The type stored in the model is selected when it is among the offered
                        // items.
                        if (viewType == this.RangeControlModel.SchedulerViewType)
                        {
                            this.ChangeRangeTypeAction.SelectedItem = this.ChangeRangeTypeAction.FindItemById(viewType.ToString())!;
                        }
                    }
                }

                if (this.ChangeRangeTypeAction.SelectedItem is null && defaultSelectedValue is { } defSelValue)
                {
                    this.ChangeRangeTypeAction.SelectedItem = this.ChangeRangeTypeAction.FindItemById(defSelValue.ToString())!;
                }

                this.ChangeRangeTypeAction.EndUpdate();
            }

            // Runs even when the setting is blank. It sets the selection to the item whose data
            // text matches the model's SchedulerViewType, or to null when no item matches.
            this.ChangeRangeTypeAction!.SelectedItem = this.ChangeRangeTypeAction.Items.FirstOrDefault(item => item.Data is not null && item.Data.ToString() == this.RangeControlModel!.SchedulerViewType.ToString())!;
        }

        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();

            // Needs both an enabled model node and a template that exposes a WinForms view site
            // control; otherwise no range control is created and RangeControl stays null.
            if (this.RangeControlModel is { IsRangeControlModuleEnabled: true } && this.Frame?.Template is IViewSiteTemplate { ViewSiteControl: System.Windows.Forms.Control viewSiteControl })
            {
                this.InitializeRangeControl(viewSiteControl);
            }
        }

        protected override void OnDeactivated()
        {
            // Only the handlers are detached here; disposal happens in
            // RangeControlViewController_Disposed.
            if (this.RangeControl is not null)
            {
                this.RangeControl.MouseClick -= this.RangeControl_MouseClick;
                this.RangeControl.RangeChanged -= this.RangeControlOnRangeChanged;
            }

            base.OnDeactivated();
        }

        /// <summary>
        /// Disposes the client before the control it was built on and clears both references. The
        /// control is skipped when it is already disposed, as happens when a parent control
        /// disposed it.
        /// </summary>
        private void RangeControlViewController_Disposed(object? sender, EventArgs e)
        {
            this.Disposed -= RangeControlViewController_Disposed;

            if (this.RangeControlClient is not null)
            {
                this.RangeControlClient.Dispose();
                this.RangeControlClient = null!;
            }

            if (this.RangeControl is { } && !this.RangeControl.IsDisposed)
            {
                this.RangeControl.Dispose();
                this.RangeControl = null!;
            }
        }

        /// <summary>
        /// Applies or removes the range filter. With the Disabled view type the entry is removed
        /// and the list is unfiltered. Otherwise the new criteria are stored unless an entry with
        /// the same text already exists, so an unchanged range does not replace it.
        /// </summary>
        private void SetListViewCriteria(DateTime start, DateTime end)
        {
            if (!this.IsListView(out var listView))
            {
                return;
            }

            if (this.RangeControlModel!.SchedulerViewType != RangeControlViewType.Disabled)
            {
                var listViewCriteria = (this.GetCriteria(start, end));

                if (listView.CollectionSource.Criteria.TryGetValue(RANGE_MAXIMUM_KEY, out var criteria))
                {
                    if (criteria?.ToString() != listViewCriteria.ToString())
                    {
                        listView.CollectionSource.Criteria[RANGE_MAXIMUM_KEY] = listViewCriteria;
                    }
                }
                else
                {
                    listView.CollectionSource.Criteria[RANGE_MAXIMUM_KEY] = listViewCriteria;
                }
            }
            else
            {
                listView.CollectionSource.Criteria.Remove(RANGE_MAXIMUM_KEY);
            }
        }

        /// <summary>
        /// Builds a half-open interval, start inclusive and end exclusive. Example: 1 Jan 00:00 and
        /// 2 Jan 00:00 give PropertyName &gt;= 1 Jan And PropertyName &lt; 2 Jan, which matches
        /// every moment of 1 Jan and nothing of 2 Jan.
        /// </summary>
        private CriteriaOperator GetCriteria(DateTime start, DateTime end)
        {
            BinaryOperator minimumOperator = new(this.RangeControlModel!.PropertyName, start, BinaryOperatorType.GreaterOrEqual);
            BinaryOperator maximumOperator = new(this.RangeControlModel.PropertyName, end, BinaryOperatorType.Less);

            return CriteriaOperator.And(minimumOperator, maximumOperator);
        }

        /// <summary>
        /// Builds the control and its client, sets the scale bounds from the model offsets, selects
        /// the starting interval and places the control in the view site. The client's BeginInit
        /// and EndInit bracket all of this setup.
        /// </summary>
        public void InitializeRangeControl(System.Windows.Forms.Control viewSiteControl)
        {
            this.RangeControl = new ElrivioRangeControl();
            this.RangeControlClient = new ElrivioScaleBaseRangeControlClient(this.RangeControl);
            this.RangeControlClient.BeginInit();

            this.RangeControl.Padding = new System.Windows.Forms.Padding(0);
            this.RangeControl.Margin = new System.Windows.Forms.Padding(0);
            this.RangeControl.BorderStyle = BorderStyles.Default;
            this.RangeControl.SelectionType = RangeControlSelectionType.Thumb;
            this.RangeControl.Dock = System.Windows.Forms.DockStyle.Top;
            // UpdateSchedulerType, reached through UpdateRange below, replaces this height with
            // 135 or 100 passed through DpiUtils.Scale whenever the scaled heights differ.
            this.RangeControl.MinimumSize = new System.Drawing.Size(350, DpiUtils.Scale(140, this.RangeControl.DeviceDpi));
            this.RangeControl.VisibleRangeMaximumScaleFactor = 20;
            this.RangeControl.AllowPanMode = true;
            this.RangeControl.AllowAnimation = true;
            this.RangeControl.AllowSelection = true;
            this.RangeControl.Visible = true;
            this.RangeControl.Enabled = true;
            this.RangeControl.UseDirectXPaint = DevExpress.Utils.DefaultBoolean.True;
            this.RangeControlClient.Options.AutoFormatScaleCaptions=false;
            this.RangeControlClient.Options.DataDisplayType = DevExpress.XtraScheduler.RangeControlDataDisplayType.Number;
            this.RangeControl.Client = this.RangeControlClient;
            DateTime usedDate = DateTime.Now.Date;
            // Offsets are days relative to today, so -30 and 10 give a scale from 30 days ago to
            // 10 days ahead. A start offset not below the end offset is reported in a message box
            // and replaced by -365 and +30.
            if (this.RangeControlModel!.StartRangeOffsetInDays >= this.RangeControlModel.EndRangeOffsetInDays)
            {
                XtraMessageBox.Show(
                    LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_RangeControlModule_Win_Controllers_AddRangeControlViewController_UpdateSchedulerType_InvalidSelection,
                    LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_RangeControlModule_Win_Controllers_AddRangeControlViewController_UpdateSchedulerType_InvalidRange);
                this.RangeControlClient.Options.RangeMinimum = usedDate.AddDays(-365);
                this.RangeControlClient.Options.RangeMaximum = usedDate.AddDays(30);
            }
            else
            {
                this.RangeControlClient.Options.RangeMinimum = usedDate.AddDays(this.RangeControlModel.StartRangeOffsetInDays);
                this.RangeControlClient.Options.RangeMaximum = usedDate.AddDays(this.RangeControlModel.EndRangeOffsetInDays);
            }

           
            // Handlers are attached before the first selection is set, so the initial
            // SelectedRange assignment in UpdateRange reaches ExecuteSelectionChanged if the
            // control raises RangeChanged for it.
            this.RangeControl.RangeChanged += this.RangeControlOnRangeChanged;
            this.RangeControl.MouseClick += this.RangeControl_MouseClick;

            var intervalToSelect = this.GetRangeFromApplicationModel();
            this.UpdateRange(intervalToSelect.Start, intervalToSelect.End);

            // An empty view site receives the control only when its first child is added, while a
            // site that already has children takes it at once. The Disposed subscription removes
            // both handlers if no child ever arrives.
            if (viewSiteControl.Controls.Count == 0)
            {
                viewSiteControl.ControlAdded += this.ViewSiteControl_ControlAdded;
                viewSiteControl.Disposed += this.ViewSiteControl_Disposed;
            }
            else
            {
                viewSiteControl.Controls.Add(this.RangeControl);
            }

            this.RangeControlClient.EndInit();
        }

        /// <summary>
        /// Nesting counter for selection changes made by the controller itself; while it is above
        /// zero ExecuteSelectionChanged ignores range changes. Each caller lowers it in a finally
        /// block, so an exception cannot leave it raised.
        /// </summary>
        private short InternalChangeCount { get; set; } = 0;

        private void RangeControlOnRangeChanged(object? sender, RangeControlRangeEventArgs range)
        {
            this.ExecuteSelectionChanged(range.Range);
        }

        /// <summary>
        /// Handles only changes with DateTime bounds made while the counter is zero. It writes the
        /// bounds to the model, where GetRangeFromApplicationModel reads them next time, centers
        /// the selection and updates the list filter.
        /// </summary>
        private void ExecuteSelectionChanged(RangeControlRange range)
        {
            if (this.InternalChangeCount == 0)
            {
                if (range.Minimum is DateTime minimum && range.Maximum is DateTime maximum)
                {
                    this.RangeControlModel!.SelectedStartRangeDate = minimum;
                    this.RangeControlModel.SelectedEndRangeDate = maximum;
                    this.RangeControl!.CenterRangeInViewPort(true);
                    this.SetListViewCriteria(minimum, maximum);
                }
            }
        }

        /// <summary>
        /// Rebuilds scales and sizes for the current view type while suppressed, then sets the
        /// selection. The counter is back at its previous value before that assignment, so a
        /// resulting RangeChanged is handled unless a caller still holds the counter, as
        /// ChangeRangeTypeActionOnExecute does for its temporary selection.
        /// </summary>
        private void UpdateRange(DateTime start, DateTime end)
        {
            this.InternalChangeCount++;
            try
            {
                this.UpdateSchedulerType();
            }
            finally
            {
                this.InternalChangeCount--;
            }

            this.RangeControl!.SelectedRange = new RangeControlRange(start, end);
        }

        /// <summary>
        /// A left click on a ruler header interval selects that whole interval through UpdateRange.
        /// Clicks elsewhere, missing hit info and empty or reversed intervals are ignored.
        /// </summary>
        private void RangeControl_MouseClick(object? sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                RangeControlRulerHeaderHitInfo hitTest = this.RangeControlClient!.ElrivioViewInfo!.CalculateRulerHitInfo(e.Location);
                if (hitTest is not null && hitTest.HitTest == ScaleBasedRangeControlHitTest.Ruler && hitTest.Interval is not null && hitTest.Interval.Start < hitTest.Interval.End)
                {
                    this.UpdateRange(hitTest.Interval.Start, hitTest.Interval.End);
                }
            }
        }

        private void ViewSiteControl_Disposed(object? sender, EventArgs e)
        {
            if (sender is System.Windows.Forms.Control viewSiteControl)
            {
                viewSiteControl.ControlAdded -= this.ViewSiteControl_ControlAdded;
                viewSiteControl.Disposed -= this.ViewSiteControl_Disposed;
            }
        }

        /// <summary>
        /// Unsubscribes on the first call, so the control is inserted at most once. The comparison
        /// skips the case where the added control is the range control itself.
        /// </summary>
        private void ViewSiteControl_ControlAdded(object? sender, System.Windows.Forms.ControlEventArgs e)
        {
            if (sender is System.Windows.Forms.Control viewSiteControl)
            {
                viewSiteControl.ControlAdded -= this.ViewSiteControl_ControlAdded;
                if (this.RangeControl is not null && e.Control != this.RangeControl)
                {
                    viewSiteControl.Controls.Add(this.RangeControl);
                }
            }
        }

        /// <summary>
        /// Sizes and scales follow the view type. Weekly to Yearly use intervals 150 wide and the
        /// rest 85, both through DpiUtils.Scale; Yearly is 100 high and the rest 135. Min and max
        /// interval width are equal, so every interval has the same fixed width.
        /// </summary>
        private void UpdateSchedulerType()
        {
            int appearenceWidth = this.RangeControlModel!.SchedulerViewType switch
            {
                RangeControlViewType.Weekly => DpiUtils.Scale(150, this.RangeControl!.DeviceDpi),
                RangeControlViewType.Monthly => DpiUtils.Scale(150, this.RangeControl!.DeviceDpi),
                RangeControlViewType.Quarterly => DpiUtils.Scale(150, this.RangeControl!.DeviceDpi),
                RangeControlViewType.Yearly => DpiUtils.Scale(150, this.RangeControl!.DeviceDpi),
                _ => DpiUtils.Scale(85, this.RangeControl!.DeviceDpi)
            };

            int appearenceHeight = this.RangeControlModel.SchedulerViewType == RangeControlViewType.Yearly ? DpiUtils.Scale(100, this.RangeControl!.DeviceDpi) : DpiUtils.Scale(135, this.RangeControl!.DeviceDpi);

            // Sizes are replaced only when the height changes. A maximum width of 0 leaves the
            // width unbounded while minimum and maximum pin the height.
            if (this.RangeControl!.MinimumSize.Height != appearenceHeight)
            {
                this.RangeControl.MinimumSize = new System.Drawing.Size(200, appearenceHeight);
                this.RangeControl.MaximumSize = new System.Drawing.Size(0, appearenceHeight);
            }

            // With the Disabled type the bar stays visible but is disabled and drawn in italics.
            this.RangeControl.Enabled = this.RangeControlModel.SchedulerViewType != RangeControlViewType.Disabled;
            this.RangeControlClient!.Options.MinIntervalWidth = appearenceWidth;
            this.RangeControlClient.Options.MaxIntervalWidth = appearenceWidth;

            // A new Font is built from the current one on each call.
            this.RangeControl.Appearance.Font = this.RangeControl.Enabled ? new System.Drawing.Font(this.RangeControl.Appearance.Font, System.Drawing.FontStyle.Regular) : new System.Drawing.Font(this.RangeControl.Appearance.Font, System.Drawing.FontStyle.Italic);

            var scales = this.RangeControlClient.Options.Scales;
            try
            {
                scales.BeginUpdate();
                scales.Clear();
                // Weeks start on Monday, the same start used when flooring weeks in
                // GetIntervalToSelectInCurrentView and in the go-to-today action.
                var weekStart = DayOfWeek.Monday;
                // Each type gets a coarser upper scale over the unit scale. Disabled reuses the
                // daily pair, and Yearly has only a year scale.
                switch (this.RangeControlModel.SchedulerViewType)
                {
                    case RangeControlViewType.Disabled:
                    case RangeControlViewType.Daily:
                        scales.Add(new ElrivioTimeScaleWeek(weekStart));
                        scales.Add(new DevExpress.XtraScheduler.TimeScaleDay());
                        break;
                    case RangeControlViewType.Hourly:
                        scales.Add(new DevExpress.XtraScheduler.TimeScaleHour());
                        scales.Add(new DevExpress.XtraScheduler.TimeScaleDay() { DisplayFormat = "ddd, dd MMM yyy" });
                        break;
                    case RangeControlViewType.Weekly:
                        scales.Add(new ElrivioTimeScaleMonth("MMMM yyyy"));
                        scales.Add(new ElrivioTimeScaleWeek(weekStart, "dd"));
                        break;
                    case RangeControlViewType.Monthly:
                        scales.Add(new ElrivioTimeScaleQuarter("Q{0} yyyy"));
                        scales.Add(new DevExpress.XtraScheduler.TimeScaleMonth());
                        break;
                    case RangeControlViewType.Quarterly:
                        scales.Add(new DevExpress.XtraScheduler.TimeScaleYear());
                        scales.Add(new ElrivioTimeScaleQuarter());
                        break;
                    case RangeControlViewType.Yearly:
                        scales.Add(new DevExpress.XtraScheduler.TimeScaleYear());
                        break;
                }
            }
            finally
            {
                // EndUpdate sits in finally, so the scale collection leaves update mode even when
                // adding a scale throws.
                scales.EndUpdate();
            }
        }

        /// <summary>
        /// Returns the starting selection. Today is used when the model asks to start at today, or
        /// when the stored dates are missing or not ascending. Passing today as both ends yields
        /// the one unit that contains it, such as the current month for Monthly. A stored end is
        /// exclusive, so one tick is removed first to stop an end on a unit boundary from adding an
        /// extra unit.
        /// </summary>
        private DevExpress.XtraScheduler.TimeInterval GetRangeFromApplicationModel()
        {
            if (this.RangeControlModel!.SetRangeControlToTodayAfterStart ||
                this.RangeControlModel.SelectedStartRangeDate is null ||
                this.RangeControlModel.SelectedEndRangeDate is null ||
                this.RangeControlModel.SelectedStartRangeDate.Value >= this.RangeControlModel.SelectedEndRangeDate.Value)
            {
                return this.GetIntervalToSelectInCurrentView(VELTETOR.Utils.DateTimeUtils.FloorToDay(DateTimeProvider.Now), VELTETOR.Utils.DateTimeUtils.FloorToDay(DateTimeProvider.Now));
            }
            return this.GetIntervalToSelectInCurrentView(this.RangeControlModel.SelectedStartRangeDate.Value, this.RangeControlModel.SelectedEndRangeDate.Value.AddTicks(-1));
        }

        /// <summary>
        /// Fills the date-property choice and checks the configured property against it. With
        /// CanUserSelectDate off, the action is hidden and nothing else happens here. Direct
        /// members passing IsPropertySelectionEnabled come first, ordered by their
        /// XpoCache.FindTranslation caption, and dotted paths come only from an allow-list. Items
        /// are looked up by id before adding, so a repeated activation does not duplicate them.
        /// </summary>
        private void UpdateSelectionDateAction(DevExpress.ExpressApp.DC.IMemberInfo propertyMember)
        {
            if (!this.RangeControlModel!.CanUserSelectDate)
            {
                this.SelectRangeDateAction.Active.SetItemValue(USER_DATE_SELECTION_DISABLED_MESSAGE, false);
                return;
            }

            this.SplitPropertiesForSelectionItems(out var enabledProperties, out var disabledProperties);
            this.SelectRangeDateAction.BeginUpdate();

            bool hasSelectedProperty = false;
            foreach (var dateTimeMember in this.View.ObjectTypeInfo.Members
                .Where(x => IsPropertySelectionEnabled(x, enabledProperties, disabledProperties))
                .Select(x => new { Id = x.Name, Caption = XpoCache.FindTranslation(this.View.ObjectTypeInfo.Type, x.Name), Member = x })
                .OrderBy(x => x.Caption))
            {
                if (this.SelectRangeDateAction.Items.FindItemByID(dateTimeMember.Id) is not { } choiceActionItem)
                {
                    choiceActionItem = new ChoiceActionItem(dateTimeMember.Id, dateTimeMember.Caption, dateTimeMember.Member);
                    this.SelectRangeDateAction.Items.Add(choiceActionItem);
                }

                if (propertyMember == dateTimeMember.Member)
                {
                    hasSelectedProperty = true;
                    this.SelectRangeDateAction.SelectedItem = choiceActionItem;
                }
            }

            if (enabledProperties is not null)
            {
                foreach (string propertyName in enabledProperties)
                {
                    // Only dotted names are handled here, since plain names were covered by the
                    // loop above; a path the type does not resolve is skipped.
                    if (propertyName.Contains('.') && this.View.ObjectTypeInfo.FindMember(propertyName) is { } secondaryMember)
                    {
                        var propertyPath = secondaryMember.GetPath();
                        // The caption joins each step of the path, looked up in its owner type,
                        // with " >> ".
                        string propertyCaption = string.Join(" >> ", propertyPath.Select(x => XpoCache.FindTranslation(x.Owner.Type, x.Name)));

                        if (this.SelectRangeDateAction.Items.FindItemByID(secondaryMember.Name) is not { } choiceActionItem)
                        {
                            choiceActionItem = new ChoiceActionItem(secondaryMember.Name, propertyCaption, secondaryMember);
                            this.SelectRangeDateAction.Items.Add(choiceActionItem);
                        }

                        if (propertyMember == secondaryMember)
                        {
                            hasSelectedProperty = true;
                            this.SelectRangeDateAction.SelectedItem = choiceActionItem;
                        }
                    }
                }
            }

            // When the configured property is not offered, the first item is selected and its id
            // written back to the model's PropertyName, so filtering uses an offered property.
            // With no items at all, activation throws.
            if (!hasSelectedProperty)
            {
                if (this.SelectRangeDateAction.Items.Count == 0)
                {
                    throw new InvalidOperationException($"Property '{this.View.ObjectTypeInfo.Type.FullName}.{propertyMember}' must be visible to the xaf application and must be of type DateTime or DateTime?");
                }

                this.SelectRangeDateAction.SelectedItem = this.SelectRangeDateAction.Items.First();
                this.RangeControlModel.PropertyName = this.SelectRangeDateAction.SelectedItem.Id;
            }

            this.SelectRangeDateAction.EndUpdate();
        }

        /// <summary>
        /// A candidate must be visible, persistent or aliased, and of type DateTime or DateTime?.
        /// With no lists every candidate passes. An allow-list, when present, decides alone;
        /// otherwise names on the deny-list are excluded.
        /// </summary>
        private static bool IsPropertySelectionEnabled(DevExpress.ExpressApp.DC.IMemberInfo property, List<string>? enabledProperties, List<string>? disabledProperties)
        {
            if (!property.IsVisible)
            {
                return false;
            }

            if (!(property.IsPersistent || property.IsAliased))
            {
                return false;
            }

            if (property.MemberType != typeof(DateTime) && property.MemberType != typeof(DateTime?))
            {
                return false;
            }

            if (enabledProperties is null && disabledProperties is null)
            {
                return true;
            }

            if (enabledProperties is not null)
            {
                return enabledProperties.Contains(property.Name);
            }

            return !disabledProperties!.Contains(property.Name);
        }

        /// <summary>
        /// Parses SelectionDateItems, a comma list whose entries are trimmed and whose blank
        /// entries are skipped. A first entry "*" makes the remaining names a deny-list, and any
        /// other first entry starts an allow-list that includes it. Example: "*,Created,Modified"
        /// gives disabledProperties [Created, Modified], and "Created,Due" gives enabledProperties
        /// [Created, Due]. A blank value leaves both lists null.
        /// </summary>
        private void SplitPropertiesForSelectionItems(out List<string>? enabledProperties, out List<string>? disabledProperties)
        {
            disabledProperties = enabledProperties = null;

            if (StringUtils.TrimToNull(this.RangeControlModel!.SelectionDateItems) is not { } value)
            {
                return;
            }

            bool first = true;
            foreach (string v in value.Split(separator, StringSplitOptions.RemoveEmptyEntries))
            {
                if (StringUtils.TrimToNull(v) is not { } item)
                {
                    continue;
                }

                if (first)
                {
                    if (item == "*")
                    {
                        disabledProperties = new List<string>();
                    }
                    else
                    {
                        enabledProperties = new List<string>() { item };
                    }
                    first = false;
                }
                else if (enabledProperties is not null)
                {
                    enabledProperties.Add(item);
                }
                else if (disabledProperties is not null)
                {
                    disabledProperties.Add(item);
                }
            }
        }

        /// <summary>
        /// The Disabled view type turns off both the date-property choice and go-to-today under one
        /// shared localized key.
        /// </summary>
        private void UpdateSelectRangeDateActivity()
        {
            string message = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_RangeControlModule_Win_Controllers_AddRangeControlViewController_ChangeRangeTypeAction_SelectedItemChanged_DisableFiltering;
            bool enabled = this.RangeControlModel!.SchedulerViewType != RangeControlViewType.Disabled;
            this.SelectRangeDateAction!.Enabled[message] = enabled;
            this.RangeControlGoToTodayAction!.Enabled[message] = enabled;
        }

        /// <summary>
        /// Relevant only for list views whose model node has range control settings with the module
        /// enabled; if any earlier check fails, the conditional yields false.
        /// </summary>
        protected override bool IsRelevant(XafApplication application, IViewTag viewTag)
        {
            return base.IsRelevant(application, viewTag) && viewTag.IsListView(out var listView) && listView.Model is IModelRangeControlModuleListView modelRangeControlModuleListView && modelRangeControlModuleListView.RangeControlModuleSettings is not null ? modelRangeControlModuleListView.RangeControlModuleSettings.IsRangeControlModuleEnabled : false;
        }

        /// <summary>
        /// Stores the chosen type and snaps the current selection to the new unit. Example:
        /// switching to Monthly with 10 Mar 00:00 to 13 Mar 00:00 selected removes one tick from
        /// the end, giving 12 Mar, so the new selection runs from 1 Mar to 1 Apr. The first
        /// UpdateRange selects today while the counter is held, so neither model dates nor filter
        /// change. The second sets the snapped range with the counter at zero.
        /// </summary>
        private void ChangeRangeTypeActionOnExecute(SingleChoiceExecuteContext obj)
        {
            if (obj.HasSelectedItem())
            {
                var selectRangeType = obj.GetSelectedItemData<RangeControlViewType>();
                this.RangeControlClient!.BeginInit();

                if (this.Frame!.Template is IViewSiteTemplate { ViewSiteControl: System.Windows.Forms.Control viewSiteControl })
                {
                    // Written before the interval is computed, because
                    // GetIntervalToSelectInCurrentView and UpdateSchedulerType both read the type
                    // from the model.
                    this.RangeControlModel!.SchedulerViewType = selectRangeType;

                    DevExpress.XtraScheduler.TimeInterval rangeBeforeUpdate = new((DateTime)this.RangeControl!.SelectedRange.Minimum, (DateTime)this.RangeControl.SelectedRange.Maximum);
                    DevExpress.XtraScheduler.TimeInterval scaledRange = this.GetIntervalToSelectInCurrentView(rangeBeforeUpdate.Start, rangeBeforeUpdate.End > rangeBeforeUpdate.Start ? rangeBeforeUpdate.End.AddTicks(-1) : rangeBeforeUpdate.End);
                    try
                    {
                        this.InternalChangeCount++;
                        this.UpdateRange(VELTETOR.Utils.DateTimeUtils.FloorToDay(DateTimeProvider.Now), VELTETOR.Utils.DateTimeUtils.FloorToDay(DateTimeProvider.Now).AddDays(1));
                    }
                    finally
                    {
                        this.InternalChangeCount--;
                    }

                    this.UpdateRange(scaledRange.Start, scaledRange.End);
                }

                this.RangeControlClient.EndInit();
                // Runs after EndInit and makes the date-property and go-to-today actions follow
                // the new type.
                this.UpdateSelectRangeDateActivity();
            }
        }

        /// <summary>
        /// Widens start and end to whole units of the current type. Start is floored to its unit,
        /// and end is floored and moved on by one unit, so the result has an exclusive end.
        /// Example: Quarterly with 5 Feb and 20 May gives 1 Jan to 1 Jul. Disabled ignores both
        /// arguments and returns today.
        /// </summary>
        private DevExpress.XtraScheduler.TimeInterval GetIntervalToSelectInCurrentView(DateTime start, DateTime end)
        {
            switch (this.RangeControlModel!.SchedulerViewType)
            {
                case RangeControlViewType.Hourly:
                    start = VELTETOR.Utils.DateTimeUtils.FloorToHour(start);
                    end = VELTETOR.Utils.DateTimeUtils.FloorToHour(end).AddHours(1);
                    break;
                case RangeControlViewType.Daily:
                    start = VELTETOR.Utils.DateTimeUtils.FloorToDay(start);
                    end = VELTETOR.Utils.DateTimeUtils.FloorToDay(end).AddDays(1);
                    break;
                case RangeControlViewType.Weekly:
                    start = VELTETOR.Utils.DateTimeUtils.FloorToWeek(start, DayOfWeek.Monday);
                    end = VELTETOR.Utils.DateTimeUtils.FloorToWeek(end, DayOfWeek.Monday).AddDays(7);
                    break;
                case RangeControlViewType.Monthly:
                    start = VELTETOR.Utils.DateTimeUtils.FloorToMonth(start);
                    end = VELTETOR.Utils.DateTimeUtils.FloorToMonth(end).AddMonths(1);
                    break;
                case RangeControlViewType.Quarterly:
                    start = FloorToQuarter(start);
                    end = FloorToQuarter(end).AddMonths(3);
                    break;
                case RangeControlViewType.Yearly:
                    start = VELTETOR.Utils.DateTimeUtils.FloorToYear(start);
                    end = VELTETOR.Utils.DateTimeUtils.FloorToYear(end).AddYears(1);
                    break;
                case RangeControlViewType.Disabled:
                    start = VELTETOR.Utils.DateTimeUtils.FloorToDay(DateTimeProvider.Now);
                    end = start.AddDays(1);
                    break;
                default:
                    throw ElrivioNotSupportedException.Create(this.RangeControlModel.SchedulerViewType);
            }

            return new DevExpress.XtraScheduler.TimeInterval(start, end);
        }

        /// <summary>
        /// Selects the one unit that contains the current time, and Disabled behaves like Daily.
        /// Only SelectedRange is set, so the filter follows through RangeChanged when the control
        /// raises it.
        /// </summary>
        private void RangeControlGoToTodayActionOnExecute(SimpleExecuteContext obj)
        {
            if (this.RangeControl is not null)
            {
                DateTime start, end;
                switch (this.RangeControlModel!.SchedulerViewType)
                {
                    case RangeControlViewType.Hourly:
                        start = VELTETOR.Utils.DateTimeUtils.FloorToHour(DateTimeProvider.Now);
                        end = start.AddHours(1);
                        break;
                    case RangeControlViewType.Weekly:
                        start = VELTETOR.Utils.DateTimeUtils.FloorToWeek(DateTimeProvider.Now, DayOfWeek.Monday);
                        end = start.AddDays(7);
                        break;
                    case RangeControlViewType.Monthly:
                        start = VELTETOR.Utils.DateTimeUtils.FloorToMonth(DateTimeProvider.Now);
                        end = start.AddMonths(1);
                        break;
                    case RangeControlViewType.Quarterly:
                        start = FloorToQuarter(DateTimeProvider.Now);
                        end = start.AddMonths(3);
                        break;
                    case RangeControlViewType.Yearly:
                        start = VELTETOR.Utils.DateTimeUtils.FloorToYear(DateTimeProvider.Now);
                        end = start.AddYears(1);
                        break;
                    case RangeControlViewType.Disabled:
                    case RangeControlViewType.Daily:
                        start = VELTETOR.Utils.DateTimeUtils.FloorToDay(DateTimeProvider.Now);
                        end = start.AddDays(1);
                        break;
                    default:
                        throw ElrivioNotSupportedException.Create(this.RangeControlModel!.SchedulerViewType);
                }

                this.RangeControl.SelectedRange = new RangeControlRange(start, end);
            }
        }

        /// <summary>
        /// Drops the day and the time of day, so 17 May 14:30 gives 1 Apr. Month is always 1 to 12,
        /// so exactly one arm matches.
        /// </summary>
        private static DateTime FloorToQuarter(DateTime date)
        {
            return date.Month switch
            {
                (>= 1 and <= 3) => new DateTime(date.Year, 1, 1),
                (>= 4 and <= 6) => new DateTime(date.Year, 4, 1),
                (>= 7 and <= 9) => new DateTime(date.Year, 7, 1),
                (>= 10 and <= 12) => new DateTime(date.Year, 10, 1),
            };
        }

        /// <summary>
        /// Writes the chosen member's name to the model's PropertyName and rebuilds the filter for
        /// the current selection. Because the criteria text changes with the property, the stored
        /// entry is replaced.
        /// </summary>
        private void SelectRangeDateActionOnExecute(SingleChoiceExecuteContext obj)
        {
            if (obj.HasSelectedItem() && this.RangeControl is not null)
            {
                var selectedMember = obj.GetSelectedItemData<DevExpress.ExpressApp.DC.IMemberInfo>();
                if (selectedMember is not null)
                {
                    this.RangeControlModel!.PropertyName = selectedMember.Name;
                    var start = (DateTime)this.RangeControl.SelectedRange.Minimum;
                    var end = (DateTime)this.RangeControl.SelectedRange.Maximum;

                    this.SetListViewCriteria(start, end);
                }
            }
        }
    }
}
