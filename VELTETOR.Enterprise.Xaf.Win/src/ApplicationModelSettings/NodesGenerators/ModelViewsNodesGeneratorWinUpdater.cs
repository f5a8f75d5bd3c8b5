/*
 * Adjusts generated XAF view model nodes for the Windows UI. For each detail view whose class
 * implements IHtmlPreview, it adds a sibling view "<Id>_HtmlPreview" whose layout holds only the
 * HtmlPreview item. For list views it removes the type's own lookup list view when
 * RemoveXafViewAttribute asks for it, and replaces GridListEditor with ElrivioGridListEditor.
 * Lookup views and event types are forced to that editor. Lookup views turn on column auto width
 * when they show two or fewer columns. The type's default list view gets the embedded navigator.
 */
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.ExpressApp.Model.NodeGenerators;
using DevExpress.ExpressApp.Win.Editors;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings;
using VELTETOR.Enterprise.Xaf.Win.Editors;
using System.Collections.Generic;
using System.Linq;

namespace VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings.NodesGenerators
{
    public class ModelViewsNodesGeneratorWinUpdater : ModelNodesGeneratorUpdater<ModelViewsNodesGenerator>
    {
        public override void UpdateNode(ModelNode node)
        {
            // The loop adds sibling views and removes lookup views, so it walks a copy of the
            // views taken before any change.
            foreach (IModelView modelView in ((IModelViews)node).ToArray())
            {
                IModelDetailView? detailView = modelView as IModelDetailView;
                if (detailView != null)
                {
                    if (detailView.ModelClass.TypeInfo.Implements<IHtmlPreview>())
                    {
                        // If AddNode returns null, no preview view is configured.
                        IModelDetailView? htmlPreviewDetailView = detailView.Parent.AddNode<IModelDetailView>($"{detailView.Id}_HtmlPreview");
                        if (htmlPreviewDetailView != null)
                        {
                            htmlPreviewDetailView.ModelClass = detailView.ModelClass;
                            IModelNode mainElement = htmlPreviewDetailView.Layout.GetNode("Main");
                            // Removes every generated layout element under Main so the preview
                            // layout holds just one item.
                            while (mainElement.NodeCount > 0)
                            {
                                mainElement.GetNode(0).Remove();
                            }
                            IModelLayoutViewItem? htmlPreiwiOptions = mainElement.AddNode<IModelLayoutViewItem>("HtmlPreview");
                            htmlPreiwiOptions.ShowCaption = false;
                            htmlPreiwiOptions.Index = 0;
                            // The view item is taken from the source detail view's Items.
                            htmlPreiwiOptions.ViewItem = detailView.Items["HtmlPreview"];
                        }
                    }
                    // Detail views never reach the list-view handling below.
                    continue;
                }

                var listview = modelView as IModelListView;
                if (listview != null)
                {
                    var typeInfo = listview.ModelClass.TypeInfo;
                    if (modelView.Id.EndsWith("_LookupListView"))
                    {
                        // Only the type's own lookup view can be removed: for type Contact,
                        // "Contact_LookupListView" qualifies, "Contact_Short_LookupListView" does
                        // not.
                        if (typeInfo.Type.Name + "_LookupListView" == modelView.Id)
                        {
                            var removeXafViewAttribute = typeInfo.FindAttribute<RemoveXafViewAttribute>();
                            if (removeXafViewAttribute != null && removeXafViewAttribute.ViewType.HasFlag(RemoveViewType.LookupListView))
                            {
                                modelView.Remove();
                                // A removed view is skipped so none of the later settings are
                                // written to it.
                                continue;
                            }
                        }
                    }

                    if (listview.EditorType == typeof(GridListEditor))
                    {
                        listview.EditorType = typeof(ElrivioGridListEditor);
                    }

                    if (modelView.Id.EndsWith("_LookupListView"))
                    {
                        IElrivioModelListView? elrivioModelListView = listview as IElrivioModelListView;
                        if (elrivioModelListView != null)
                        {
                            // Index > -1 counts visible columns: two visible columns enable auto
                            // width, three do not.
                            elrivioModelListView.IsColumnAutoWidthEnabled = listview.Columns.Count(i => i.Index > -1) <= 2;
                        }
                    }

                    // Unlike the check above, this sets the editor whatever the current editor is.
                    if (modelView.Id.EndsWith("_LookupListView") || typeInfo.Implements<DevExpress.Persistent.Base.General.IEvent>())
                    {
                        listview.EditorType = typeof(ElrivioGridListEditor);
                    }

                    if (listview is IElrivioModelListViewWin winListview)
                    {
                        // Only the type's default list view, e.g. "Contact_ListView", gets the
                        // embedded navigator.
                        if (modelView.Id == typeInfo.Type.Name + "_ListView")
                        {
                            winListview.UseEmbeddedNavigator = true;
                        }
                    }
                }
            }
        }
    }
}
