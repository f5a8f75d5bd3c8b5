/*
 * Navigation-items extension with three settings. The expand level is a byte, so it ranges from 0
 * to 255, and it defaults to 1. A localizable caption goes with that level. The last setting
 * chooses what the Control+G view search lists, defaulting to NavigationPermissions.
 */
using System.ComponentModel;
using VELTETOR.Enterprise.Xaf.Code.Navigation;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.NavigationItemSettings
{
    /// <summary>
    ///     Provides additional information about the IModelNavigationItems extension node.
    /// </summary>
    public interface IElrivioModelNavigationItems
    {
        [Category("Behavior")]
        [DefaultValue(1)]
        byte NavigationItemsExpandLevel { get; set; }


        [Localizable(true)]
        string NavigationItemsExpandLevelCaption { get; set; }


        [Category("Behavior")]
        [DefaultValue(ViewSearchType.NavigationPermissions)]
        [Description("Data shown in the ViewSearch (Control+G) action.")]
        ViewSearchType ViewSearchType { get; set; }
    }
}
