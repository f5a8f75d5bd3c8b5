/*
 * Refreshes detail views whose object type is IAutoRefreshedDetailView when a reference member of
 * a base-object type changes in the object space. The change handler is attached on activation and
 * detached on deactivation. A change triggers View.Refresh when the member is aggregated, or when
 * the current object's type carries AutoRefreshedReferencesAttribute and the member name is in its
 * list.
 */
using DevExpress.ExpressApp;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Win.Logic;
using VELTETOR.Enterprise.Xpo;
using System;
using System.Linq;

namespace XAF.Module.Win.Logic
{
    public class IAggregationAutoRefreshViewLogic : ElrivioWinViewLogic
    {
        public IAggregationAutoRefreshViewLogic()
        {
            TargetObjectType = typeof(IAutoRefreshedDetailView);
            ViewType = ViewType.DetailView;
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            // The null-forgiving operator relies on ObjectSpace being set once the logic is
            // active; OnDeactivated still checks for null before detaching.
            ObjectSpace!.ElrivioObjectChanged += ObjectSpace_ElrivioObjectChanged;
        }

        protected override void OnDeactivated()
        {
            if (ObjectSpace != null)
                ObjectSpace.ElrivioObjectChanged -= ObjectSpace_ElrivioObjectChanged;

            base.OnDeactivated();
        }

        private void ObjectSpace_ElrivioObjectChanged(object? sender, ElrivioObjectChangeArgs e)
        {
            // Changes to members whose type is not a base object, such as plain value properties,
            // never cause a refresh.
            if (e.MemberInfo.MemberTypeInfo != null && e.MemberInfo.MemberTypeInfo.IsElrivioBaseObject)
            {
                var needToRefresh = false;
                if (e.MemberInfo.IsAggregated) // aggregated
                {
                    needToRefresh = true;
                }
                else  // directly in detailview
                {
                    var obj = View!.GetCurrentObject();
                    if (obj != null && obj is ElrivioBaseObject)
                    {
                        // The attribute is looked up through the type info of the current object's
                        // runtime type, not the declared target type.
                        var attribute = XpoCache.FindTypeInfo(obj.GetType()).FindAttribute<AutoRefreshedReferencesAttribute>(true);
                        if (attribute != null)
                        {
                            // Matching is by member name; for example, if ReferenceNames holds
                            // "Order" and the changed member is named "Order", the view refreshes.
                            if (attribute.ReferenceNames.Contains(e.MemberInfo.Name))
                                needToRefresh = true;
                        }
                    }
                }

                if (needToRefresh)
                {
                    View.Refresh();
                }
            }
        }
    }
}
