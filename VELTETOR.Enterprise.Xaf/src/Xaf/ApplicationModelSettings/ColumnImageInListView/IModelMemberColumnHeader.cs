/*
 * Model-node extension holding a member's column header settings: which header content is visible
 * (default All), which image variant is used (default Gradient), and the name of a custom image.
 * IModelViewMemberColumnHeader takes its values from these settings.
 */
using System.ComponentModel;
using DevExpress.ExpressApp.Model;
using VELTETOR.Enterprise.Persistent.Impl.UI;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ColumnImageInListView
{
    public interface IModelMemberColumnHeader : IModelNode
    {
        [DefaultValue(ColumnHeaderContentVisibility.All)]
        [Category("Behavior")]
        ColumnHeaderContentVisibility ColumnHeaderContentVisibility { get; set; }


        [DefaultValue(ColumnHeaderImageVariant.Gradient)]
        [Category("Behavior")]
        ColumnHeaderImageVariant ColumnHeaderImageVariant { get; set; }

        /// <summary>
        /// No default value is declared, so the image name is empty until the member sets one.
        /// </summary>
        [Category("Behavior")]
        string CustomColumnHeaderImageName { get; set; }
    }
}
