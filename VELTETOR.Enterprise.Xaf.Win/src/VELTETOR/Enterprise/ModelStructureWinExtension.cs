/*
 * Builds the application-model layout entry for a business member inside a detail view's layout
 * group, then makes sure a view item backs it. The CustomPropertiesJson member is treated
 * specially: its group is emptied and made vertical. The member's item then goes on top with
 * relative size 30 and a minimum height of 600, followed by an empty-space node with relative size
 * 70. Any other member reuses its existing layout node or gets a new one. List members are then
 * pointed at a nested ListView, while non-list members have their size constraints reset through
 * UpdateSize.
 */
using System;
using System.Drawing;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise
{
    public static class ModelStructureWinExtension
    {
        public static IModelLayoutViewItem CreateDefaultLayoutViewItem(this IMemberInfo member, IModelLayoutGroup group)
        {
            ElrivioArgumentException.ThrowIfNull(member, nameof(member));
            IModelLayoutViewItem layoutViewItem = default;

            // The group must sit under a detail view; otherwise an exception is thrown.
            IModelDetailView detailView = group.FindParentDetailView() ?? throw new InvalidOperationException($"Could not find parental DetailView to the {group.Id} node.");
            if (member.Name == nameof(BusinessModelling.IElrivioCustomAttributes.CustomPropertiesJson))
            {
                var viewItem = detailView.Items[member.Name];
                // Removing the old view item makes the lookup below come back empty, so a fresh
                // property editor is added for this member.
                viewItem?.Remove();

                // This discards every other layout item in the group, so the group holds only this
                // member and the spacer.
                group.ClearNodes();
                group.Direction = DevExpress.ExpressApp.Layout.FlowDirection.Vertical;
             
                layoutViewItem = group.AddNode<IModelLayoutViewItem>(member.Name);
                layoutViewItem.SizeConstraintsType = DevExpress.ExpressApp.Layout.XafSizeConstraintsType.Custom;
                // The 30/70 split with the spacer keeps this editor in the upper part of the
                // group.
                layoutViewItem.RelativeSize = 30;
                layoutViewItem.MinSize = new Size(0, 600);

                var emptySpaceLayoutViewItem = group.AddNode<IModelLayoutViewItem>("CustomProperties_EmptySpaceItem");
                emptySpaceLayoutViewItem.SizeConstraintsType = DevExpress.ExpressApp.Layout.XafSizeConstraintsType.Custom;
                emptySpaceLayoutViewItem.RelativeSize = 70;
                emptySpaceLayoutViewItem.MinSize = new Size(0, 0);
                emptySpaceLayoutViewItem.MaxSize = new Size(0, 0);

                // Explicit indexes keep the editor above the spacer regardless of the order in
                // which the nodes were added.
                layoutViewItem.Index = 0;
                emptySpaceLayoutViewItem.Index = 1;
            }
            
            else
            {
                // Reusing an existing node keeps earlier model customizations and prevents
                // duplicate nodes on repeated calls.
                layoutViewItem = group.GetNode(member.Name) is IModelLayoutViewItem modelLayoutViewItem ? modelLayoutViewItem : group.AddNode<IModelLayoutViewItem>(member.Name);
            }

            // Binds the layout node to the detail view item that has the member's name, if one
            // exists.
            layoutViewItem.ViewItem = detailView.Items[member.Name];

            if (layoutViewItem.ViewItem == null)
            {
                // When no view item exists, a property editor is created for the member so that
                // the layout node has something to show.
                var propEditor = detailView.Items.AddNode<IModelPropertyEditor>(member.Name);
                propEditor.PropertyName = member.Name;
                layoutViewItem.ViewItem = propEditor;
            }

            if (layoutViewItem.ViewItem == null)
            {
                throw new InvalidOperationException(String.Format(LocalizationResource.VELTETOR_ELRIVIO_ModelStructureExtension_CreateDefaultLayoutViewItem_BusinessNotFound, member.Name));
            }

            // ListView to Grid view
            if (layoutViewItem.ViewItem is IModelPropertyEditor modelPropertyEditor)
            {
                if (member.IsList)
                {
                    // List elements that implement IDocumentLink share the
                    // "DocumentLink_ListView"; other lists use the id built by
                    // ComposeNestedListViewId.
                    if (member.ListElementTypeInfo?.Implements<Enterprise.BusinessModelling.IDocumentLink>() ?? false)
                    {
                        modelPropertyEditor.View = modelPropertyEditor.Views["DocumentLink_ListView"];
                    }
                    else
                    {
                        string nestedListViewId = group.Application.ComposeNestedListViewId(member);
                        modelPropertyEditor.View = modelPropertyEditor.Views[nestedListViewId];
                    }
                }
                else
                {
                    layoutViewItem.UpdateSize();
                }
            }

            return layoutViewItem;
        }

        public static void UpdateSize(this IModelLayoutViewItem layoutViewItem)
        {
            ElrivioArgumentException.ThrowIfNull(layoutViewItem, nameof(layoutViewItem));
            // The cast throws if the view item is not a property editor.
            // CreateDefaultLayoutViewItem calls this only after checking that it is one.
            IModelPropertyEditor propertyEditor = (IModelPropertyEditor)layoutViewItem.ViewItem;
            int rowCount = propertyEditor.RowCount;
            // Only editors bound to a model member are reset. They go back to default constraints
            // with zero sizes, so the layout engine sizes them itself.
            if (propertyEditor.ModelMember != null)
            {
                layoutViewItem.SizeConstraintsType = DevExpress.ExpressApp.Layout.XafSizeConstraintsType.Default;
                layoutViewItem.MinSize = new Size(0, 0);
                layoutViewItem.MaxSize = new Size(0, 0);
                layoutViewItem.RelativeSize = 0;
            }
        }
    }
}
