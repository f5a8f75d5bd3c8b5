/*
 * Adds color settings to gauge dashboard items: the designer gets a ribbon button, and rendering
 * colors circular gauges by their values. Clicking the button opens a dialog for the selected
 * gauge item. On OK, the options are stored as JSON in the item's GaugeColorOptions custom
 * property through an undoable history entry. UpdateItem parses that property on each call. It
 * then recolors labels, tickmarks, arc ranges and needles from the first needle's value and the
 * first scale's bounds. The needle uses a custom shader that picks its color again from its
 * current value whenever it is drawn.
 */
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Win.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.DashboardWin;
using DevExpress.DashboardWin.Localization;
using DevExpress.DashboardCommon;
using DevExpress.XtraGauges.Win;
using DevExpress.XtraGauges.Win.Gauges.Circular;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace VELTETOR.Enterprise.Xaf.Win.Controls.Dashboards
{
    public class GaugeDashboardHelper
    {
        public static readonly string PropertyName = "GaugeColorOptions";
        public static void ModifyDesigner(DashboardDesigner designer)
        {
            // Finds the Design page's gauge-tools group by its localized caption text, so the
            // button is added to the group the designer already shows.
            RibbonPageGroup gaugesToolsPage = ((RibbonControl)designer.MenuManager).GetDashboardRibbonPage(DashboardBarItemCategory.GaugesTools, DashboardRibbonPage.Design).Groups.GetGroupByText(DashboardWinLocalizer.GetString(DashboardWinStringId.GaugeToolsDesignText));

            var colorSettings = new BarButtonItem();
            colorSettings.Caption = LocalizationResource.ColorSettings;
            colorSettings.ImageOptions.AssignSmallImage(ImageLoader.Instance.GetImageInfo("Dashboard_Color_Settings"));
            gaugesToolsPage.ItemLinks.Add(colorSettings);
            colorSettings.ItemClick += (sender, e) =>
            {
                // Clicking does nothing unless a gauge item is selected.
                if (designer.SelectedDashboardItem is GaugeDashboardItem item)
                {
                    var options = ShowColorRangeOptionsForm(item);
                    if (options != null)
                    {
                        var property = options.ToJsonString();
                        // Writing through a history item makes the change undoable, and the
                        // refresh redraws the dashboard with the new property.
                        designer.AddToHistory(new CustomPropertyHistoryItem(item, PropertyName, property, "XXXX"));
                        designer.Refresh();
                    }
                }
            };
        }

        private static GaugeColorOptions ShowColorRangeOptionsForm(GaugeDashboardItem item)
        {
            var options = GetColorOptions(item);
            // The control is disposed when the block ends, so options are read from it before
            // that. Any result other than OK returns null and nothing is stored.
            using (var userControl = new GaugeColorOptionsUserControl())
            {
                userControl.InitializeColors(options);
                var caption = LocalizationResource.ColorSettings;
               if ( DevExpress.XtraEditors.XtraDialog.Show(userControl, caption) == DialogResult.OK)
                    return userControl.GetColorOptions();
            }
            return null;
        }

        private static GaugeColorOptions GetColorOptions(GaugeDashboardItem item)
        {
            return GaugeColorOptions.Parse(item.CustomProperties.GetValue(PropertyName));
        }


        public static void UpdateItem(GaugeDashboardItem item, GaugeControl gaugeControl)
        {
            var options = GetColorOptions(item);

            // Only circular gauges are processed; other gauge kinds in the control keep their
            // look.
            foreach (CircularGauge gauge in gaugeControl.Gauges.OfType<CircularGauge>())
            {
                // Clearing first keeps repeated calls from stacking range bars.
                gauge.RangeBars.Clear();
                // Each circular gauge must have at least one needle and one scale; the first of
                // each supplies the value and the bounds.
                var actualValue = gauge.Needles[0].ActualValue;

                var arcScale = gauge.Scales[0];
                var minValue = arcScale.MinValue;
                var maxValue = arcScale.MaxValue;
                // Color.Empty is the fallback, so later steps treat Empty as "no color for this
                // value" and leave text and tickmarks unchanged.
                var value = options.GetColorForValue(actualValue, Color.Empty);

                if (options.ColorizeText && value != Color.Empty)
                {
                    foreach (var label in gauge.Labels)
                        label.TextShape.AppearanceText.TextBrush = new DevExpress.XtraGauges.Core.Drawing.SolidBrushObject(value);
                }

                foreach (ArcScaleComponent scale in gauge.Scales)
                {
                    if (options.ColorizeTickMarks && value != Color.Empty)
                    {
                        scale.AppearanceMajorTickmark.ContentBrush = new DevExpress.XtraGauges.Core.Drawing.SolidBrushObject(value);
                        scale.AppearanceMajorTickmark.BorderBrush = new DevExpress.XtraGauges.Core.Drawing.SolidBrushObject(value);
                        scale.AppearanceTickmarkText.TextBrush = new DevExpress.XtraGauges.Core.Drawing.SolidBrushObject(value);
                    }

                    // Ranges are removed even when range bars are off, so turning the option off
                    // clears the earlier bars.
                    scale.Ranges.Clear();
                    if (options.ColorizeRangeBar)
                    {
                        if (options.ColorizationSchema == GaugeColorSchema.Intervals)
                        {
                            // Interval mode draws one 7-unit-thick arc per ColorRange returned for
                            // the scale's bounds, each at alpha 240.
                            var ranges = options.GetRanges(minValue, maxValue);
                            foreach (ColorRange range in ranges)
                            {
                                var arcRange = scale.CreateRange() as ArcScaleRange;
                                arcRange.StartValue = range.From;
                                arcRange.EndValue = range.To;
                                arcRange.AppearanceRange.ContentBrush = new DevExpress.XtraGauges.Core.Drawing.SolidBrushObject(Color.FromArgb(240, range.Color));
                                arcRange.StartThickness = 7;
                                arcRange.EndThickness = 7;
                                arcRange.ShapeOffset = GetShapeOffset(options.ColorizationRangeBarLocation);
                                scale.Ranges.Add(arcRange);
                            }
                        }
                        else if (options.ColorizationSchema == GaugeColorSchema.ActualValue)
                        {
                            // Actual-value mode draws a single arc from the scale minimum up to
                            // the needle value, in that value's color, and only when a color
                            // matched.
                            if (value != Color.Empty)
                            {
                                var arcRange = scale.CreateRange() as ArcScaleRange;
                                arcRange.StartValue = minValue;
                                arcRange.EndValue = actualValue;
                                arcRange.AppearanceRange.ContentBrush = new DevExpress.XtraGauges.Core.Drawing.SolidBrushObject(Color.FromArgb(240, value));
                                arcRange.StartThickness = 7;
                                arcRange.EndThickness = 7;
                                arcRange.ShapeOffset = GetShapeOffset(options.ColorizationRangeBarLocation);
                                scale.Ranges.Add(arcRange);
                            }
                        }
                    }
                }
                foreach (ArcScaleNeedleComponent needle in gauge.Needles)
                {
                    if (options.ColorizeNeedle)
                    {
                        // Each needle gets its own shader bound to it, so its color follows its
                        // own ActualValue at draw time.
                        needle.Shader = new NeedleShader(needle, options);
                    }
                    else
                    {
                        // Replaces any earlier NeedleShader, so the needle goes back to its plain
                        // colors.
                        needle.Shader = DevExpress.XtraGauges.Core.Drawing.BaseColorShader.Empty;
                    }
                }
            }
        }

        private static float GetShapeOffset(GaugeColorRangeBarLocation location)
        {
            // Shape offsets move the bar along the radius: Edge gives 0, Center gives -78, and
            // Default or any other value gives -25.
            return location switch {
                GaugeColorRangeBarLocation.Edge => 0,
                GaugeColorRangeBarLocation.Default => -25,
                GaugeColorRangeBarLocation.Center => -78,
                _ => -25
            };
        }

        private sealed class NeedleShader : DevExpress.XtraGauges.Core.Drawing.BaseColorShader
        {
            public ArcScaleNeedleComponent Needle { get; }
            public GaugeColorOptions ColorOptions { get; }
            public NeedleShader(ArcScaleNeedleComponent needle, GaugeColorOptions colorOptions)
            {
                Needle = needle;
                ColorOptions = colorOptions;
            }

            /// <summary>
            /// Shader data is not restored from a string. A clone copies the same needle and
            /// options references instead.
            /// </summary>
            protected override void Assign(string shaderData)
            {
            }

            protected override DevExpress.XtraGauges.Core.Base.BaseObject CloneCore()
            {
                return new NeedleShader(this.Needle, this.ColorOptions);
            }

            protected override string GetShaderDataTag()
            {
                return "GaugeColorOptions";
            }

            protected override string GetShaderTypeTag()
            {
                return "GaugeColorOptions";
            }

            protected override void ProcessCore(ref Color sourceColor)
            {
                // The incoming color is the fallback, so the needle keeps its normal color when no
                // option matches its value.
                var color = ColorOptions.GetColorForValue(Needle.ActualValue, sourceColor);
                sourceColor = color;
            }
        }
    }
}
