/*
 * Extension of a column node that adds minimum and maximum widths in pixels. Both are edited under
 * Layout and default to 0.
 */
using System.ComponentModel;
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings
{
    /// <summary>
    ///     Defines additional properties for the IModelColumn model node.
    /// </summary>
    public interface IElrivioModelColumn : IModelNode
    {
        [Category("Layout")]
        [DefaultValue(0)]
        [Description("Specifies the minimum width of the current column, in pixels.")]
        int MinWidth { get; set; }

        [Category("Layout")]
        [DefaultValue(0)]
        [Description("Specifies the maximum width of the current column, in pixels.")]
        int MaxWidth { get; set; }
    }
}
