/*
 * Edits one gauge color rule: an enabled flag, a color, a filter type, and either a single value
 * or a From/To range. The constructor hooks the check box and filter combo events, fills the combo
 * with the eight filter types and their localized captions, and relabels the layout items.
 * InitColor pushes a GaugeColor into the editors and refreshes which fields show and which accept
 * input. GetColor reads the editors back into a new GaugeColor, so callers should call InitColor
 * first so that a filter item is selected.
 */
using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Win.Controls.Dashboards;

[ToolboxItem("GaugeColorControl")]
public partial class GaugeColorControl : XtraUserControl
{
    // Constructors
    public GaugeColorControl()
    {
        InitializeComponent();
        // Toggling the check box enables or disables every other editor through UpdateEnabled.
        CheckEditEnabled.CheckedChanged += CheckEditEnabled_CheckedChanged;
        ComboBoxFiltr.SelectedValueChanged += ComboBoxFiltr_SelectedValueChanged;
        // Each item stores the enum itself as its value, which GetSelectedFilter casts back. The
        // -1 index means the item has no image.
        string text = GetColorFilterTypeLocalization(GaugeColorFilterType.Equals);
        ComboBoxFiltr.Properties.Items.Add(text, GaugeColorFilterType.Equals, -1);
        text = GetColorFilterTypeLocalization(GaugeColorFilterType.DoesNotEqual);
        ComboBoxFiltr.Properties.Items.Add(text, GaugeColorFilterType.DoesNotEqual, -1);
        text = GetColorFilterTypeLocalization(GaugeColorFilterType.Between);
        ComboBoxFiltr.Properties.Items.Add(text, GaugeColorFilterType.Between, -1);
        text = GetColorFilterTypeLocalization(GaugeColorFilterType.ValuesWithinRange);
        ComboBoxFiltr.Properties.Items.Add(text, GaugeColorFilterType.ValuesWithinRange, -1);
        text = GetColorFilterTypeLocalization(GaugeColorFilterType.GreaterThan);
        ComboBoxFiltr.Properties.Items.Add(text, GaugeColorFilterType.GreaterThan, -1);
        text = GetColorFilterTypeLocalization(GaugeColorFilterType.GreaterThanOrEqualTo);
        ComboBoxFiltr.Properties.Items.Add(text, GaugeColorFilterType.GreaterThanOrEqualTo, -1);
        text = GetColorFilterTypeLocalization(GaugeColorFilterType.LessThan);
        ComboBoxFiltr.Properties.Items.Add(text, GaugeColorFilterType.LessThan, -1);
        text = GetColorFilterTypeLocalization(GaugeColorFilterType.LessThanOrEqualTo);
        ComboBoxFiltr.Properties.Items.Add(text, GaugeColorFilterType.LessThanOrEqualTo, -1);

        // Localizations
        UpdateText(LayoutItemEnabled, LocalizationResource.Enabled);
        // Overrides the designer captions. For example, a localized "Color" becomes "Color:".
        UpdateText(LayoutItemColor, LocalizationResource.Color);
        UpdateText(LayoutItemFilter, LocalizationResource.Filter);
        UpdateText(LayoutItemValue, LocalizationResource.Value);
        UpdateText(LayoutItemFrom, LocalizationResource.From);
        UpdateText(LayoutItemTo, LocalizationResource.To);
    }

    // Methods
    private void UpdateText(LayoutControlItem layoutItem, string localizedText, string suffix = null) => layoutItem.Text = localizedText + suffix + ":";

    /// <summary>
    /// Any enum value not listed throws, so a new filter type needs a caption here and an item in
    /// the constructor.
    /// </summary>
    private static string GetColorFilterTypeLocalization(GaugeColorFilterType type) => type switch
    {
        GaugeColorFilterType.Equals => LocalizationResource.Filter_Equals,
        GaugeColorFilterType.DoesNotEqual => LocalizationResource.DoesNotEqual,
        GaugeColorFilterType.Between => LocalizationResource.Between,
        GaugeColorFilterType.ValuesWithinRange => LocalizationResource.ValuesWithinRange,
        GaugeColorFilterType.GreaterThan => LocalizationResource.GreaterThan,
        GaugeColorFilterType.GreaterThanOrEqualTo => LocalizationResource.GreaterThanOrEqualTo,
        GaugeColorFilterType.LessThan => LocalizationResource.LessThan,
        GaugeColorFilterType.LessThanOrEqualTo => LocalizationResource.LessThanOrEqualTo,
        _ => throw ElrivioNotSupportedException.Create(type),
    };
    /// <summary>
    /// Keeps the Value or From/To rows in step with the chosen filter.
    /// </summary>
    private void ComboBoxFiltr_SelectedValueChanged(object sender, EventArgs e) => UpdateVisibility();

    private void CheckEditEnabled_CheckedChanged(object sender, EventArgs e) => UpdateEnabled();

    private void UpdateEnabled()
    {
        bool isChecked = CheckEditEnabled.Checked;
        ColorPickEdit.Enabled = isChecked;
        FromEdit.Enabled = isChecked;
        ToEdit.Enabled = isChecked;
        ValueEdit.Enabled = isChecked;
        ComboBoxFiltr.Enabled = isChecked;
    }

    private void UpdateVisibility()
    {
        GaugeColorFilterType selectedFilter = GetSelectedFilter();
        // Between and ValuesWithinRange show From and To and hide Value. For example, GreaterThan
        // hides From and To and shows Value.
        LayoutItemFrom.Visibility = selectedFilter is GaugeColorFilterType.Between or GaugeColorFilterType.ValuesWithinRange ? LayoutVisibility.Always : LayoutVisibility.Never;
        LayoutItemTo.Visibility = LayoutItemFrom.Visibility;
        LayoutItemValue.Visibility = LayoutItemFrom.Visibility == LayoutVisibility.Never ? LayoutVisibility.Always : LayoutVisibility.Never;
    }

    public void InitColor(GaugeColor color)
    {
        // Setting Checked raises CheckedChanged only when the value changes, so UpdateEnabled is
        // called again at the end to cover the unchanged case.
        CheckEditEnabled.Checked = color.IsEnabled;
        // The float to decimal cast throws OverflowException for NaN, infinity or values outside
        // the decimal range.
        FromEdit.Value = (decimal)color.From;
        ToEdit.Value = (decimal)color.To;
        ValueEdit.Value = (decimal)color.Value;
        ColorPickEdit.Color = color.Color;
        // Selecting the item also updates which rows are visible.
        SetFilterComboBox(color.Filter);
        UpdateEnabled();
    }

    /// <summary>
    /// Throws if no item is selected, because SelectedItem would be null.
    /// </summary>
    private GaugeColorFilterType GetSelectedFilter() => (GaugeColorFilterType)((ImageComboBoxItem)ComboBoxFiltr.SelectedItem).Value;

    public GaugeColor GetColor() => new GaugeColor
    {
        Color = ColorPickEdit.Color,
        Filter = GetSelectedFilter(),
        From = (float)FromEdit.Value,
        To = (float)ToEdit.Value,
        Value = (float)ValueEdit.Value,
        IsEnabled = CheckEditEnabled.Checked,
    };

    private void SetFilterComboBox(GaugeColorFilterType filter)
    {
        // Matches items by their stored enum value. A filter with no matching item leaves nothing
        // selected.
        ComboBoxFiltr.SelectedItem = ComboBoxFiltr.Properties.Items.OfType<ImageComboBoxItem>().FirstOrDefault(x => (GaugeColorFilterType)x.Value == filter);
        UpdateVisibility();
    }
}
