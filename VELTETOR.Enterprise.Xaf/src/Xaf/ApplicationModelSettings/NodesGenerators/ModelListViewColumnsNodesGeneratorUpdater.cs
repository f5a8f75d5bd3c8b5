/*
 * Trims generated list view columns, keeping only grouped, sorted or indexed columns that
 * VisibleInListView does not hide, plus the preview column. It also drops DateSafelyDeleted on
 * ISafeDeleting owners and narrows the HasDocuments and HasComments columns.
 */
using DevExpress.ExpressApp.Data;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.ExpressApp.Model.NodeGenerators;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Persistent.Base;
using VELTETOR.Enterprise.BusinessModelling;
using System.Linq;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.NodesGenerators
{
    sealed class ModelListViewColumnsNodesGeneratorUpdater : ModelNodesGeneratorUpdater<ModelListViewColumnsNodesGenerator>
    {
        public override void UpdateNode(ModelNode node)
        {

            // ToList takes a copy so that columns can be removed while iterating.
            foreach (var viewItem in ((IModelColumns)node).ToList())
            {

                var isVisible = viewItem.ModelMember.MemberInfo.FindAttribute<VisibleInListViewAttribute>();
                bool isPreview = viewItem.Parent is IModelListView lv && ((IModelListViewPreviewColumn)lv).PreviewColumnName == viewItem;
                // A missing attribute counts as visible, and a null Index fails the pattern. For
                // example, Index 2 with no attribute keeps the column, while Index -1 with no
                // group or sort removes it; the preview column is kept regardless.
                if (((viewItem.GroupIndex >= 0 || viewItem.SortIndex >= 0 || viewItem.Index is >= 0) && (isVisible is null || isVisible.Value)) || isPreview)
                {

                }
                else
                {
                    viewItem.Remove();
                }

                if (viewItem.ModelMember.MemberInfo.Owner.Implements<ISafeDeleting>())
                {
                    if (viewItem.ModelMember.Name == "DateSafelyDeleted")
                    {
                        viewItem.Remove();
                    }
                }

                if (viewItem.ModelMember.Name == "HasDocuments" || viewItem.ModelMember.Name == "HasComments")
                {
                    // Width 35 also becomes MinWidth below, so these flag columns can only grow,
                    // up to a width of 100.
                    viewItem.Width = 35;

                    if (viewItem is IElrivioModelColumn elrivioModelListViewColumn)
                    {
                        elrivioModelListViewColumn.MinWidth = viewItem.Width;
                        elrivioModelListViewColumn.MaxWidth = 100;
                    }
                }
            }
        }
    }
}
