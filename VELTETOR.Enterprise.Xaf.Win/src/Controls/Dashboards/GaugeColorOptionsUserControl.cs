/*
 * Edits a gauge's colorization settings. The constructor fills the schema and range-bar-location
 * combo boxes with localized captions whose item values are the enum members, and localizes the
 * group and item captions. InitializeColors copies a GaugeColorOptions into the check boxes, the
 * combos and the four range color controls. GetColorOptions builds a new GaugeColorOptions from
 * the same editors, so it expects the combos to be filled and to hold a selection.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraLayout;
using DevExpress.XtraBars;

using VELTETOR.Utils;
using VELTETOR.Enterprise.Xaf.Win.Localization;

namespace VELTETOR.Enterprise.Xaf.Win.Controls.Dashboards
{
	public partial class GaugeColorOptionsUserControl : XtraUserControl
	{
		public GaugeColorOptionsUserControl()
		{
			InitializeComponent();
			// Each item stores the enum member as its Value, which InitializeColors and
			// GetColorOptions later cast back to the enum; an image index of -1 shows no image.
			var schemaText = GetGaugeColorSchemaLocalization(GaugeColorSchema.Intervals);
			this.ComboBoxSchema.Properties.Items.Add(schemaText, GaugeColorSchema.Intervals, 
				imageIndex: -1);
			schemaText = GetGaugeColorSchemaLocalization(GaugeColorSchema.ActualValue);
			this.ComboBoxSchema.Properties.Items.Add(schemaText, GaugeColorSchema.ActualValue,
				imageIndex: -1);

			// Items appear in the order they are added, so the list reads Edge, Default, Center.
			var edgeText = GetRangeBarLocationLocalization(GaugeColorRangeBarLocation.Edge);
			this.ComboBoxRangeLocation.Properties.Items.Add(edgeText, GaugeColorRangeBarLocation.Edge,
				imageIndex: -1);
			var defaultText = GetRangeBarLocationLocalization(GaugeColorRangeBarLocation.Default);
			this.ComboBoxRangeLocation.Properties.Items.Add(defaultText, GaugeColorRangeBarLocation.Default,
				imageIndex: -1);
			var centerText = GetRangeBarLocationLocalization(GaugeColorRangeBarLocation.Center);
			this.ComboBoxRangeLocation.Properties.Items.Add(centerText, GaugeColorRangeBarLocation.Center,
				imageIndex: -1);

			this.LayoutGroupComponents.Text = LocalizationResource.Components;
			this.LayoutGroupRange1.Text = LocalizationResource.Range + " 1";
			this.LayoutGroupRange2.Text = LocalizationResource.Range + " 2";
			this.LayoutGroupRange3.Text = LocalizationResource.Range + " 3";
			this.LayoutGroupRange4.Text = LocalizationResource.Range + " 4";

			this.UpdateText(this.LayoutItemSchema, LocalizationResource.Schema);
			this.UpdateText(this.LayoutItemSchemaNeedle, LocalizationResource.Needle);
			this.UpdateText(this.LayoutItemRangeBar, LocalizationResource.RangeBar);
			this.UpdateText(this.LayoutItemTickMarks, LocalizationResource.TickMarks);
			this.UpdateText(this.LayoutItemRangeBarLocation, LocalizationResource.RangeBarLocation);
		}

		/// <summary>
		/// A null suffix interpolates as empty, so passing "Schema" with no suffix yields
		/// "Schema:".
		/// </summary>
		private void UpdateText(LayoutControlItem layoutItem, string localizedText, string suffix = null)
		{
			layoutItem.Text = $"{localizedText}{suffix}:";
		}

		private static string GetRangeBarLocationLocalization(GaugeColorRangeBarLocation location)
		{
			switch (location)
			{
				case GaugeColorRangeBarLocation.Edge:
					return LocalizationResource.Edge;
				case GaugeColorRangeBarLocation.Default:
					return LocalizationResource.VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Default;
				case GaugeColorRangeBarLocation.Center:
					return LocalizationResource.Center;
				// Any enum value without a case lands here, so a member added to the enum needs a
				// case here before the constructor can list it.
				default:
					throw ElrivioNotSupportedException.Create(location);
			}
		}
		private static string GetGaugeColorSchemaLocalization(GaugeColorSchema schema)
		{
			switch (schema)
			{
				case GaugeColorSchema.Intervals:
					return LocalizationResource.Intervals;
				case GaugeColorSchema.ActualValue:
					return LocalizationResource.ActualValue;
				// Like the range bar mapping, an unlisted schema value throws instead of returning
				// a caption.
				default:
					throw ElrivioNotSupportedException.Create(schema);
			}
		}

		public void InitializeColors(GaugeColorOptions options)
		{
			this.CheckEditNeedle.Checked = options.ColorizeNeedle;
			// FirstOrDefault yields null when no item holds the option's value, which leaves the
			// combo with no selection. The cast works because every item Value was added in the
			// constructor as a GaugeColorSchema, or as a GaugeColorRangeBarLocation for the other
			// combo.
			this.ComboBoxSchema.SelectedItem = this.ComboBoxSchema.Properties.Items
				.FirstOrDefault(x => (GaugeColorSchema)((ComboBoxItem)x).Value == options.ColorizationSchema);
			this.ComboBoxRangeLocation.SelectedItem = this.ComboBoxRangeLocation.Properties.Items
				.FirstOrDefault(x => (GaugeColorRangeBarLocation)((ComboBoxItem)x).Value == options.ColorizationRangeBarLocation);
			this.CheckEditText.Checked = options.ColorizeText;
			this.CheckEditTickMark.Checked = options.ColorizeTickMarks;
			this.CheckEditRangeBar.Checked = options.ColorizeRangeBar;
			this.Range1Control.InitColor(options.Range1);
			this.Range2Control.InitColor(options.Range2);
			this.Range3Control.InitColor(options.Range3);
			this.Range4Control.InitColor(options.Range4);
		}

		internal GaugeColorOptions GetColorOptions()
		{
			// Both combo reads need a selected item, since Value cannot be read from a null
			// SelectedItem. Each call returns a new options instance rather than the one passed to
			// InitializeColors.
			return new GaugeColorOptions
			{
				ColorizeNeedle = this.CheckEditNeedle.Checked,
				ColorizeTickMarks = this.CheckEditTickMark.Checked,
				ColorizationSchema = (GaugeColorSchema)((ComboBoxItem)this.ComboBoxSchema.SelectedItem).Value,
				ColorizeRangeBar = this.CheckEditRangeBar.Checked,
				ColorizeText = this.CheckEditText.Checked,
				ColorizationRangeBarLocation = (GaugeColorRangeBarLocation)((ComboBoxItem)this.ComboBoxRangeLocation.SelectedItem).Value,
				Range1 = this.Range1Control.GetColor(),
				Range2 = this.Range2Control.GetColor(),
				Range3 = this.Range3Control.GetColor(),
				Range4 = this.Range4Control.GetColor()
			};
		}
	}
}
