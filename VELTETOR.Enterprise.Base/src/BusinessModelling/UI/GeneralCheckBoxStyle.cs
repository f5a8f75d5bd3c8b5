namespace VELTETOR.Enterprise.BusinessModelling.UI
{
    /// <summary>
    /// Values 0–3 are standard styles; 4 and above select SVG glyph variants.
    /// </summary>
    public enum GeneralCheckBoxStyle
    {
        //
        // Summary:
        //     Default style.
        Default = 0,
        //
        // Summary:
        //     Sets a standard checkbox to all enabled items.
        CheckBox = 1,
        //
        // Summary:
        //     Sets a radio-button to all enabled items.
        Radio = 2,
        //
        // Summary:
        //     Set your custom drawn checkbox to enabled items through EnabledStateSettings.
        Custom = 3,

        /// <summary>
        /// The SVG styles are numbered consecutively from 4; add new ones after 15 to keep the
        /// stored values stable.
        /// </summary>
        SvgCheckBox1 = 4,
        SvgRadio1 = 5,
        SvgRadio2 = 6,
        SvgStar1 = 7,
        SvgStar2 = 8,
        SvgFlag1 = 9,
        SvgFlag2 = 10,
        SvgHeart1 = 11,
        SvgHeart2 = 12,
        SvgThumb1 = 13,
        SvgToggle1 = 14,
        SvgLock1 = 15,

        /// <summary>
        /// Editor kinds that callers choose (not check-box glyphs), numbered after the SVG styles.
        /// </summary>
        NullableCheckBox = 16,
        CheckEdit = 17,
        Switch = 18,
        CheckBoxWithInlineCaption = 19
    }
}
