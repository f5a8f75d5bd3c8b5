/*
 * Supplies a detail view's layout as a BaseLayoutGroupInfo through one call.
 */
using VELTETOR.Enterprise.Xaf.Win.Code.Layout;

namespace VELTETOR.Enterprise.Xaf.Win.Code.ApplicationDesign
{
    public interface IDetailViewLayouterSource
    {
        BaseLayoutGroupInfo GetDetailViewLayout();
    }
}
