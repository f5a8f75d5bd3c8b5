/*
 * Adds a ShowFavoriteColumn flag, on by default, to model nodes that extend this interface.
 */
using System.ComponentModel;
using DevExpress.ExpressApp.Model;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings;

namespace VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings.Favorites
{
    public interface IModelFavoriteColumnListView : IModelNode
    {
        /// <summary>
        /// ITypeModelFavoriteColumnVisibilityCalculator decides whether the Model Editor lists this
        /// property for a node.
        /// </summary>
        [DefaultValue(true), Category("Layout")]
        [ModelBrowsable(typeof(IModelFavoriteColumnVisibilityCalculator))]
        bool ShowFavoriteColumn { get; set; }
    }
}
