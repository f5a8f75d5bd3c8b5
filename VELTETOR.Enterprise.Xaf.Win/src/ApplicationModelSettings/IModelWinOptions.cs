/*
 * Defines how objects open from list views, and the application-wide Win options node that covers
 * opening styles, the focused-row look, font sizing and dashboard settings.
 */
using DevExpress.ExpressApp.Model;
using System.ComponentModel;

namespace VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings
{
    /// <summary>
    /// The members take the implicit values NewTab = 0 and PopupView = 1, so NewTab is
    /// default(OpenObjectStyle).
    /// </summary>
    public enum OpenObjectStyle
    {
        NewTab,
        PopupView
    }
    /// <summary>
    /// Application-wide defaults. IElrivioModelListViewWin reads these by property name, so a rename
    /// here must be mirrored in its ModelValueCalculator strings.
    /// </summary>
    public interface IElrivioModelWinOptions : IModelNode
    {
        /// <summary>
        /// No DefaultValue here or on ListViewOpenNewObjectStyle, so an unset value resolves to the
        /// enum default, NewTab.
        /// </summary>
        [Description("When possible this object will be shown with this settings (for existing objects)"), Category("Behavior")]
        OpenObjectStyle ListViewOpenObjectStyle { get; set; }
        [Description("When possible this object will be shown with this settings (for new objects)"), Category("Behavior")]
        OpenObjectStyle ListViewOpenNewObjectStyle { get; set; }
        [Description("Gets or sets whether the visibility settings for a focused row are enabled."), Category("Appearance"), DefaultValue(true)]
        bool ListViewEnableAppearanceFocusedRow { get; set; }

        [Description("Gets or sets which appearance style is used for focused row. !!This proprty is ignored when EnableAppearanceFocusedRow == false!!  IgnoreColor = Colors of the appearance rules will be ignored, ModifyColor = Color will be slightly modified"), Category("Appearance"), DefaultValue(FocusedRowAppearanceStyle.ModifyColor)]
        FocusedRowAppearanceStyle ListViewFocusedRowAppearanceStyle { get; set; }

        [Description("Enable / disable font size change by user"), Category("Appearance"), DefaultValue(true)]
        bool IsFontSizeChangingEnabled { get; set; }

        #region Dashboard options
        /// <summary>
        /// DisplayName replaces the property name as the label shown in the Model Editor.
        /// </summary>
        [Description("Show all data sources in the dasbhoard designer"), Category("Dashboards"), DefaultValue(false),
        DisplayName("Show All Data Sources")]
        bool ShowAllDashboardDataSources { get; set; }
        /// <summary>
        /// A comma-separated list of NxM entries held as one string; unlike the properties around
        /// it, it has no Category attribute.
        /// </summary>
        [DefaultValue("640x480,800x600,1024x768,1280x960,1280x1024,1600x900,1920x1080")]
        string ResizerMenuItems { get; set; }
        #endregion
    }
}
