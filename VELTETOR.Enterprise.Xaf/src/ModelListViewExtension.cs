/*
 * Queries the application model for two kinds of list views: those whose id ends with the lookup
 * suffix, and those used as the views of property editors inside detail views.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise
{
    public static class ModelListViewExtension
    {
        private const string LOOKUP_LISTVIEW_ID_SUFFIX = "_LookupListView";

        /// <summary>
        /// Gets the lookup list views.
        /// </summary>
        public static IEnumerable<IModelListView> GetLookupListViews(this XafApplication application)
        {
            // EndsWith with a string argument compares case-sensitively under the current culture,
            // so an id ending in "_lookuplistview" is not matched.
            return application.Model.Views.GetNodes<IModelListView>()
                                          .Where(x => x.Id.EndsWith(LOOKUP_LISTVIEW_ID_SUFFIX));
        }

        /// <summary>
        /// Gets the nested list views.
        /// </summary>
        public static IEnumerable<IModelListView> GetNestedListViews(this XafApplication application)
        {
            // No Distinct is applied, so a list view used by property editors in several detail
            // views is returned once per editor.
            return application.Model.Views.GetNodes<IModelDetailView>()
                                          .SelectMany(i => i.Items)
                                          .OfType<IModelPropertyEditor>()
                                          .Where(i => i.View != null)
                                          .Select(i => i.View)
                                          .OfType<IModelListView>();
        }
    }
}
