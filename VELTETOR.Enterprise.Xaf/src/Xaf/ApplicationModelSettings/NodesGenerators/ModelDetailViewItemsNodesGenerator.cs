/*
 * Prunes property editors from a detail view's generated items; for owner types implementing
 * ISafeDeleting, the DateSafelyDeleted editor is dropped.
 */
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.ExpressApp.Model.NodeGenerators;
using DevExpress.Persistent.Base;
using System.Linq;
using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.NodesGenerators;

public class ModelDetailViewItemsNodesGenerator : ModelNodesGeneratorUpdater<DevExpress.ExpressApp.Model.NodeGenerators.ModelDetailViewItemsNodesGenerator>
{
    public override void UpdateNode(ModelNode node)
    {

        // Iterates over a copy because Remove detaches nodes from the collection that would
        // otherwise be enumerated.
        foreach (var viewItem in ((IModelViewItems)node).ToList())
        {

            // Only property editors are bound to a model member, so other kinds of item, and
            // editors with no member, are left untouched.
            if (viewItem is IModelPropertyEditor propertyEditor)
            {
                var modelMember = propertyEditor.ModelMember;
                if (modelMember is not null)
                {
                    if (modelMember.ModelClass is ISafeDeleting && viewItem.Parent is IModelDetailView { FreezeLayout: false })
                    {
                        viewItem.Remove();
                    }

                    // The check is made on the member's owner type info, so the rule holds however
                    // the editor got into the view.
                    if (modelMember.MemberInfo.Owner.Implements<ISafeDeleting>())
                    {
                        if (modelMember.Name == "DateSafelyDeleted")
                        {
                            viewItem.Remove();
                        }
                    }
                }
            }
        }
    }
}
