/*
 * Adds the current user's visibility criterion to list views of IVisibilitySupported objects. It
 * is skipped only for a property collection source of an IDocumentLink type, which
 * DocumentLinkViewLogic filters instead. The criteria key is shared with that class's own
 * visibility criterion.
 */
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise.Xaf.Logic
{
    public class IVisibilitySupportedViewLogic : ElrivioViewLogic
    {
        public IVisibilitySupportedViewLogic()
        {
            TargetObjectType = typeof(IVisibilitySupported);
            ViewType = ViewType.ListView;
        }


        protected override void OnActivated()
        {
            base.OnActivated();
            if (IsListView(out ListView listView))
            {
                if (listView.CollectionSource is not PropertyCollectionSource || listView.ObjectTypeInfo?.Implements<IDocumentLink>() != true)
                {
                    listView.CollectionSource.Criteria["IRecordVisibilitySupported"] = ElrivioVisibilityHelper.ComposeCriteriaForCurrentUser(ObjectSpace, null);
                }
            }
        }
    }
}
