/*
 * View-level nullable flag that hides the toolbar. Unless the view sets it, the value is taken
 * from HideToolBar on the view's class node, reached through ModelClass.
 */
using System.ComponentModel;
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ToolBarSettings
{
    public interface IModelViewHideViewToolBar : IModelNode
    {
        /// <summary>
        ///     View hide view toolbar
        /// </summary>
        [Category("Appearance")]
        [Description("Hides view toolbar")]
        [ModelValueCalculator("ModelClass", typeof(IModelClassHideViewToolBar), "HideToolBar")]
        bool? HideToolBar { get; set; }
    }
}
