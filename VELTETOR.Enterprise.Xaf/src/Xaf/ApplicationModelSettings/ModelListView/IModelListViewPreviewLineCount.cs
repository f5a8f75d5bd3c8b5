using System.ComponentModel;
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ModelListView
{
    /// <summary>
    ///     Provides additional information about the IModelListView extension node for Auto calculation of the preview
    ///     count.
    /// </summary>
    public interface IModelListViewPreviewLineCount : IModelNode
    {
        /// <summary>
        ///     The count of lines in the PreviewEdit
        /// </summary>
        [DefaultValue(-1)]
        int PreviewLineCount { get; set; }

        /// <summary>
        ///     Automatic calculation of the PreviewLineCount
        /// </summary>
        [DefaultValue(false)]
        bool AutoCalcPreviewLineCount { get; set; }
    }
}
