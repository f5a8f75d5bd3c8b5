/*
 * Adds Win-specific settings to list view model nodes: unbound columns, popup editing, how objects
 * open, the look of the focused row, font sizing, the initially focused column, empty-data text,
 * the embedded navigator and stored data set fields. Properties with neither a calculator nor a
 * default have no fallback and hold only what the view node itself sets.
 */
using DevExpress.ExpressApp.Model;
using VELTETOR.Enterprise.Xaf.Win.Editors.Grid.Unbound;
using VELTETOR.Enterprise.Xaf.Win.UI;
using System.ComponentModel;

namespace VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings
{
    /// <summary>
    /// Extends list view model nodes. Each calculated property below reads Application.Options
    /// through IElrivioModelWinOptions until a view sets its own value, so one global setting covers
    /// every list view.
    /// </summary>
    public interface IElrivioModelListViewWin : IModelNode
    {
        /// <summary>
        /// Provides access to the Unbound Columns node.
        /// </summary>
        [Description("Provides access to the Unbound Columns node.")]
        IModelUnboundColumns UnboundColumns { get; }
        /// <summary>
        /// Not calculated from options, so each view sets it on its own; per the description,
        /// Default behaves like Standard.
        /// </summary>
        [Category("Behavior"), Description("Popup editor mode. Current values:  'Default' = Standard, 'Standard' = editor is shown after two clicks, 'Excel' = editor is shown immediately"), DefaultValue(PopupEditorMode.Default)]
        PopupEditorMode PopupEditorMode { get; set; }
        /// <summary>
        /// The source property is named by string, so renaming ListViewOpenObjectStyle in
        /// IElrivioModelWinOptions breaks this lookup without a compile error.
        /// </summary>
        [Description("When possible this object will be shown with this settings (for existing objects)")]
        [Category("Behavior")]
        [DevExpress.ExpressApp.Model.ModelValueCalculator("Application.Options", typeof(IElrivioModelWinOptions), "ListViewOpenObjectStyle")]
        OpenObjectStyle OpenObjectStyle { get; set; }

        /// <summary>
        /// Kept separate from OpenObjectStyle so that new and existing objects can open
        /// differently; each follows its own options property, and the two may differ.
        /// </summary>
        [Description("When possible this object will be shown with this settings (for new objects)")]
        [Category("Behavior")]
        [DevExpress.ExpressApp.Model.ModelValueCalculator("Application.Options", typeof(IElrivioModelWinOptions), "ListViewOpenNewObjectStyle")]
        OpenObjectStyle OpenNewObjectStyle { get; set; }

        /// <summary>
        /// The options default is true, so a view that sets nothing resolves to true even though
        /// this property has no DefaultValue of its own.
        /// </summary>
        [Description("Gets or sets whether the visibility settings for a focused row are enabled.")]
        [Category("Appearance")]
        [DevExpress.ExpressApp.Model.ModelValueCalculator("Application.Options", typeof(IElrivioModelWinOptions), "ListViewEnableAppearanceFocusedRow")]
        bool EnableAppearanceFocusedRow { get; set; }

        /// <summary>
        /// With nothing set at either level, this resolves to ModifyColor, the options default.
        /// </summary>
        [Description("Gets or sets which appearance style is used for focused row. !!This proprty is ignored when EnableAppearanceFocusedRow == false!!  IgnoreColor = Colors of the appearance rules will be ignored, ModifyColor = Color will be slightly modified")]
        [Category("Appearance")]
        [DevExpress.ExpressApp.Model.ModelValueCalculator("Application.Options", typeof(IElrivioModelWinOptions), "ListViewFocusedRowAppearanceStyle")]
        FocusedRowAppearanceStyle FocusedRowAppearanceStyle { get; set; }

        /// <summary>
        /// Reads the options property of the same name, which defaults to true.
        /// </summary>
        [Description("Enable / disable font size change by user")]
        [Category("Appearance")]
        [DevExpress.ExpressApp.Model.ModelValueCalculator("Application.Options", typeof(IElrivioModelWinOptions), "IsFontSizeChangingEnabled")]
        bool IsFontSizeChangingEnabled { get; set; }

        /// <summary>
        /// Holds a property name, not a caption. Keep the member name as spelled, because model
        /// values are stored under it.
        /// </summary>
        [Category("Behavior")]
        [Description("Property name of the column that will be focused after GridList is shown. Works only for Grid!")]
        string FocusedCoulmn { get; set; }

        /// <summary>
        /// Localizable, so the model can hold different text per language; it has no default.
        /// </summary>
        [Localizable(true), Category("Behavior")]
        string EmptyDataText { get; set; }

        /// <summary>
        /// Off unless a view turns it on.
        /// </summary>
        [Category("Layout"), DefaultValue(false)]
        bool UseEmbeddedNavigator { get; set; }

        /// <summary>
        /// All three stored data set properties share one visibility calculator, so the Model
        /// Editor shows or hides them together.
        /// </summary>
        [Category("Stored Data Set")]
        [Description("IdOriginal of the currently used stored data set. The object must exists in the database.")]
        [DevExpress.ExpressApp.Model.ModelBrowsable(typeof(StoredDataSetModelVisibilityCalculator))]
        string StoredDataSetIdOriginal { get; set; }

        [Category("Stored Data Set")]
        [Description("Name of the data set")]
        [DevExpress.ExpressApp.Model.ModelBrowsable(typeof(StoredDataSetModelVisibilityCalculator))]
        string StoredDataSetName { get; set; }

        [Category("Stored Data Set")]
        [Description("Filter of the data set")]
        [DevExpress.ExpressApp.Model.ModelBrowsable(typeof(StoredDataSetModelVisibilityCalculator))]
        string StoredDataSetFilter { get; set; }
    }
}
