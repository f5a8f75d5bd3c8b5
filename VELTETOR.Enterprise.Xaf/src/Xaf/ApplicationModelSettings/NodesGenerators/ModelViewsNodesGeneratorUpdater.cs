/*
 * Adjusts the generated Views node of the application model. UpdateNode walks every view once.
 * First it deletes views excluded by RemoveXafViewAttribute or by the document-link, comment and
 * visibility-link rules, and points nested collections at shared list views. It then applies
 * class-level ModelDefault values for AllowEdit, AllowNew and AllowDelete, and finally tunes list
 * and detail views. A lazily built map of persistent types by name lets nested list views be
 * traced back to their owning member. A set of handled view ids keeps the list-view branch from
 * setting a data access mode twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.ExpressApp.Model.NodeGenerators;
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.NodesGenerators
{
    public class ModelViewsNodesGeneratorUpdater : ModelNodesGeneratorUpdater<ModelViewsNodesGenerator>
    {
        #region Fields

        /// <summary>
        /// This static lock guards the one-time construction of the per-instance type cache below.
        /// </summary>
        private static readonly object _lock = new object();

        private Dictionary<string, ITypeInfo> cachedTypes;
        /// <summary>
        /// Double-checked creation: the inner null test stops two threads that both saw null from
        /// building the cache twice. Keys are short type names, so when two persistent types share
        /// a name, only the last one enumerated is kept.
        /// </summary>
        private Dictionary<string, ITypeInfo> CachedTypes
        {
            get
            {
                if (cachedTypes == null)
                {
                    lock (_lock)
                    {
                        if (cachedTypes == null)
                        {
                            cachedTypes = new Dictionary<string, ITypeInfo>(250);
                            foreach (var ti in XafTypesInfo.Instance.PersistentTypes)
                            {
                                cachedTypes[ti.Name] = ti;
                            }
                        }
                    }
                }
                return cachedTypes;
            }
        }

        #endregion

        #region ModelViewsNodesGeneratorUpdater

        /// <summary>
        /// Ids of list views whose DataAccessMode is already decided. Later passes skip an id when
        /// HashSet.Add returns false.
        /// </summary>
        private HashSet<string> _handledViews = new HashSet<string>(100);

        #endregion

        #region Methods

        public override void UpdateNode(ModelNode node)
        {
            var mv = (IModelViews)node;

            // These shared target views for nested document-link, comment and visibility-link
            // collections are looked up once, before the loop.
            var documentLinkListView = mv["DocumentLink_ListView"];
            var commentListView = mv["Comment_ListView"];
            var visibilityLinkLookupListView = mv["VisibilityLink_LookupListView"];

            // ToList takes a snapshot because views are removed inside the loop; iterating mv
            // directly would change the collection under the enumerator.
            foreach (var view in mv.ToList())
            {
                if (view is IModelDetailView detailView)
                {
                    ITypeInfo ti = detailView.ModelClass.TypeInfo;
                    // The attribute removes only the default detail view, for example
                    // Invoice_DetailView for type Invoice; other detail views of that type survive
                    // this check.
                    if (ti.Type.Name + "_DetailView" == view.Id)
                    {
                        RemoveXafViewAttribute removeAttribute = ti.FindAttribute<RemoveXafViewAttribute>();
                        if (removeAttribute != null && removeAttribute.ViewType.HasFlag(RemoveViewType.DetailView))
                        {
                            view.Remove();
                            continue;
                        }
                    }
                    // Every detail view of a type implementing IDocumentLink, other than
                    // DocumentLink itself, is dropped, not just the default one; comments and
                    // visibility links below follow the same rule. The continue skips all later
                    // steps for the removed node.
                    if (ti.Implements<IDocumentLink>() && ti.Type != typeof(DocumentLink))
                    {
                        detailView.Remove();
                        continue;
                    }
                    if (ti.Implements<IComment>() && ti.Type != typeof(Comment))
                    {
                        detailView.Remove();
                        continue;
                    }
                    if (ti.Implements<IVisibilityLink>() && ti.Type != typeof(VisibilityLink))
                    {
                        detailView.Remove();
                        continue;
                    }
                    // Collection members whose element type implements IDocumentLink are
                    // redirected to the shared DocumentLink_ListView. The next two blocks do the
                    // same for visibility links and comments.
                    if (ti.Implements<IDocumentsSupported>())
                    {
                        foreach (IModelMemberViewItem modelItem in detailView.Items.OfType<IModelMemberViewItem>())
                        {
                            if (modelItem.ModelMember != null &&
                                modelItem.ModelMember.MemberInfo != null &&
                                modelItem.ModelMember.MemberInfo.IsList &&
                                modelItem.ModelMember.MemberInfo.ListElementTypeInfo != null &&
                                modelItem.ModelMember.MemberInfo.ListElementTypeInfo.Implements<IDocumentLink>())
                            {
                                modelItem.View = documentLinkListView;
                            }
                        }
                    }
                    if (ti.Implements<IVisibilitySupported>())
                    {
                        foreach (IModelMemberViewItem modelItem in detailView.Items.OfType<IModelMemberViewItem>())
                        {
                            if (modelItem.ModelMember != null &&
                                modelItem.ModelMember.MemberInfo != null &&
                                modelItem.ModelMember.MemberInfo.IsList &&
                                modelItem.ModelMember.MemberInfo.ListElementTypeInfo != null &&
                                modelItem.ModelMember.MemberInfo.ListElementTypeInfo.Implements<IVisibilityLink>())
                            {
                                modelItem.View = visibilityLinkLookupListView;
                            }
                        }
                    }
                    if (ti.Implements<ICommentsSupported>())
                    {
                        foreach (IModelMemberViewItem modelItem in detailView.Items.OfType<IModelMemberViewItem>())
                        {
                            if (modelItem.ModelMember != null &&
                                modelItem.ModelMember.MemberInfo != null &&
                                modelItem.ModelMember.MemberInfo.IsList &&
                                modelItem.ModelMember.MemberInfo.ListElementTypeInfo != null &&
                                modelItem.ModelMember.MemberInfo.ListElementTypeInfo.Implements<IComment>())
                            {
                                modelItem.View = commentListView;
                            }
                        }
                    }

                }
                else if (view is IModelListView listView)
                {
                    // List views follow the same removal rules, using the _ListView suffix and the
                    // ListView flag of the attribute.
                    ITypeInfo ti = listView.ModelClass.TypeInfo;
                    if (ti.Type.Name + "_ListView" == view.Id)
                    {
                        RemoveXafViewAttribute removeAttribute = ti.FindAttribute<RemoveXafViewAttribute>();
                        if (removeAttribute != null && removeAttribute.ViewType.HasFlag(RemoveViewType.ListView))
                        {
                            view.Remove();
                            continue;
                        }
                    }
                    if (ti.Implements<IDocumentLink>() && ti.Type != typeof(DocumentLink))
                    {
                        listView.Remove();
                        continue;
                    }
                    // DocumentLink keeps its own list views, except those whose id ends in
                    // _XafDocumentLinks_ListView.
                    if (ti.Type == typeof(DocumentLink) && view.Id.EndsWith("_XafDocumentLinks_ListView"))
                    {
                        view.Remove();
                        continue;
                    }
                    if (ti.Implements<IVisibilityLink>() && ti.Type != typeof(VisibilityLink))
                    {
                        listView.Remove();
                        continue;
                    }
                    if (ti.Implements<IComment>() && ti.Type != typeof(Comment))
                    {
                        listView.Remove();
                        continue;
                    }
                }

                if (view is IModelDetailView || view is IModelListView)
                {
                    // ModelDefault values declared on the class are applied to each view of that
                    // class. Only True or False are accepted, trimmed and case-insensitive: "
                    // false " sets false, while an empty value or "1" throws
                    // InvalidOperationException.
                    ModelDefaultAttribute mda = view.AsObjectView.ModelClass.TypeInfo.FindAttributes<ModelDefaultAttribute>().FirstOrDefault(i => i.PropertyName == nameof(IModelObjectView.AllowEdit));
                    if (mda != null)
                    {
                        if (string.IsNullOrWhiteSpace(mda.PropertyValue))
                        {
                            throw new InvalidOperationException($"Atribut {nameof(ModelDefaultAttribute)} s vlastností {mda.PropertyName} nemůže být nastaven na prázdnou hodnotu. Musí obsahovat buď True nebo False.");
                        }
                        if (mda.PropertyValue.Trim().Equals(true.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            view.AllowEdit = true;
                        }
                        else if (mda.PropertyValue.Trim().Equals(false.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            view.AllowEdit = false;
                        }
                        else
                        {
                            throw new InvalidOperationException($"Hodnota '{mda.PropertyValue}' není platnou pro vlastnost {mda.PropertyName}.");
                        }
                    }
                    // Same parsing rules as for AllowEdit, applied to AllowNew.
                    mda = view.AsObjectView.ModelClass.TypeInfo.FindAttributes<ModelDefaultAttribute>().FirstOrDefault(i => i.PropertyName == nameof(IModelObjectView.AllowNew));
                    if (mda != null)
                    {
                        if (string.IsNullOrWhiteSpace(mda.PropertyValue))
                        {
                            throw new InvalidOperationException($"Atribut {nameof(ModelDefaultAttribute)} s vlastností {mda.PropertyName} nemůže být nastaven na prázdnou hodnotu. Musí obsahovat buď True nebo False.");
                        }
                        if (mda.PropertyValue.Trim().Equals(true.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            view.AllowNew = true;
                        }
                        else if (mda.PropertyValue.Trim().Equals(false.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            view.AllowNew = false;
                        }
                        else
                        {
                            throw new InvalidOperationException($"Hodnota '{mda.PropertyValue}' není platnou pro vlastnost {mda.PropertyName}.");
                        }
                    }
                    // Same parsing rules again, applied to AllowDelete.
                    mda = view.AsObjectView.ModelClass.TypeInfo.FindAttributes<ModelDefaultAttribute>().FirstOrDefault(i => i.PropertyName == nameof(IModelObjectView.AllowDelete));
                    if (mda != null)
                    {
                        if (string.IsNullOrWhiteSpace(mda.PropertyValue))
                        {
                            throw new InvalidOperationException($"Atribut {nameof(ModelDefaultAttribute)} s vlastností {mda.PropertyName} nemůže být nastaven na prázdnou hodnotu. Musí obsahovat buď True nebo False.");
                        }
                        if (mda.PropertyValue.Trim().Equals(true.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            view.AllowDelete = true;
                        }
                        else if (mda.PropertyValue.Trim().Equals(false.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            view.AllowDelete = false;
                        }
                        else
                        {
                            throw new InvalidOperationException($"Hodnota '{mda.PropertyValue}' není platnou pro vlastnost {mda.PropertyName}.");
                        }
                    }
                }

                if (view is IModelListView mlist)
                {
                    // The id is split on underscores. Order_Items_ListView gives three parts, so
                    // isListView is true; Order_ListView gives two parts, so isLookupView is true.
                    // A type or member name that itself contains an underscore changes the count,
                    // and then neither flag is set.
                    var viewIdParts = view.Id.Split('_');
                    bool isListView = viewIdParts.Length == 3 && viewIdParts[2] == nameof(ListView);
                    bool isLookupView = viewIdParts.Length == 2 && viewIdParts[1] == nameof(ListView);
                    if (isLookupView)
                    {
                        // The auto filter row is switched on only for two-part ids.
                        if (mlist is IModelListViewShowAutoFilterRow showAutoAdd)
                        {
                            showAutoAdd.ShowAutoFilterRow = true;
                        }
                    }
                    var showAutoFilter = isListView;
                    // Comment_ListView has two parts, so it is named explicitly to join the views
                    // that get column auto width.
                    if (!showAutoFilter && view.Id == nameof(Comment) + '_' + nameof(ListView))
                    {
                        showAutoFilter = true;
                    }
                    mlist.AutoExpandAllGroups = true;
                    if (showAutoFilter)
                    {
                        if (mlist is IElrivioModelListView editFindListview)
                        {
                            editFindListview.IsColumnAutoWidthEnabled = true;
                        }
                    }

                    var ti = view.AsObjectView.ModelClass.TypeInfo;
                    // Only ElrivioBaseObject types get a mode, and only the first time an id is
                    // seen, which includes ids already recorded from nested items of detail views.
                    if (ti != null && typeof(ElrivioBaseObject).IsAssignableFrom(ti.Type) && _handledViews.Add(view.Id))
                    {
                        // Server is the default mode, and IManyToManyLink types switch to Client
                        // except in two-part-id views. The setter is skipped when the value
                        // already matches.
                        var dataAccessMode = CollectionSourceDataAccessMode.Server;
                        if (ti.Implements<IManyToManyLink>() && !isLookupView)
                        {
                            dataAccessMode = CollectionSourceDataAccessMode.Client;
                        }
                        if (mlist.DataAccessMode != dataAccessMode)
                        {
                            mlist.DataAccessMode = dataAccessMode;
                        }
                    }

                    // Footers are hidden on every list view that reaches this point.
                    mlist.IsFooterVisible = false;

                    // Sortable types are sorted by OrderIndex in ascending order, as the primary
                    // sort.
                    if (view.AsObjectView.ModelClass.TypeInfo.Implements<ISortable>())
                    {
                        var sortIndexCol = mlist.Columns.FirstOrDefault(i => i.PropertyName == nameof(ISortable.OrderIndex));
                        if (sortIndexCol != null)
                        {
                            sortIndexCol.SortIndex = 0;
                            sortIndexCol.SortOrder = DevExpress.Data.ColumnSortOrder.Ascending;
                        }
                    }


                    // For a nested id such as Order_Items_ListView, this finds type Order in the
                    // cache and then its member Items. If that member carries
                    // XPServerCollectionSourceCriteriaAttribute, the list becomes read-only, with
                    // the new, edit, delete, link and unlink actions all off.
                    if (viewIdParts.Length == 3 && viewIdParts[2] == nameof(ListView) && CachedTypes.TryGetValue(viewIdParts[0], out var parentTi))
                    {
                        var memberInfo = parentTi.FindMember(viewIdParts[1]);
                        if (memberInfo?.FindAttribute<XPServerCollectionSourceCriteriaAttribute>() != null)
                        {
                            mlist.AllowDelete = false;
                            mlist.AllowEdit = false;
                            mlist.AllowLink = false;
                            mlist.AllowNew = false;
                            mlist.AllowUnlink = false;
                        }
                    }
                }
                else if (view is IModelDetailView mdetail)
                {
                    // SystemSetup types and their descendants cannot be deleted or created from a
                    // detail view. This runs after the ModelDefault step and overrides it.
                    if (typeof(SystemSetup)
                        .IsAssignableFrom(mdetail.ModelClass.TypeInfo.Type))
                    {
                        view.AllowDelete = false;
                        view.AllowNew = false;
                    }

                    if (mdetail.Items?.Count > 0)
                    {
                        foreach (var item in mdetail.Items)
                        {
                            if (item is IModelMemberViewItem mv_item)
                            {
                                if (mv_item.View is IModelListView nestedList && mv_item.ModelMember != null && mv_item.ModelMember.MemberInfo != null)
                                {
                                    // A member-level ModelDefault for DataAccessMode is parsed
                                    // case-insensitively. An unparsable value is ignored and
                                    // leaves the current mode in place.
                                    var declaredMda = mv_item.ModelMember.MemberInfo.FindAttributes<ModelDefaultAttribute>().FirstOrDefault(x => x.PropertyName == nameof(nestedList.DataAccessMode));
                                    if (declaredMda != null && Enum.TryParse<CollectionSourceDataAccessMode>(declaredMda.PropertyValue, true, out CollectionSourceDataAccessMode da))
                                    {
                                        nestedList.DataAccessMode = da;
                                    }
                                    // Members with ManyToManyAlias are forced to Client,
                                    // overriding the attribute above.
                                    if (mv_item.ModelMember.MemberInfo.FindAttribute<DevExpress.Xpo.ManyToManyAliasAttribute>() != null)
                                    {
                                        nestedList.DataAccessMode = CollectionSourceDataAccessMode.Client;
                                    }
                                    // Recording the id keeps the list-view branch from applying
                                    // its default mode to this nested view later. So when the
                                    // detail view is visited first, a nested list with neither
                                    // attribute keeps whatever mode it already had.
                                    _handledViews.Add(nestedList.Id);
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
