/*
 * Model visibility rule that shows a property only on list views whose class implements
 * IFavoriteObject and whose id looks like a plain default list view.
 */
using System;
using System.Linq;
using DevExpress.ExpressApp.Model;
using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings.Favorites
{
    public class IModelFavoriteColumnVisibilityCalculator : IModelIsVisible
    {
        public bool IsVisible(IModelNode node, string propertyName)
        {
            if (node is IModelListView modelListView)
            {
                if (modelListView.ModelClass?.TypeInfo != null && modelListView.ModelClass.TypeInfo.Implements<IFavoriteObject>())
                {
                    // Exactly one underscore and no lookup marker, compared case-insensitively:
                    // "Contact_ListView" is visible, "Contact_ListView_Copy" and
                    // "Contact_LookupListView" are not.
                    if (modelListView.Id.Count(x => x == '_') == 1 && !modelListView.Id.Contains("LookupListView", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
