/*
 * Class-level nullable flag that hides the view toolbar and defaults to false.
 * IModelViewHideViewToolBar takes its value from here unless a view sets its own.
 */
using System.ComponentModel;
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ToolBarSettings
{
    public interface IModelClassHideViewToolBar : IModelNode
    {
        /// <summary>
        ///     Class hide view toolbar
        /// </summary>
        [Category("Appearance")]
        [Description("Hides view toolbar")]
        [DefaultValue(false)]
        bool? HideToolBar { get; set; }
    }
}
