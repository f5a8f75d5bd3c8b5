/*
 * Nullable flag that hides a toolbar. It has no declared default and no calculated value, so it
 * stays null until it is set.
 */
using System.ComponentModel;
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ToolBarSettings
{
    public interface IModelViewHideViewItemToolBar : IModelNode
    {
        /// <summary>
        ///     View hide view toolbar
        /// </summary>
        [Category("Appearance")]
        [Description("Hides view toolbar")]
        bool? HideToolBar { get; set; }
    }
}
