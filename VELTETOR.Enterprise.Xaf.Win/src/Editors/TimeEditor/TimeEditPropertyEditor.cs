/*
 * Edits a double member as a clock time in an HH:mm box. Reading converts the stored double
 * through TimeSpanConverter into a TimeSpan, adds it to today's date and puts the resulting
 * DateTime into the control. Each edit change reverses this path: seconds are dropped and the
 * double is written straight back to the member, which is why WriteValueCore stays empty. The
 * repository item's CustomDisplayText formats values that arrive as doubles. Both a full day and
 * zero map to 00:00.
 */
using System;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Utils;
using VELTETOR.Utils.Converters;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.TimeEditor
{
    [PropertyEditor(typeof(double), "ELRIVIO TimePropertyEditor", false)]
    public class TimeEditPropertyEditor : TimeSpanPropertyEditor
    {
        private ElrivioTimeEdit ElrivioTimeSpanEdit { get; set; }

        private TimeSpanEditorOptionsAttribute OptionsAttribute { get; }

        private TimeSpanConverter TimeSpanConverter { get; }

        public TimeEditPropertyEditor(Type objectType, IModelMemberViewItem model)
            : base(objectType, model)
        {
            // Makes sure the editor name is in the global editor registry before
            // CreateRepositoryItem builds a TimeEditRepositoryItem.
            if (!TimeEditRepositoryItem.IsRegistered)
            {
                TimeEditRepositoryItem.Register();
            }

            ControlBindingProperty = nameof(ElrivioTimeEdit.TimeSpanValue);
            OptionsAttribute = MemberInfo.FindAttribute<TimeSpanEditorOptionsAttribute>();
            // Nullability follows the member's type. Without an options attribute the unit
            // defaults to hours; otherwise the unit comes from the attribute.
            TimeSpanConverter = OptionsAttribute is null
                ? new TimeSpanConverter(TypeUtils.IsNullable(MemberInfo), 24, "0h", TimeSpanUnit.Hours)
                : new TimeSpanConverter(TypeUtils.IsNullable(MemberInfo), 24, "0h", OptionsAttribute.TimeSpanUnit);

            DisplayFormat = @"{0:HH\:mm}";
            EditMask = "HH:mm";
            // The mask type is DateTime because ReadValueCore puts a DateTime, not a TimeSpan,
            // into EditValue.
            EditMaskType = EditMaskType.DateTime;
        }

        protected override RepositoryItem CreateRepositoryItem()
        {
            var repItem = new TimeEditRepositoryItem();
            repItem.CustomDisplayText += RepositoryItem_CustomDisplayText;
            return repItem;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && ElrivioTimeSpanEdit != null)
            {
                if (ElrivioTimeSpanEdit.Properties is TimeEditRepositoryItem repositoryItem)
                {
                    repositoryItem.CustomDisplayText -= RepositoryItem_CustomDisplayText;
                }
            }

            base.Dispose(disposing);
        }

        private void RepositoryItem_CustomDisplayText(object sender, CustomDisplayTextEventArgs e)
        {
            // Any value that is not a double, including null, gets a null display text.
            if (e.Value is double value)
            {
                var timespan = ConvertDoubleToTimeSpan((double)value);
                e.DisplayText = timespan.ToString(@"hh\:mm");
                return;
            }

            e.DisplayText = null;
        }

        protected override object CreateControlCore()
        {
            ElrivioTimeSpanEdit = new ElrivioTimeEdit();
            // Only the control's own change event drives writes to the member; see WriteValueCore.
            ElrivioTimeSpanEdit.EditValueChanged += ElrivioTimeSpanEdit_EditValueChanged;
            return ElrivioTimeSpanEdit;
        }

        private void ElrivioTimeSpanEdit_EditValueChanged(object sender, EventArgs e)
        {
            // Returns early while ReadValueCore is filling the control, so a read value is not
            // written straight back. It also returns early when there is no object to write to.
            if (IsValueReading || CurrentObject == null)
            {
                return;
            }

            // The DateTime mask usually yields a DateTime, whose date part is discarded, so today
            // at 14:35:50 becomes 14:35. A TimeSpan EditValue is taken as it is, and anything else
            // becomes null.
            DateTime? value = ElrivioTimeSpanEdit.EditValue as DateTime?;
            TimeSpan? timeSpan = default;
            if (value != null)
            {
                // Ignore seconds
                timeSpan = new TimeSpan(value.Value.Hour, value.Value.Minute, 0);
            }
            else
            {
                timeSpan = ElrivioTimeSpanEdit.EditValue as TimeSpan?;
            }

            if (timeSpan is not null && timeSpan == TimeSpan.Zero)
            {
                // 0 hours is interpreted as 24 hours. Can be specified with 'UseCeilingToFullDayForTimeEditor'-Attribute.

                if (OptionsAttribute?.UseCeilingToFullDayForTimeEditor == true)
                {
                    // Without the attribute, 00:00 is saved as a zero span.
                    timeSpan = TimeSpan.FromHours(24);
                }
            }

            // A null span writes null to the member, which clears it.
            double? doubleValue = (timeSpan == null) ? null : TimeSpanConverter.ConvertTimeSpanToDouble(timeSpan.Value);
            MemberInfo.SetValue(CurrentObject, doubleValue);
        }

        protected override void ReadValueCore()
        {
            object objectValue = CurrentObject == null ? null : MemberInfo.GetValue(CurrentObject);
            if (objectValue is double)
            {
                var doubleValue = (double)objectValue;
                var timeSpan = ConvertDoubleToTimeSpan(doubleValue);
                // Today's date plus the span gives a DateTime the HH:mm mask can show; for
                // example, a span of 7:30 becomes today at 07:30.
                ElrivioTimeSpanEdit.EditValue = DateTimeUtils.FloorToDay(DateTimeProvider.Now).Add(timeSpan);
            }
            else
            {
                ElrivioTimeSpanEdit.TimeSpanValue = null;
                ElrivioTimeSpanEdit.EditValue = null;
            }
        }

        /// <summary>
        /// Both ReadValueCore and the display text go through this wrapper, so they agree on how a
        /// full day is shown.
        /// </summary>
        private TimeSpan ConvertDoubleToTimeSpan(double value)
        {
            // 24 hours and 0 hours are both shown as 00:00.
            if (TimeSpanConverter.ConvertDoubleToTimeSpan(value) == TimeSpan.FromHours(24) || value == 0)
            {
                return TimeSpan.Zero;
            }

            return TimeSpanConverter.ConvertDoubleToTimeSpan(value);
        }

        /// <summary>
        /// Left empty because ElrivioTimeSpanEdit_EditValueChanged writes the member directly on each
        /// change.
        /// </summary>
        protected override void WriteValueCore()
        {
        }
    }
}
