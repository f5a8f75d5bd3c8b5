using System.ComponentModel;
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ActionVisibility
{
    /// <summary>
    /// Visibility switches for each place an action can appear. All default to true, so an action
    /// stays visible everywhere until a switch is turned off. The nested context menu has its own
    /// switch, separate from IsVisibleInContextMenu.
    /// </summary>
    public interface IModelActionVisibility : IModelNode
    {
        /// <summary>
        ///     Specifies whether the action should be visible in the ribbon
        /// </summary>
        [DefaultValue(true)]
        [Category("Visibility")]
        bool IsVisibleInRibbon { get; set; }

        /// <summary>
        ///     Specifies whether the action should be visible in the ContextMenu
        /// </summary>
        [DefaultValue(true)]
        [Category("Visibility")]
        bool IsVisibleInContextMenu { get; set; }

        /// <summary>
        ///     Specifies whether the action should be visible in the ToolBar
        /// </summary>
        [DefaultValue(true)]
        [Category("Visibility")]
        bool IsVisibleInToolBar { get; set; }

        /// <summary>
        ///     Specifies whether the nested action should be visible in the ContextMenu
        /// </summary>
        [DefaultValue(true)]
        [Category("Visibility")]
        bool IsVisibleInNestedContextMenu { get; set; }
    }
}
