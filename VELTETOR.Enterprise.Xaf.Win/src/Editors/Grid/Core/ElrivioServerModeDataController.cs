/*
 * A server-mode data controller that swaps in its own filter helper, which changes how distinct
 * DateTime column values are fetched. It also exposes the AllowSortUnbound setting through a
 * public method that the helper reads.
 */
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Data.Helpers;
using DevExpress.Data.Summary;
using DevExpress.Xpo.Helpers;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Grid.Core
{
    // Grid Servermode custom time zone
    public class ElrivioServerModeDataController : ServerModeDataController
    {
        protected override FilterHelper CreateFilterHelper()
        {
            return new ElrivioServerModeDataControllerFilterHelper(this);
        }

        public bool IsAllowSortUnbound()
        {
            return AllowSortUnbound;
        }
    }
}
