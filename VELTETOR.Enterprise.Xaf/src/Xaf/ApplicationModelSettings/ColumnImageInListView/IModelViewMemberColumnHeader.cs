/*
 * Column header settings for one view. Each property is calculated from the property of the same
 * name on the member's IModelMemberColumnHeader node, which is reached through ModelMember. A view
 * therefore shows the member's header content, image variant and custom image until it sets its
 * own values.
 */
using System.ComponentModel;
using DevExpress.ExpressApp.Model;
using VELTETOR.Enterprise.Persistent.Impl.UI;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ColumnImageInListView
{
    public interface IModelViewMemberColumnHeader : IModelNode
    {
        [DefaultValue(ColumnHeaderContentVisibility.All)]
        [Category("Behavior")]
        [ModelValueCalculator("ModelMember", typeof(IModelMemberColumnHeader), "ColumnHeaderContentVisibility")]
        ColumnHeaderContentVisibility ColumnHeaderContentVisibility { get; set; }


        [DefaultValue(ColumnHeaderImageVariant.Gradient)]
        [Category("Behavior")]
        [ModelValueCalculator("ModelMember", typeof(IModelMemberColumnHeader), "ColumnHeaderImageVariant")]
        ColumnHeaderImageVariant ColumnHeaderImageVariant { get; set; }


        /// <summary>
        /// No DefaultValue is given here, so the name comes only from the member node or from a
        /// value set on the view.
        /// </summary>
        [Category("Behavior")]
        [ModelValueCalculator("ModelMember", typeof(IModelMemberColumnHeader), "CustomColumnHeaderImageName")]
        string CustomColumnHeaderImageName { get; set; }
    }
}
