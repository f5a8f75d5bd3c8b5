using System.ComponentModel;
using DevExpress.ExpressApp.Model;
using VELTETOR.Enterprise.Persistent.Impl.UI;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.Visibility;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings
{
    /// <summary>
    ///     Provides additional information about the IModelCommonMemberViewItem extension node.
    /// </summary>
    public interface IElrivioModelCommonMemberViewItem : IModelNode
    {
        /// <summary>
        /// Shown in the model editor only where IElrivioModelCommonMemberViewItemVisibility allows it.
        /// The default shows all content.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(ContentVisibility.All)]
        [ModelBrowsable(typeof(IElrivioModelCommonMemberViewItemVisibility))]
        ContentVisibility ContentVisibility { get; set; }
    }
}
