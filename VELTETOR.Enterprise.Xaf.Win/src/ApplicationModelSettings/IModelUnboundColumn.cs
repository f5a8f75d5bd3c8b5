/*
 * Describes one unbound grid column in the application model: its width, sort and group placement,
 * display format, expression and result type, caption, and an optional custom property key. It
 * extends the layout-element node type.
 */
using DevExpress.Data;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using VELTETOR.Enterprise.Xaf.Win.Editors.Grid.Unbound;
using System;
using System.ComponentModel;

namespace VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings
{
    public interface IModelUnboundColumn : IModelLayoutElement
    {
        [Description("Specifies the width of the current column, in pixels."), DefaultValue(100), Category("Layout")]
        int Width { get; set; }
        [Description("Specifies the sorting type for the current column."), DefaultValue(ColumnSortOrder.None), Category("Behavior")]
        ColumnSortOrder SortOrder { get; set; }
        [Description("Specifies the sequence of column sorting."), DefaultValue(-1), Category("Behavior")]
        int SortIndex { get; set; }
        [Description("Specifies the sequence of column grouping, when nested grouping is applied."), DefaultValue(-1), Category("Behavior")]
        int GroupIndex { get; set; }

        #region Stored data set customization
        /// <summary>
        /// The only member in this region; Localizable lets each language carry its own format
        /// pattern.
        /// </summary>
        [Description("Specifies a display format pattern for a Property Editor‘s value."), Localizable(true), Category("Format")]
        string DisplayFormat { get; set; }
        #endregion


        /// <summary>
        /// Has no default; DataType sets the type the result is handled as, which is String unless
        /// changed.
        /// </summary>
        [Category("Behavior")]
        string Expression { get; set; }
        [Category("Behavior"), DefaultValue(UnboundColumnDataType.String)]
        UnboundColumnDataType DataType { get; set; }
        /// <summary>
        /// Required makes model validation reject a column with no caption, and Localizable lets
        /// the caption differ per language.
        /// </summary>
        [Description("Specifies the caption of the current Property Editor."), Localizable(true), Required]
        string Caption { get; set; }

        /// <summary>
        /// Nullable, so null, the default, means no key; ReadOnly prevents editing it in the Model
        /// Editor.
        /// </summary>
        [ReadOnly(true), Category("Layout"), Description("Specifies the CustomProperty source key."), DefaultValue((string)null)]
        int? CustomPropertyKey { get; set; }
    }
}
