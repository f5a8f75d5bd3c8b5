using System.ComponentModel;
using DevExpress.ExpressApp.Model;
using VELTETOR.Enterprise.UI.ApplicationModelling.Layout;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ListAndDetailView
{
    /// <summary>
    ///     Provides additional information about the IModelListAndDetailView extension node for splitting control
    ///     settings.
    /// </summary>
    public interface IModelListAndDetailViewSplitFixedPanelMode : IModelNode
    {
        /// <summary>
        /// Defaults to GeneralSplitFixedPanel.BothPanels. The model editor shows the Description
        /// text as written here.
        /// </summary>
        [Category("Layout")]
        [Description("Režim zobrazení panelů oddělených oddělovačem.")]
        [DefaultValue(GeneralSplitFixedPanel.BothPanels)]
        GeneralSplitFixedPanel SplitFixedPanelMode { get; set; }
    }
}
